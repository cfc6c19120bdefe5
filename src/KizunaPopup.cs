using System.Collections.Generic;

/// <summary>The bond popup of a pet: its active bond effects.</summary>
public class KizunaPopup : PopupPageContainer
{
    public UILabel effectLabel;
    public string PetId { get; private set; }

    public void SetMe(string petId)
    {
        PetId = petId;
    }

    public void OpenPopup()
    {
        List<string> lines = KizunaManager.GetActive(PetId).ConvertAll(k => k.affect.GetType().Name + " +" + k.value + "%");
        effectLabel.text = string.Join("\n", lines.ToArray());
    }
}
