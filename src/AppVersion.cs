using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the app version from the player settings.
/// </summary>
public class AppVersion : MonoBehaviour {

	public Text txtVersion;

	// Use this for initialization
	void Awake () {
        txtVersion.text = Application.version;
    }

}
