public class Achievement
{
    public int Id;
    /* 1 score points, 2 coins, 3 power-ups taken, 4 games played, 5 coins while power-up 4 is on */
    public int TypeOfAchievement;
    public string Description;
    public int Goal;
    public int Progress;
}
