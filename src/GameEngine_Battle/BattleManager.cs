using System.Collections;
using SimpleJSON;

namespace GameEngine_Battle
{
    /// <summary>Holds the battle about to be played (and where to come back to), and the stories battles show.</summary>
    public static partial class BattleManager
    {
        public static BattleObject CurrentBattle;
        public static Hashtable ReturnInfo;
        public static JSONNode Stories;

        public static void PrepareBattle(BattleObject battle, Hashtable info = null)
        {
            CurrentBattle = battle;
            ReturnInfo = info;
        }

        /// <summary>Marks the prepared battle as begun ("StartedBattle", deleted when its end is sent).</summary>
        public static void StartBattle()
        {
            if (CurrentBattle == null) return;
            UnityEngine.PlayerPrefs.SetString("StartedBattle", CurrentBattle.BattleId);
            UnityEngine.PlayerPrefs.Save();
        }

        public static void EndCurrentBattle()
        {
            CurrentBattle = null;
        }

        /// <summary>The story of this id among those the server sent (null when none).</summary>
        public static JSONNode FindStory(int id)
        {
            if (Stories == null) return null;
            foreach (JSONNode s in Stories.AsArray)
                if (s["id"].AsInt == id) return s;
            return null;
        }

		/// <summary>The battle being prepared or played (null: none).</summary>
		public static BattleObject GetCurrentBattle() { return CurrentBattle; }
	
}
}
