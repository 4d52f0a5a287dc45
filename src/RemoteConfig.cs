/*
 * Fetches Firebase Remote Config once FirebaseController reports initialization, and serves typed
 * values from it. InitializeRemoteConfig sets empty defaults and starts a fetch that may reuse
 * cached data up to two hours old. A successful fetch activates the values, copies their keys into
 * allKeys and tells FirebaseController to raise its ready event. The Get methods return a fetched
 * value only when its key is in allKeys, and otherwise the caller's default, including before any
 * fetch succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Firebase.RemoteConfig;
using Firebase.Extensions;
using System.Threading.Tasks;
using System;

public class RemoteConfig : MonoBehaviour
{
    [HideInInspector]
    public bool isSeviceReady;
    private List<string> allKeys = new List<string>();

    private System.TimeSpan DataFetchTimeSpan = new System.TimeSpan(hours: 2, minutes: 0, seconds: 0);

    private void OnEnable()
    {
        FirebaseController.OnFirebaseInitialized += OnFirebaseInitializedEvent;
    }

    private void OnDisable()
    {
        FirebaseController.OnFirebaseInitialized -= OnFirebaseInitializedEvent;
    }

    void OnFirebaseInitializedEvent()
    {
        InitializeRemoteConfig();
    }

    void InitializeRemoteConfig()
    {

        Dictionary<string, object> defaults = new Dictionary<string, object>();
      
        FirebaseRemoteConfig.SetDefaults(defaults);

        FetchDataAsync();

    }

    public Task FetchDataAsync()
    {
        Task fetchTask = FirebaseRemoteConfig.FetchAsync(DataFetchTimeSpan);
        // Continuing on the main thread means FetchComplete and the ready listeners can safely
        // touch Unity objects.
        return fetchTask.ContinueWithOnMainThread(FetchComplete);
    }

    void FetchComplete(Task fetchTask)
    {
        var info = FirebaseRemoteConfig.Info;
        // Failure and Pending leave isSeviceReady false and raise nothing, so listeners keep their
        // defaults.
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                FirebaseRemoteConfig.ActivateFetched();
                FetchAllKeys();
                 
                isSeviceReady = true;
                Singleton<FirebaseController>.Instance.OnFirebaseRemoteConfigServiceReadyStatus();
                break;

            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error: break;
                        
                    case FetchFailureReason.Throttled: break;
                        
                }
                break;

            case LastFetchStatus.Pending: break;
                
        }
    }

    void FetchAllKeys()
    {
        // Appends without clearing; a repeated fetch adds duplicate entries, which Contains
        // tolerates.
        foreach (string key in FirebaseRemoteConfig.Keys)
        {
            allKeys.Add(key);
        }
    }

    public string GetString(string key, string defaultValue)
    {
        if (allKeys.Contains(key))
            return FirebaseRemoteConfig.GetValue(key).StringValue;
        else
            return defaultValue;
          
    }

    /// <summary>
    /// Example: if int_ad_delay_and was not fetched, AdController's call returns the 25 it passed
    /// in.
    /// </summary>
    public long GetLong(string key, long defaultValue)
    {
        if (allKeys.Contains(key))
            return FirebaseRemoteConfig.GetValue(key).LongValue;
        else
            return defaultValue;
    }

    public bool GetBoolean(string key, bool defaultValue)
    {
        if (allKeys.Contains(key))
            return FirebaseRemoteConfig.GetValue(key).BooleanValue;
        else
            return defaultValue;
    }

    public double GetDouble(string key, double defaultValue)
    {
        if (allKeys.Contains(key))
            return FirebaseRemoteConfig.GetValue(key).DoubleValue;
        else
            return defaultValue;
    }
}
