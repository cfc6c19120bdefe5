/// <summary>A battle played on the board: the player links blocks, the combo counts the links of a move.</summary>
public class BattleMode_LinkGame : BattleMode
{
    public void AddCombo(int n = 1)
    {
        combo = (int)combo + n;
        if ((int)combo > (int)comboHighest) comboHighest = combo;
    }
}
