/// <summary>The scenes the game switches to, by their names.</summary>
public enum GameSceneLevel
{
    MainGameScene,
    MainGame_UserGuideScene,
    Game_LinkMatch_UserGuide_v2,
    Game_PVP,
    Game_LinkMatch,
    Game_Coop_LinkMatch,
}
