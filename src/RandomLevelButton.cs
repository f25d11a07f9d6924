/*
 * Before starting a random level, checks every listed level and logs those over 172 tiles or with
 * a tile count not divisible by 4, plus localization lines for the names of two worlds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RandomLevelButton : MonoBehaviour {

	public TextAsset[] levels;

	public void StartRandomLevel() {
		//run this check each every time we add new levels
		LevelProfile lps = new LevelProfile();
		string badLevels = "Bad levels:\n";
		string addText = string.Empty;
		foreach (TextAsset ta in levels) {
			lps.LoadFromText(ta.text);
			lps.Validate(null);
			if (lps.lastTileCount > 172) {
				badLevels += ta.name + " > 172 (" + lps.lastTileCount + ")\n";
			}
			if (lps.lastTileCount % 4 != 0) {
				badLevels += ta.name + " not multiple of 4 (" + lps.lastTileCount + ")\n";
			}
			if (ta.name.StartsWith("L_World 21") || ta.name.StartsWith("L_World 22")) {
				addText += "<string name=\"" + ta.name + "\">" + lps.name + "</string>\n";
			}
		}
		Debug.Log(badLevels);
		Debug.Log(addText);
		// Random.Range with ints excludes the upper bound, so any index from 0 to Length minus 1
		// can be picked.
		GameModel.levelToLoad = levels[Random.Range(0, levels.Length)];
		GameModel.lastWorld = 0;
		SceneManager.LoadScene("GameScene");
	}
}
