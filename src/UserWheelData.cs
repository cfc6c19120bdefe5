using SimpleJSON;

/// <summary>The player's wheel record: wheel coins (spent on spins), chips (won, spent in the wheel shop) and spins made.</summary>
public class UserWheelData
{
	public SecretInt coin;
	public SecretInt chip;
	public int spinCount;

	public UserWheelData()
	{
	}

	public UserWheelData(JSONNode node)
	{
		if (node == null) return;
		coin = node["coin"].AsInt;
		chip = node["chip"].AsInt;
		spinCount = node["spin_count"].AsInt;
	}

	public void Update(UserWheelData other)
	{
		coin = other.coin;
		chip = other.chip;
		spinCount = other.spinCount;
	}

	public override string ToString()
	{
		return string.Format("[UserWheelData: coin={0}, chip={1}, spins={2}]", coin, chip, spinCount);
	}
}
