/// <summary>The scenes the game switches to, by their names.</summary>
public enum GameSceneLevel
{
    MainGameScene,
}
