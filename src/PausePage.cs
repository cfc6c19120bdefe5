using UnityEngine;

/// <summary>The pause page: resume goes back to the state the battle had, quit gives the battle up.</summary>
public class PausePage : MonoBehaviour
{
    CoreGameSystem core;
    GameState before;

    public UIButton resumeButton;
    public UIButton quitButton;

    /// <summary>The buttons are wired as the page is made.</summary>
    void Awake()
    {
        if (resumeButton != null) EventDelegate.Add(resumeButton.onClick, OnResumeTapped);
        if (quitButton != null) EventDelegate.Add(quitButton.onClick, OnQuitTapped);
    }

    public void Open(CoreGameSystem core, GameState before)
    {
        this.core = core;
        this.before = before;
    }

    public void OnResumeTapped()
    {
        if (core != null) core.OnResume(before);
    }

    public void OnQuitTapped()
    {
        if (core != null) core.OnQuit();
        Destroy(gameObject);
    }
}
