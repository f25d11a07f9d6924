/*
 * Builds the world selection list from sceneNames and locks premium worlds that are not yet
 * bought. Start creates a row per scene with its localized title and stats, then ReInitList wires
 * each row's buttons and runs again whenever onLevelPackBought fires. A locked row opens the
 * purchase panel; an unlocked one loads the world scene asynchronously.
 */
using UnityEngine;
using UnityEngine.UI;
using BitStrap;
using UnityEngine.SceneManagement;

public class WorldList : MonoBehaviour {
	public string[] sceneNames;
	public string[] premiumScenes;
	public RectTransform container;
	public GameObject worldListItemPrefab;
	public GameObject backButton;
	public GameObject loadingBar;

	public GameObject worldList;
	public BuyLevelPackPanel buyPanel;
	public Button otherBack;

	WorldListItem[] wlis;

	void Start() {
		VerticalLayoutGroup group = container.gameObject.GetComponent<VerticalLayoutGroup>();
		// Height is row height times scene count plus the layout group's top and bottom padding.
		container.sizeDelta = new Vector2(0, worldListItemPrefab.GetComponent<RectTransform>().sizeDelta.y * sceneNames.Length + group.padding.vertical);
		wlis = new WorldListItem[sceneNames.Length];
		for (int i = 0; i < sceneNames.Length; i++) {
			GameObject worldListItem = Create.Prefab(worldListItemPrefab, container);
			string lname = LocalizationAssistant.main.GetString(sceneNames[i]);
			int total;
			int won;
			GameModel.Instance.WorldLevelStats(sceneNames[i], out total, out won);
			Text[] texts = worldListItem.GetComponentsInChildren<Text>();
			foreach (Text t in texts) {
				if (t.name == "Title") {
					t.text = lname;
				} else if (t.name == "Stats") {
					// Shown as "won/total", from WorldLevelStats.
					t.text = won + "/" + total;
				}
			}
			WorldListItem wli = worldListItem.GetComponent<WorldListItem>();
			wlis[i] = wli;
		}
		ReInitList(string.Empty);
		PurchaseManager pm = FindObjectOfType<PurchaseManager>();
		// The bought world name is ignored, because the whole list is rewired.
		pm.onLevelPackBought += ReInitList;
	}

	void ReInitList(string world) {
		// Closing the purchase panel first brings the list back after a purchase.
		ClosePurchasePanel();
		for (int i = 0; i < wlis.Length; i++) {
			string scname = sceneNames[i];
			WorldListItem wli = wlis[i];
			// Listeners are removed first because this runs again after each purchase and would
			// otherwise stack handlers.
			wli.startButton.onClick.RemoveAllListeners();
			wli.startButton.onClick.AddListener(() => {
				WorldSelected(scname);
			});
			bool premium = false;
			for (int s = 0; s < premiumScenes.Length; s++) {
				if (premiumScenes[s] == scname) {
					premium = true;
					break;
				}
			}
			// A premium scene unlocks once PlayerPrefs holds a nonzero value under the scene name
			// plus _BOUGHT, for example World5_BOUGHT.
			if (premium && (PlayerPrefs.GetInt(scname + "_BOUGHT", 0) == 0)) {
				wli.startButton.interactable = false;
				wli.lockedButton.gameObject.SetActive(true);
				wli.lockedButton.onClick.RemoveAllListeners();
				wli.lockedButton.onClick.AddListener(() => {
					BuyLevelPackPanel(scname);
				});
			} else {
				wli.startButton.interactable = true;
				wli.lockedButton.gameObject.SetActive(false);
			}
		}
	}

	public void ClosePurchasePanel() {
		worldList.SetActive(true);
		buyPanel.gameObject.SetActive(false);
		otherBack.gameObject.SetActive(false);
	}

	void BuyLevelPackPanel(string name) {
		AudioAssistant.main.Shot2("click");
		worldList.SetActive(false);
		buyPanel.gameObject.SetActive(true);
		buyPanel.Init(name);
		otherBack.gameObject.SetActive(true);
	}

	void WorldSelected(string name) {
		AudioAssistant.main.Shot2("click");
		string scname = "Scenes/Worlds/" + name;
		// World scenes sit under Scenes/Worlds; a name that cannot be loaded only logs a warning.
		if (Application.CanStreamedLevelBeLoaded(scname)) {
			SceneManager.LoadSceneAsync(scname);
			if (backButton != null) {
				backButton.SetActive(false);
			}
			if (loadingBar != null) {
				loadingBar.SetActive(true);
			}
		} else {
			Debug.LogWarning("Can't load scene " + scname);
		}
	}

	void WorldSelected2(int ind) {
		Debug.Log("World selected: " + ind);
	}
}
