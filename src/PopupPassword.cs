using UnityEngine;

/// <summary>
/// The password box of the co-op lobby's room search: four digits, typed in its input; the last
/// password searched is kept (Save, Load).
/// </summary>
public class PopupPassword : MonoBehaviour
{
	public const string PrefsKey = "coop_room_password";

	[SerializeField] UIInput input;

	public string password = string.Empty;

	void Awake()
	{
		EventDelegate.Add(input.onChange, () => Set(input.value));
	}

	/// <summary>Sets the password (its digits, at most four).</summary>
	public void Set(string value)
	{
		string digits = string.Empty;
		foreach (char c in value ?? string.Empty)
			if (char.IsDigit(c) && digits.Length < 4) digits += c;
		password = digits;
		if (input.value != digits) input.value = digits;
	}

	/// <summary>Takes the password kept from the last search; false when none is kept.</summary>
	public bool Load()
	{
		if (!PlayerPrefs.HasKey(PrefsKey)) return false;
		Set(PlayerPrefs.GetString(PrefsKey));
		return !string.IsNullOrEmpty(password);
	}

	/// <summary>Keeps the password searched.</summary>
	public static void Save(string password)
	{
		PlayerPrefs.SetString(PrefsKey, password ?? string.Empty);
		PlayerPrefs.Save();
	}
}
