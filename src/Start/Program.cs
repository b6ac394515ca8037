using UnityEngine;

public static class Program {
	// The boot scene first, then each world's scene as its WorldBlueprint names it, then the board test scene.
	public static readonly string[] SceneNames = { "Boot", "World1", "World2", "BoardTest" };

	public static void RegisterScenes() {
		Player.RegisterScene("Boot", () => Scenes.Boot(true));
		Player.RegisterScene("World1", () => Scenes.World("Worlds/World1"));
		Player.RegisterScene("World2", () => Scenes.World("Worlds/World2"));
		Player.RegisterScene("BoardTest", Scenes.BoardTest);
	}

	public static int Main(string[] args) {
		RegisterScenes();
		return Player.Run(args, SceneNames);
	}
}
