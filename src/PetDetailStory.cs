using UnityEngine;

/// <summary>The detail page's story box: the pet's story text (localized "pet_story_" + id), shown or hidden.</summary>
public class PetDetailStory : MonoBehaviour
{
    public UILabel storyLabel;
    public bool isShow;

    public void Load(string petId)
    {
        storyLabel.text = Localization.Get("pet_story_" + petId);
    }

    public void OnClick_PetStory()
    {
        isShow = true;
        gameObject.SetActive(true);
    }

    public void OnClick_CloseStory()
    {
        isShow = false;
        gameObject.SetActive(false);
    }
}
