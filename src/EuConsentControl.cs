/*
 * Shows the GDPR consent panel to players who have not accepted it yet and for whom a remote check
 * answers "1", and stores each consent toggle as a 0/1 PlayerPrefs value. Awake starts the check,
 * and Toggled copies the toggles into prefs as they change. Accept saves them, marks acceptance
 * and returns to the main panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EuConsentControl : MonoBehaviour 
{
    public GameObject theMenu;
    public Button acceptButton;
    public Toggle acceptAds;
    public Toggle acceptPads;
    public Toggle acceptAnalytics;

    PanelManager panelMan;

	void Awake ()
    {
        panelMan = GetComponent<PanelManager>();

        // Only Accept sets euaccept_gdpr to 1; after that the check is skipped and the menu is
        // hidden on every later launch.
        if (PlayerPrefs.GetInt("euaccept_gdpr", 0) == 0)
           StartCoroutine(CheckCountry());
        else
            theMenu.SetActive(false);

	}


    IEnumerator CheckCountry()
    {
        WWW www = new WWW("http://dorteren.example/geo/iseu.php");
        yield return www;

        // Only an exact "1" shows the panel; any other reply stores nothing and leaves the menu as
        // it is.
        if (www.text.Trim() == "1")
        {
          
            // All three consents start at 0, so nothing counts as granted while the panel is open.
            PlayerPrefs.SetInt("gdpr_anal", 0);
            PlayerPrefs.SetInt("gdpr_ads", 0);
            PlayerPrefs.SetInt("gdpr_pads", 0);

            panelMan.ShowPanel("EUconsent");
            
            AnalyticsAndAdsAssistant.main.LogUIEvent("eu consent gdpr", "show", 0);
        }

    }

    public void Toggled()
    {
        // Accepting requires the ads toggle to be on; the other two may stay off.
        acceptButton.interactable = acceptAds.isOn;

        PlayerPrefs.SetInt("gdpr_anal", acceptAnalytics.isOn ? 1 : 0);
        PlayerPrefs.SetInt("gdpr_ads", acceptAds.isOn ? 1 : 0);
        PlayerPrefs.SetInt("gdpr_pads", acceptPads.isOn ? 1 : 0);

    }

    public void Details()
    {
        Application.OpenURL("http://dorteren.example/android_privacy.txt");
        AnalyticsAndAdsAssistant.main.LogUIEvent("eu consent gdpr", "details", 0);
    }

    public void Accept()
    {
        PlayerPrefs.SetInt("gdpr_anal", acceptAnalytics.isOn ? 1 : 0);
        PlayerPrefs.SetInt("gdpr_ads", acceptAds.isOn ? 1 : 0);
        PlayerPrefs.SetInt("gdpr_pads", acceptPads.isOn ? 1 : 0);
        PlayerPrefs.SetInt("euaccept_gdpr", 1);
        AnalyticsAndAdsAssistant.main.LogUIEvent("eu consent gdpr", "accept", 0);
        panelMan.ShowPanel("Main");
    }
}
