/*
 * Binds a Toggle to a 1 or 0 PlayerPrefs int named settingName, logging each change and refreshing
 * audio for Music and Sfx.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingToggler : MonoBehaviour {

	public string settingName;
	public bool defaultValue;

	private Toggle toggle;
	
	void Awake() {
		toggle = GetComponent<Toggle>();
		toggle.onValueChanged.AddListener((bool a) => {
			ValueChanged();
		});
		// Set after the listener is added, so a stored value that differs from the toggle's
		// current state runs ValueChanged.
		toggle.isOn = PlayerPrefs.GetInt(settingName, (defaultValue ? 1 : 0)) == 1;
	}

	void ValueChanged() {
		PlayerPrefs.SetInt(settingName, toggle.isOn ? 1 : 0);
		AnalyticsAndAdsAssistant.main.LogGameEvent("SettingToggled", settingName, toggle.isOn ? 1 : 0);
		PlayerPrefs.Save();
		if (settingName == "Music") {
			AudioAssistant.main.UpdateMusic();
		} else if (settingName == "Sfx") {
			AudioAssistant.main.UpdateSfx();
		}
	}
}
