using UnityEngine;

/// <summary>The menu's navigation bar (the login scene holds one; the main scene's pages fill it in).</summary>
public partial class NavBar : MonoBehaviour
{
}
