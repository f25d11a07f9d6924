/*
 * Switches the menu panels of the main scene and keeps the shuffle counters and timers on them
 * updated from GameModel events. Escape goes back to the Main panel, or quits when Main or
 * EUconsent is showing.
 */
using UnityEngine;
using BitStrap;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelManager : MonoBehaviour {

	public GameObject[] panels;
	public Text[] shuffleTimers;
	public Text[] shuffleCounters;

    // Use this for initialization
    void Start() {
		// Set by the LevelList back button to reopen the world list, then cleared so it applies
		// once.
		if (GameModel.showWorldList) {
			ShowPanel("Worlds");
			GameModel.showWorldList = false;
		}
		if (GameModel.Instance != null) {
			GameModel.Instance.shuffleCountDownListener += Instance_shuffleCountDownListener;
			GameModel.Instance.shuffleChangedListener += Instance_shuffleChangedListener;
			Instance_shuffleChangedListener(GameModel.Instance.Shuffles);
		}
	}

	public void PlayClick() {
        AudioAssistant.main.Shot2("click");
    }

    private void Instance_shuffleChangedListener(int newCount)
    {
		for (int i = 0; i < shuffleCounters.Length; i++) {
			shuffleCounters[i].text = newCount.ToString();
		}
    }

    private void Instance_shuffleCountDownListener(int secondsLeft, bool maxed)
    {
		// Stays empty when maxed, which clears every timer; otherwise 90 seconds shows as 01:30.
		string txt = string.Empty;
		if (!maxed) {
        	System.TimeSpan t = new System.TimeSpan(0, 0, secondsLeft);
			txt = t.ToString().Substring(3);
		}
		for (int i = 0; i < shuffleTimers.Length; i++) {
			shuffleTimers[i].text = txt;
		}
    }

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			for (int i = 0; i < panels.Length; i++) {
				// Only the first active panel in array order decides what Escape does.
				if (panels[i].activeInHierarchy) {
					if (panels[i].name == "Main" || panels[i].name == "EUconsent") {
						GameModel.Instance.QuitGame();
					} else {
						ShowPanel("Main");
					}
					break;
				}
			}
		}
	}

	public void ExitGame() {
		GameModel.Instance.QuitGame();
	}

	public void ShowPanel(string name) {
		// Only the panels with this name stay active; an unknown name hides them all.
		for (int i = 0; i < panels.Length; i++) {
			if (panels[i].name == name) {
				panels[i].SetActive(true);
			} else {
				panels[i].SetActive(false);
			}
		}
	}

	void OnDestroy() {
		if (GameModel.Instance != null) {
			GameModel.Instance.shuffleCountDownListener -= Instance_shuffleCountDownListener;
			GameModel.Instance.shuffleChangedListener -= Instance_shuffleChangedListener;
		}
	}
}
