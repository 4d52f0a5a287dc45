/*
 * Gives each derived component one shared instance. Instance returns the cached one, otherwise the
 * first found in the scene, otherwise a new GameObject named Controller with the component added.
 * Awake keeps the object across scenes, registers it when none is cached, and destroys later
 * duplicates.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject obj = new GameObject("Controller");
                    instance = obj.AddComponent<T>();
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        if (instance == null)
        {
            instance = this as T;
        }
        else
        {
            if (instance != this)
            {
                Destroy(gameObject);
            }
        }
    }
}
