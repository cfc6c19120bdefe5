using System.Collections;
using UnityEngine;

/// <summary>The account and password form (LoginManager's AccInput and PwInput sit in it).</summary>
public partial class LoginAccount : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>Closes the form at the end of the frame.</summary>
    public IEnumerator Hide()
    {
        yield return new WaitForEndOfFrame();
        gameObject.SetActive(false);
    }
}
