/*
 * Loads translated UI strings, chosen by the device's system language, from XML text assets into
 * one dictionary, and exposes them through the static main. Awake fills the table and sets the
 * text of the listed scene objects, and LevelList and WorldList read main in their Start.
 */
using UnityEngine;
using Mono.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;

public class LocalizationAssistant : MonoBehaviour {

	public TextAsset[] translations;
	public GameObject[] objects;
	/// <summary>
	/// Handles parser callbacks: an element start takes its name attribute as the key, character
	/// data becomes the value, and the element end stores the pair, keeping the first value when a
	/// key repeats.
	/// </summary>
	private class LocHandler : SmallXmlParser.IContentHandler { 
		private string curName;
		private string curStr;
		public Dictionary<string, string> allStrings;
		public void OnStartElement (string name, SmallXmlParser.IAttrList attrs) {
			curName = string.Empty;
			curStr = string.Empty;
			for (int i = 0; i < attrs.Length; i++) {
				if (attrs.GetName(i) == "name") {
					curName = attrs.GetValue(i);
					break;
				}
			}
		}

		public void OnChars(string s) {
			curStr = s;
		}

		public void OnEndElement (string name) { 
			if (allStrings.ContainsKey(curName)) {
				Debug.LogWarning("Duplicate translation: " + curName);
			} else {
				allStrings.Add(curName, curStr);
			}
		}
		public void OnStartParsing (SmallXmlParser parser) { }
		public void OnEndParsing (SmallXmlParser parser) { }
		public void OnProcessingInstruction(string name, string text) { }
		public void OnIgnorableWhitespace(string text) { }
	}

	private SmallXmlParser parser = new SmallXmlParser();
	private LocHandler handler = new LocHandler();
	private Dictionary<string, string> allStrings = new Dictionary<string, string>();

	public static LocalizationAssistant main;

	void Awake() {
		main = this;
		bool found = false;
		handler.allStrings = allStrings;
		foreach (TextAsset ta in translations) {
			// Every asset whose name contains the language name, such as English, is parsed into
			// the same table; if none match, the first asset is used.
			if (ta.name.Contains(Application.systemLanguage.ToString())) {
				TextReader reader = new StringReader(ta.text);
				parser.Parse(reader, handler);
				found = true;
			}
		}
		if (!found) {
			if (translations.Length > 0) {
				TextReader reader = new StringReader(translations[0].text);
				parser.Parse(reader, handler);
			}
		}
		foreach (GameObject t in objects) {
			if (t != null) {
				string str = GetString(t.name);
				if (str.Length > 0) {
					t.GetComponent<Text>().text = str;
				}
			}
		}
	}

	public string GetString(string label) {
		if (allStrings.ContainsKey(label)) {
			// Escaped apostrophes are unescaped; a missing key logs a warning and returns empty,
			// which callers test with Length.
			return allStrings[label].Replace("\\'", "'");
		} else {
			Debug.LogWarning("String missing: " + label);
			return string.Empty;
		}
	}

	public string TutorialStep(int level, int step) {
		string key = "Tutorial" + level + "_" + step;
		if (allStrings.ContainsKey(key)) {
			return allStrings[key].Replace("\\'", "'");
		} else {
			// Step is zero based: level 3, step 0 reads key Tutorial3_0 and falls back to text
			// that says step 1.
			return "Tutorial on level " + level + ", step " + (step + 1);
		}
	}
}
