/// <summary>
/// Team property codes 1 and 2; no member has 0.
/// </summary>
public enum TeamPropertyType
{
	Speed		= 1,
	BattlePower	= 2,	
};
