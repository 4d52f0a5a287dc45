/*
 * Checks the singleton lookup: Instance returns the scene's own object or one named Controller,
 * repeated calls give the same instance, and a second copy is destroyed.
 */
using UnityEngine;
using Xunit;

public class SingletonTests : SceneTest
{
    [Fact]
    public void InstanceFindsItsObjectOrCreatesAControllerAndASecondCopyIsDestroyed()
    {
        Scene.Load();
        var gdpr = GDPRConsentManager.Instance;
        Assert.Equal("GDPRConsentManager", gdpr.gameObject.name);
        Assert.Equal("Controller", TimerManager.Instance.gameObject.name);
        Assert.Same(TimerManager.Instance, TimerManager.Instance);

        var copy = new GameObject("Copy");
        copy.AddComponent<GDPRConsentManager>();
        Assert.True(copy == null);
        Assert.Same(gdpr, GDPRConsentManager.Instance);
    }
}
