using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class URLButton : MonoBehaviour
{
    Button thisButton;

    private void Awake()
    {
        thisButton = GetComponent<Button>();
    }

    /// <summary>
    /// Opens the trimmed text of the first child Text as a URL; with no such child a click does
    /// nothing.
    /// </summary>
    void OnEnable()
    {
        thisButton.onClick.AddListener(delegate {
            if(thisButton.transform.childCount>0 && thisButton.transform.GetChild(0).GetComponent<Text>()!=null)
            Application.OpenURL(thisButton.transform.GetChild(0).GetComponent<Text>().text.Trim());

        });
    }

    private void OnDisable()
    {
        thisButton.onClick.RemoveAllListeners();
    }
}
