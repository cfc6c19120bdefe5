using System.Text.RegularExpressions;

/// <summary>
/// A label whose text may hold emoji tokens: "$F" and three digits name an emoji sprite (the
/// emoji template 7 is "$F007"), drawn in place of the token.
/// </summary>
public class UIEmojiLabel : UILabel
{
    static readonly Regex emojiToken = new Regex(@"\$F\d{3}");

    /// <summary>True when the text holds an emoji token.</summary>
    public static bool HasEmoji(string text)
    {
        return !string.IsNullOrEmpty(text) && emojiToken.IsMatch(text);
    }
}
