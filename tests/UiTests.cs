/*
 * Checks small UI components: the version label shows Application.version, and a URL button opens
 * its first child's trimmed text once per tap, even after re-enabling, and nothing without that
 * child.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests : SceneTest
{
    [Fact]
    public void TheVersionTextShowsTheApplicationVersion()
    {
        Scene.Load();
        Assert.NotNull(Application.version);
        Assert.Equal(Application.version, Object.FindObjectOfType<AppVersion>().txtVersion.text);
    }

    [Fact]
    public void AUrlButtonOpensItsTrimmedTextOncePerTapAfterBeingShownAgain()
    {
        Scene.Load();
        var address = Object.FindObjectOfType<URLButton>().transform.GetChild(0).GetComponent<Text>();
        address.text = " https://example.com/privacy-policy\n";
        Tap("PrivacyPolicy");
        var home = HomePanelControl.Instance.gameObject;
        home.SetActive(false);
        home.SetActive(true);
        Tap("PrivacyPolicy");
        // The pattern ends at the line break, so untrimmed text fails; two matches mean one open
        // per tap.
        Assert.Equal(2, Logged("OpenURL https://example.com/privacy-policy\n"));
    }

    [Fact]
    public void AUrlButtonWithoutAChildTextOpensNothing()
    {
        // With no child text the tap must still succeed while nothing is opened.
        new GameObject("Link").AddComponent<URLButton>();
        Tap("Link");
        Assert.Equal(0, Logged("OpenURL"));
    }
}
