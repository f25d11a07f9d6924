using UnityEngine;
using BitStrap;
using GoogleMobileAds.Api;
using UnityEngine.UI;

/// <summary>
/// Holds button references only. WorldList rewires their listeners.
/// </summary>
public class WorldListItem : MonoBehaviour {

	public Button startButton;
	public Button lockedButton;

	void Awake() {
	}

	// Update is called once per frame
	void Update () {
		
	}
}
