/*
 * Treats the child buttons as one choice, stored as an index in PlayerPrefs with a default of 0,
 * and highlights the chosen button.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMultiSelect : MonoBehaviour {

    private Button[] buttons;

    public string settingName;

	void Start() {
        // The index order follows GetComponentsInChildren order in the hierarchy.
        buttons = GetComponentsInChildren<Button>();
        UpdateButtons(PlayerPrefs.GetInt(settingName, 0));
    }

    public void ButtonClicked(int ind) {
        AnalyticsAndAdsAssistant.main.LogGameEvent("SettingChange", settingName, ind);
        PlayerPrefs.SetInt(settingName, ind);
        UpdateButtons(ind);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The button at ind turns white with its child Border image shown; every other button turns
    /// gray with Border hidden, and an ind outside the range grays them all.
    /// </summary>
    void UpdateButtons(int ind) {
        for (int i = 0; i < buttons.Length; i++) {
            Image image = null;
            foreach (Image im in buttons[i].gameObject.GetComponentsInChildren<Image>()) {
                if (im.name == "Border") {
                    image = im;
                    break;
                }
            }
            if (i != ind) {
                buttons[i].image.color = Color.gray;
                if (image != null) {
                    image.enabled = false;
                }
            } else {
                buttons[i].image.color = Color.white;
                if (image != null) {
                    image.enabled = true;
                }
            }
        }
    }
}
