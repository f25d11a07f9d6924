/*
 * Wraps Firebase Analytics logging and one AdMob interstitial behind a static instance set in
 * Awake. Awake creates the interstitial, reads the ad interval from Remote Config and starts the
 * first load, and each close starts the next load. Logging calls do nothing when the "gdpr_anal"
 * preference is 0, and their exceptions are caught. Loading and showing ads do nothing when
 * "megvette" is 1.
 */
using System;
using Firebase.Analytics;
using GoogleMobileAds.Api;
using UnityEngine;
using Firebase.RemoteConfig;

public class AnalyticsAndAdsAssistant : MonoBehaviour {
    public static AnalyticsAndAdsAssistant main;
    InterstitialAd inter;
    public float AD_INTERVAL = 120;
    float lastShowAd = 0;

    void Awake() {
        main = this;
        Debug.Log("Instantiating interstitial");
        inter = new InterstitialAd("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
        // Replaces the inspector value of AD_INTERVAL with the Remote Config value.
        AD_INTERVAL = (float)FirebaseRemoteConfig.GetValue("ad_interval").DoubleValue;
        LoadAd();
        inter.OnAdClosed += Inter_OnAdClosed;
    }

    private void Inter_OnAdClosed(object sender, EventArgs e) {
        LoadAd();
    }


    public void LogGameEvent(string name, string parm, int val = 0) {
        try {
            // Consent counts as given (1) when the key was never saved.
            if (PlayerPrefs.GetInt("gdpr_anal", 1) == 1)
                FirebaseAnalytics.LogEvent("game_" + name, parm, val);
        } catch (Exception e) {
            Debug.Log("Analytics exception: " + e);
        }
    }
    public void LogAdEvent(string name, string parm, int val = 0) {
        try {
            if (PlayerPrefs.GetInt("gdpr_anal", 1) == 1)
                FirebaseAnalytics.LogEvent("ad_" + name, parm, val);
        } catch {
        }
    }
    public void LogUIEvent(string name, string parm, int val = 0) {
        try {
            if (PlayerPrefs.GetInt("gdpr_anal", 1) == 1)
                FirebaseAnalytics.LogEvent("ui_" + name, parm, val);
        } catch {
        }
    }
    public void LogScreen(string name) {
        try {
            if (PlayerPrefs.GetInt("gdpr_anal", 1) == 1)
                FirebaseAnalytics.SetCurrentScreen(name, string.Empty);
        } catch {
        }
    }

    public void MaybeShowAd() {
        if (PlayerPrefs.GetInt("megvette", 0) == 1)
            return;
        // No ad plays during the first AD_INTERVAL seconds of play, and after that at most one
        // plays per interval. With 120, an ad shown at 130 s blocks the next one until after 250
        // s.
        if (Time.time > AD_INTERVAL && Time.time - lastShowAd > AD_INTERVAL && inter != null && inter.IsLoaded()) {
            inter.Show();
            lastShowAd = Time.time;
            LogAdEvent("interstitial", "show");
        }
    }

    void LoadAd() {
        if (PlayerPrefs.GetInt("megvette", 0) == 1)
            return;
        // "npa" is "1", meaning non-personalized ads, only when "gdpr_pads" was saved as 0.
        var req = new AdRequest.Builder().AddExtra("npa", PlayerPrefs.GetInt("gdpr_pads", 1) == 0 ? "1" : "0").Build();
        inter.LoadAd(req);
        Debug.Log("Non-Personalized ads: " + (PlayerPrefs.GetInt("gdpr_pads", 1) == 0 ? "1" : "0"));
    }
}
