using MelriLor.Core;

/// <summary>
/// The game's scene manager (not Unity's SceneManagement): one per scene, reached through
/// Instance. The level generator keeps a reference to it; tile scenes are loaded by the
/// TileManager.
/// </summary>
public class SceneManager : Singleton<SceneManager>
{
}
