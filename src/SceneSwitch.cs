using UnityEngine;

/// <summary>
/// The names of the menu scenes, and the switch to a scene.
/// </summary>
public class SceneSwitch : MonoBehaviour {
	public static readonly string mainMenu = "main";
	public static readonly string chooseMenu = "choose";

	public void switchToScene(string sceneName) {
		Application.LoadLevel(sceneName);
	}
}
