/*
 * Value struct for one hit: the damage, a separate damage to display, and crit and block flags,
 * each with its multiplier.
 */
using UnityEngine;

public struct DamageContainer
{
	public float damage;
	public float damage2Display;
	public bool isCrit;
	public float criticalMultiplier;

    public bool isBlock;
    public float blockMultiplier;

    public static DamageContainer Empty()
    {
        return new DamageContainer(0, false, 0, false, 0, 0);
    }

	/// <summary>
	/// damage2Display is 0 when omitted. Empty() likewise zeroes every number and clears both
	/// flags.
	/// </summary>
	public DamageContainer(float damage, bool isCrit, float criticalMultiplier, bool isBlock, float blockMultiplier, float damage2Display = 0)
	{
		this.damage = damage;
		this.isCrit = isCrit;
        this.isBlock = isBlock;
		this.criticalMultiplier = criticalMultiplier;
        this.blockMultiplier = blockMultiplier;
		this.damage2Display = damage2Display;
	}
}
