using UnityEngine;

/// <summary>The loading indicator over the screen (Utility.showLoadingIndicator shows it).</summary>
public class FullScreenLoading : MonoBehaviour
{
}
