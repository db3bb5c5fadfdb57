/*
 * Rewrites one Text with a line for each achievement, such as "Play 2 games 1/2", and adds DONE
 * once progress reaches the goal.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementMenu : MonoBehaviour
{
    public Text list;

    public void Refresh()
    {
        list.text = string.Empty;
        foreach (Achievement ach in AchievementManager.instance.achievements)
        {
            list.text += ach.Description + " " + ach.Progress + "/" + ach.Goal + (ach.Progress >= ach.Goal ? " DONE" : "") + "\n";
        }
    }
}
