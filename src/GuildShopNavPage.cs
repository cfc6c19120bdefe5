/// <summary>The guild's shop page (opened from the shop hub and from the "where to get" routes).</summary>
public class GuildShopNavPage : PageControllerBase
{
	public override void pageSignature()
	{
		signature = PageSignature.GuildShopNavPage;
	}

	public override void Start()
	{
		base.Start();
		title = Localization.Get("guildShop");
	}
}
