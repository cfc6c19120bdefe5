/// <summary>A gem offer shown as an element of the gem shop: its mall setting and the name shown.</summary>
public class GemShopBundleData
{
	public MallItemSetting setting;
	public string name;

	public GemShopBundleData(MallItemSetting setting)
	{
		this.setting = setting;
		name = Localization.Get("gemCountName").Replace("@num", setting.gems.ToString());
	}
}
