/// <summary>The pet potential popup of the detail page (kept by the page; it shows nothing of its own yet).</summary>
public class PetPotentialPopup : PopupPageContainer
{
}
