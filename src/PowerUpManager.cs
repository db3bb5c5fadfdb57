/*
 * Times six power-up slots. GetPowerUp sets one slot to powerUpDuration, Update counts all of them
 * down, and a slot is on while its value is above zero: 5 s lasts about 150 frames of 1/30 s.
 * Other indexes throw.
 */
using UnityEngine;

public class PowerUpManager : MonoBehaviour
{
    public static PowerUpManager instance;

    public float powerUpDuration = 5f;

    private float[] timeLeft = new float[6];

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
    }

    void Update()
    {
        for (int i = 0; i < timeLeft.Length; i++)
        {
            timeLeft[i] -= Time.deltaTime;
        }
    }

    public void GetPowerUp(int i)
    {
        timeLeft[i] = powerUpDuration;
    }

    public bool GetPowerUpActivated(int i)
    {
        return timeLeft[i] > 0;
    }

    public void ResetPowerUps()
    {
        timeLeft = new float[timeLeft.Length];
    }
}
