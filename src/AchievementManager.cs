/*
 * Holds the fixed list of achievements. On waking, each entry's progress is loaded from the
 * PlayerPrefs key "Achievement" plus its Id. EarnAchievment adds points and saves them at once,
 * and GetAchievement gives the first unfinished entry in list order, or null once all are done.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    public static AchievementManager instance;

    public List<Achievement> achievements = new List<Achievement>{
        new Achievement { Id = 1, TypeOfAchievement = 4, Description = "Play 2 games", Goal = 2 },
        new Achievement { Id = 2, TypeOfAchievement = 1, Description = "Score 10 points", Goal = 10 },
        new Achievement { Id = 3, TypeOfAchievement = 2, Description = "Collect 50 coins", Goal = 50 },
        new Achievement { Id = 4, TypeOfAchievement = 3, Description = "Take 3 power-ups", Goal = 3 },
        new Achievement { Id = 5, TypeOfAchievement = 5, Description = "Collect 30 coins with power-up 4", Goal = 30 },
        new Achievement { Id = 6, TypeOfAchievement = 4, Description = "Play 20 games", Goal = 20 }};

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        foreach (Achievement ach in achievements)
        {
            ach.Progress = PlayerPrefs.GetInt("Achievement" + ach.Id, 0);
        }
    }

    public Achievement GetAchievement()
    {
        return achievements.Find(ach => ach.Progress < ach.Goal);
    }

    public void EarnAchievment(int id, int points)
    {
        Achievement ach = achievements.Find(a => a.Id == id);
        // Progress is capped at the goal: Progress 8, Goal 10 and 5 points save 10. An id that is
        // not in the list leaves ach null and throws here.
        ach.Progress = System.Math.Min(ach.Progress + points, ach.Goal);
        PlayerPrefs.SetInt("Achievement" + id, ach.Progress);
    }
}
