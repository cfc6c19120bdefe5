using UnityEngine;

/// <summary>
/// The speech bubble over a pet of the co-op battle: it shows a chat message for showSeconds,
/// drawn at the depth it is given so that newer bubbles cover older ones.
/// </summary>
public class ChatBubble : MonoBehaviour
{
    public UIEmojiLabel message;
    [SerializeField] UISprite background;
    public float showSeconds = 3f;

    public bool IsShowing { get { return message.gameObject.activeSelf; } }

    void Awake()
    {
        Hide();
    }

    /// <summary>Shows the text at that font size; the depth count puts the bubble above the ones before it.</summary>
    public void saySomthing(string text, int fontSize, int depth)
    {
        message.text = text;
        message.fontSize = fontSize;
        background.depth = depth * 2;
        message.depth = depth * 2 + 1;
        background.gameObject.SetActive(true);
        message.gameObject.SetActive(true);
        CancelInvoke("Hide");
        Invoke("Hide", showSeconds);
    }

    void Hide()
    {
        background.gameObject.SetActive(false);
        message.gameObject.SetActive(false);
    }
}
