/*
 * Carries a simulated PvP battle's outcome: who won, each side's remaining and maximum HP, the
 * round count and the two damage totals, all set once by the constructor.
 */
namespace GameEngine_Battle
{
    /// <summary>The outcome of a simulated PvP battle.</summary>
    public class PVPMatchResult
    {
        public bool IsWin;
        public int PlayerHP, PlayerHPMax, EnemyHP, EnemyHPMax, Rounds, PlayerDamage, EnemyDamage;

        public PVPMatchResult(bool isWin, int playerHP, int playerHPMax, int enemyHP, int enemyHPMax, int rounds, int playerDamage, int enemyDamage)
        {
            IsWin = isWin;
            PlayerHP = playerHP;
            PlayerHPMax = playerHPMax;
            EnemyHP = enemyHP;
            EnemyHPMax = enemyHPMax;
            Rounds = rounds;
            PlayerDamage = playerDamage;
            EnemyDamage = enemyDamage;
        }
    }
}
