/// <summary>A banner of a carousel: the image it shows and what a tap on it opens.</summary>
public class BannerData
{
	public string imagePath = string.Empty;
	public string link = string.Empty;
}
