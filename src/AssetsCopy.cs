using UnityEngine;

/// <summary>
/// The assets shipped inside the app (copied out on iOS builds only). This build ships none, so
/// the login scene's copy has nothing to do.
/// </summary>
public partial class AssetsCopy : MonoBehaviour
{
}
