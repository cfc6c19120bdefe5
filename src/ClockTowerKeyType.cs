/// <summary>
/// What unlocks a key-locked stage: nothing, or a key item the player holds (its item id is the
/// stage's key_type).
/// </summary>
public enum ClockTowerKeyType
{
	None,
	Item,
}
