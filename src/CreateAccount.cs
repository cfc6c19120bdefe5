/*
 * Registers a new game account with the server. On success it saves the account type into the
 * current user's data and logs in with the same username and login id. A loading indicator covers
 * the request. On failure the indicator is hidden and the login manager's buttons are shown again.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>Creates the game account of a new sign-in, then logs in with it.</summary>
public partial class CreateAccount : MonoBehaviour
{
    /// <summary>True when the account is a guest's (no bound identity).</summary>
    public bool isGuest;

    /// <summary>
    /// onCreated may be null and runs before the login starts.
    /// </summary>
    public void CreateGameAccount(string username, string loginId, int accountType, Action onCreated)
    {
        Utility.showLoadingIndicator();
        Hashtable param = new Hashtable();
        param["username"] = username;
        param["login_id"] = loginId;
        param["account_type"] = accountType;
        param["is_guest"] = isGuest;
        APIRequest.FillInfo(param);
        APIRequest req = new APIRequest(APIPath.RegisterGameAccount, NetworkHandler.HTTP_METHOD_POST, param);
        APIRequester.Instance.SendAPIRequestWithResponse(req,
            (json) =>
            {
                Utility.hideHalfLoadingIndicator();
                Config.CurrentUserData[ConfigKey.kAccountType] = accountType.ToString();
                Config.UpdateCurrentUserData();
                if (onCreated != null) onCreated();
                LoginManager.instance.LoginAccount(username, loginId);
            },
            (www, error) =>
            {
                Utility.hideHalfLoadingIndicator();
                LoginManager.instance.ShowButtons();
            });
    }
}
