using System;
using SimpleJSON;
using UnityEngine;

/// <summary>Plays a battle's story (its pages of lines); done runs when the player closes it.</summary>
public partial class StoryPlayer : MonoBehaviour
{
    public static bool isShow;
    public UILabel textLabel;
    JSONNode story;
    int page;
    Action done;

    public void Show(JSONNode story, bool pause, Action done)
    {
        this.story = story;
        this.done = done;
        page = 0;
        if (story == null || story["pages"].Count == 0)
        {
            Close();
            return;
        }
        isShow = true;
        gameObject.SetActive(true);
        ShowPage();
    }

    void ShowPage()
    {
        if (textLabel != null) textLabel.text = Localization.Get(story["pages"][page]["text"].Value);
    }

    /// <summary>The next page, or the end of the story.</summary>
    public void OnTapped()
    {
        page++;
        if (story != null && page < story["pages"].Count) ShowPage();
        else Close();
    }

    // a story left open goes with its scene: isShow doesn't outlive it
    void OnDestroy()
    {
        if (gameObject.activeSelf) isShow = false;
    }

    void Close()
    {
        isShow = false;
        gameObject.SetActive(false);
        var d = done;
        done = null;
        if (d != null) d();
    }

	Action after;

	/// <summary>A story over the menus (the chapter map's): nothing is paused; what SetAfter gave runs when it ends.</summary>
	public void Show(JSONNode story)
	{
		Action then = after;
		after = null;
		Show(story, false, then);
	}

	/// <summary>What runs when the next story shown ends.</summary>
	public void SetAfter(Action then)
	{
		after = then;
	}

	/// <summary>Sets the player up to show over the menus (its object under the main scene's root, on).</summary>
	public void ConfigForMenu()
	{
		gameObject.SetActive(true);
	}

	/// <summary>The skip button (and the back key): the story ends at once.</summary>
	public void OnClick_Skip()
	{
		if (!isShow) return;
		Close();
	}
}
