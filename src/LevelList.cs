/*
 * Lists the levels of the current world and shows details for the chosen one. Start creates a row
 * per level asset with its title and best score, and asks GameModel for friends' scores, which
 * arrive by event into friendScoresBuffer. Selecting a row fills the detail panel from that buffer
 * and stores the level in GameModel.levelToLoad for StartGame.
 */
using UnityEngine;
using UnityEngine.UI;
using BitStrap;
using UnityEngine.SceneManagement;

public class LevelList : MonoBehaviour {

	public TextAsset[] levelFiles;
	public RectTransform container;
	public GameObject levelListItemPrefab;
	public GameObject levelSelectedPanel;
	public Text yourBestScore;
	public GameObject[] friendScoreHolders;
	public SocialStuff social;
	
	public GameObject levelScroll;
	public GameObject levelSelected;
	public Image levelThumb;
	public GameObject inviteButton;
	public Color playedLevelColor;

	private string friendScoresBuffer = string.Empty;

	void Start() {
		// Container height is row height times level count, so 12 rows of 90 units give 1080.
		container.sizeDelta = new Vector2(0, levelListItemPrefab.GetComponent<RectTransform>().sizeDelta.y * levelFiles.Length);
		string[] levelNames = new string[levelFiles.Length];
		for (int i = 0; i < levelFiles.Length; i++) {
			GameObject item = Create.Prefab(levelListItemPrefab, container);
			// The fallback title is the level text up to its first newline.
			string ltitle = levelFiles[i].text.Substring(0, levelFiles[i].text.IndexOf("\n"));
			// Localized titles are tried with spaces turned into underscores, then under the plain
			// name; GetString returns empty when a key is missing, so only a found string replaces
			// the file title.
			string localizedTitle = LocalizationAssistant.main.GetString(levelFiles[i].name.Replace(' ', '_'));
			if (localizedTitle.Length == 0) {
				localizedTitle = LocalizationAssistant.main.GetString(levelFiles[i].name);
			}
			if (localizedTitle.Length > 0) {
				ltitle = localizedTitle;
			}
			levelNames[i] = levelFiles[i].name;
			int best = GameModel.Instance.BestScore(levelFiles[i].name);
			Text[] texts = item.GetComponentsInChildren<Text>();
			foreach (Text t in texts) {
				if (t.name == "LevelName") {
					t.text = ltitle;
					if (best > 0) {
						t.color = playedLevelColor;
					}
				} else if (t.name == "Best") {
					if (best > 0) {
						t.text = best.ToString();
					} else {
						t.text = "-";
					}
				} else if (t.name == "BestTitle") {
					t.text = LocalizationAssistant.main.GetString(t.name);
				}
			}
			// Copied on each iteration so each click handler keeps its own level; capturing i
			// would give every handler the index left after the loop ends.
			TextAsset ta = levelFiles[i];
			item.GetComponent<Button>().onClick.AddListener(() => {
				LevelSelected(ta, ltitle);
			});
		}
		GameModel.Instance.friendScoresLoadedListener += Instance_friendScoresLoadedListener;
		// Scores come back through friendScoresLoadedListener; until then the buffer is empty and
		// no friend rows appear.
		StartCoroutine(GameModel.Instance.FriendScores(levelNames, GameModel.Instance.friendCache));
		GameModel.lastWorld = SceneManager.GetActiveScene().buildIndex;
	}
	
	public void PlayClick() {
        AudioAssistant.main.Shot2("click");
    }

	void LevelSelected(TextAsset ta, string name) {
		PlayClick();
		for (int i = 0; i < 3; i++) {
			friendScoreHolders[i].SetActive(false);
		}
		Debug.Log(ta.name);
		// Thumbnails load from Resources/Thumbs by level name, with a retry that replaces spaces
		// by hyphens.
		Sprite thumb = Resources.Load<Sprite>("Thumbs/" + ta.name);
		if (thumb == null) {
			thumb = Resources.Load<Sprite>("Thumbs/" + ta.name.Replace(" ", "-"));
		}
		if (thumb != null) {
			levelThumb.enabled = true;
			levelThumb.sprite = thumb;
		} else {
			levelThumb.enabled = false;
		}
		GameModel.levelToLoad = ta;
		levelSelectedPanel.SetActive(true);
		levelScroll.SetActive(false);
		Text[] texts = levelSelectedPanel.gameObject.GetComponentsInChildren<Text>();
		foreach (Text t in texts) {
			if (t.name == "Title") {
				t.text = name;
				break;
			}
		}
		yourBestScore.text = GameModel.Instance.BestScore(ta.name).ToString();
		FillFriendScores(friendScoreHolders, friendScoresBuffer, ta.name);
	}

    private void Instance_friendScoresLoadedListener(string[] levels, string data)
    {
		friendScoresBuffer = data;
    }

	/// <summary>
	/// Each buffer line is read as level|friendId|score, and lines with another field count are
	/// skipped. Every line for the given level takes the next holder, which is filled only if
	/// friendCache has that id, and parsing stops once all holders are used. For example, buffer
	/// L1|7|900 with level L1 shows the cached friend with id 7 and score 900 in holder 0.
	/// </summary>
	public static void FillFriendScores(GameObject[] friendScoreHolders, string friendScoresBuffer, string level) {
		int fi = 0;
		int scoreCount = 0;
		foreach (string score in friendScoresBuffer.Split('\n')) {
			string[] fscore = score.Split('|');
			if (fscore.Length == 3) {
				if (fscore[0] == level) {
					foreach (SocialStuff.Friend f in GameModel.Instance.friendCache) {
						if (f.id == fscore[1]) {
							friendScoreHolders[fi].SetActive(true);
							scoreCount++;
							Text[] texts = friendScoreHolders[fi].GetComponentsInChildren<Text>();
							foreach (Text t in texts) {
								if (t.name == "Name") {
									t.text = f.name;
								} else if (t.name == "Best") {
									t.text = fscore[2];
								}
							}
							if (f.pic != null) {
								Image[] imgs = friendScoreHolders[fi].GetComponentsInChildren<Image>();
								foreach (Image img in imgs) {
									if (img.name == "Pic") {
										img.sprite = Sprite.Create(f.pic, new Rect(0, 0, f.pic.width, f.pic.height), new Vector2(0,0), 100);
									}
								}
							}
						}
					}
					fi++;
				}
			}
			if (fi >= friendScoreHolders.Length) {
				break;
			}
		}
	}
    private void OnDestroy() {
		GameModel.Instance.friendScoresLoadedListener -= Instance_friendScoresLoadedListener;
	}

	public void StartGame() {
		SceneManager.LoadSceneAsync("GameScene");
	}

	public void NextWorld() {
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
	}

	public void BackButton() {
		// From the list view this returns to the Main scene with showWorldList set, so
		// PanelManager opens the Worlds panel; from the detail view it goes back to the list.
		if (levelScroll.activeInHierarchy) {
			GameModel.showWorldList = true;
			SceneManager.LoadScene("Main");
		} else {
			levelScroll.SetActive(true);
			levelSelected.SetActive(false);
		}
	}
}
