/*
 * A click records this level asset and the current scene's build index in GameModel, then loads
 * GameScene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelButton : MonoBehaviour {

	public TextAsset level;
	public Button button;

	void Awake() {
		button = GetComponent<Button>();
		button.onClick.AddListener(() => {
			ButtonPressed();
		});
	}

	void ButtonPressed() {
		GameModel.levelToLoad = level;
		GameModel.lastWorld = SceneManager.GetActiveScene().buildIndex;
		SceneManager.LoadScene("GameScene");
	}
}
