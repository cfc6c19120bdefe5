/// <summary>What glyphs add to a pet in battle: hit points, attack, recovery and speed.</summary>
public struct BattleAbility
{
	public float hpMax;
	public float attack;
	public float recovery;
	public float speed;

	public static BattleAbility operator +(BattleAbility a, BattleAbility b)
	{
		return new BattleAbility { hpMax = a.hpMax + b.hpMax, attack = a.attack + b.attack, recovery = a.recovery + b.recovery, speed = a.speed + b.speed };
	}
}
