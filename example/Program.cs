// The host's part: registers the scenes and prefabs, loads the first scene and runs the player.
using UnityEngine.SceneManagement;

static class Program
{
    static void Main(string[] args)
    {
        StandIn.Scenes.Register("Login", LoginScene.Build);
        StandIn.Scenes.Register("Menu", MenuScene.Build);
        StandIn.Scenes.Register("Game", GameScene.Build);
        StandIn.Scenes.Register("APITest", ApiTestScene.Build);
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Login");
        StandIn.Commands.Run();
    }
}
