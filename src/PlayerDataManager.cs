/*
 * Keeps one lazily created registry of teammate records keyed by user ID. Adding a JSON node
 * creates a record, or, when the ID is already stored, refreshes that record's profile from the
 * node, so callers get the stored instance back either way. Lookups and removals of absent IDs
 * return null or false rather than throwing.
 */
using UnityEngine;
using System.Collections.Generic;
using Beebyte.Obfuscator;
using SimpleJSON;

[Skip]
public class PurchasedPackage {
	public int purchaseCount;
	public long expiryTime;
}

[Skip]
public class PlayerDataManager
{
	#region Singleton
	static PlayerDataManager _instance;

	public static PlayerDataManager Manager {
		get {
			if(_instance == null) {
				_instance = new PlayerDataManager();
			}
			return _instance;
		}
	}
	#endregion
	private Dictionary<string,TeamateData> _dataPlayerList;
	public Dictionary<string,TeamateData> dataPlayerList{
		get{
			return _dataPlayerList;
		}
	}

	public PlayerDataManager()
	{
		_dataPlayerList = new Dictionary<string,TeamateData> ();
	}
	
	public TeamateData AddPlayer(string UserID , JSONNode node) {
		if(UserID != null && UserID != string.Empty) {
			if(!_dataPlayerList.ContainsKey(UserID)) {
				TeamateData item = new TeamateData (node);
				_dataPlayerList.Add (UserID, item);
			} else {
				// The existing object is updated in place, so references other code already holds
				// stay current.
				ModifyPlayer(UserID , node);
			}
			return _dataPlayerList[UserID];
		}
		return null;
	}
	
	public TeamateData AddPlayer( JSONNode node) {
		// A missing or empty user_id returns null and leaves the registry unchanged.
		if (node != null && node["user_id"] != null && node["user_id"].Value != string.Empty) {
			return AddPlayer(node["user_id"].Value , node);
		}
		return null;
	}
	
	public bool RemovePlayer( string UserID) {
		if(_dataPlayerList.ContainsKey(UserID)) {
			_dataPlayerList.Remove(UserID);
			return true;
		}
		return false;
	}
	
	public void ModifyPlayer( string UserID , JSONNode node) {
		// Unknown IDs make this a no-op.
		TeamateData player = GetPlayer(UserID);
		if(player != null) {
			player.SetUserProfile(node);
		}
	}
	
	public TeamateData GetPlayer(string UserID) {
		
		TeamateData player = null;
		
		if (_dataPlayerList.ContainsKey (UserID)) {
			player = _dataPlayerList [UserID];
		}
		
		return player;
	}
}
