/*
 * Checks Firebase dependencies and relays readiness through two static events. Start caches the
 * RemoteConfig component and, when a network is reachable, schedules InitializeFirebase. Success
 * raises OnFirebaseInitialized, which RemoteConfig answers by fetching. RemoteConfig then calls
 * OnFirebaseRemoteConfigServiceReadyStatus, which raises OnFirebaseRemoteConfigServiceReady for
 * listeners such as AdController.
 */
using UnityEngine;
using Firebase;
using System;

[RequireComponent(typeof(RemoteConfig))]
public class FirebaseController : Singleton<FirebaseController>
{
    [HideInInspector]
    public bool isFirebaseInitialized;
    [HideInInspector]
    public bool isInitializedCalled;
    DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    /// <summary>
    /// Static so that AdController can read values from it; it is null until Start runs.
    /// </summary>
    public static RemoteConfig remoteConfig;

    public static event Action OnFirebaseInitialized;
    public static event Action OnFirebaseRemoteConfigServiceReady;

    void Start()
    {
        remoteConfig = GetComponent<RemoteConfig>();
        isInitializedCalled = true;
        if (Application.internetReachability != NetworkReachability.NotReachable)
            Invoke("InitializeFirebase", 0.1f);
    }

    /// <summary>
    /// Lets startup happen later, for example when no network was reachable at Start.
    /// </summary>
    public void EnableFireBaseOnDelay()
    {
        Invoke("InitializeFirebase", 0.5f);
    }
    public void InitializeFirebase()
    {
        // ContinueWith may run this off Unity's main thread, and OnFirebaseInitialized handlers
        // run on that same thread; isFirebaseInitialized is set only after they return.
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                OnFirebaseInitialized?.Invoke();
                isFirebaseInitialized = true;
            }
            else
            {
                Debug.LogError(
                  "Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });
    }

    public void OnFirebaseRemoteConfigServiceReadyStatus()
    {
        OnFirebaseRemoteConfigServiceReady?.Invoke();

    }
}
