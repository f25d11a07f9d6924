/*
 * Logs analytics for the rating prompt; RateYes opens the store page and saves a rated flag of 1
 * in PlayerPrefs.
 */
using UnityEngine;

public class RatingControl : MonoBehaviour {

    void Awake() {
        AnalyticsAndAdsAssistant.main.LogUIEvent("rate us", "show", 0);
    }

	public void RateLater() {
		AnalyticsAndAdsAssistant.main.LogUIEvent("rate us", "later", 0);
	}

	public void RateYes() {
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.mahjong");
        PlayerPrefs.SetInt("rated", 1);
        PlayerPrefs.Save();
        AnalyticsAndAdsAssistant.main.LogUIEvent("rate us", "yes", 0);
	}
}
