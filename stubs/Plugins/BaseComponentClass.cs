// Stand-in for the maker's plugin system (BaseComponentClass): the component on the plugin host object
// "MaxNickPluginSystem". It gives the game that object (to add components to) and a MonoBehaviour to run
// coroutines on. Not the maker's code; written from the callers.
using UnityEngine;

public class BaseComponentClass : MonoBehaviour
{
    public static GameObject pluginSystemObject;
    public static BaseComponentClass instanceForCoroutine;

    void Awake()
    {
        // The host wakes where it is made (Preloader makes it in scene 0; a scene may hold one too) and lives
        // through scene loads. The last one woken is the one the game is given.
        pluginSystemObject = gameObject;
        instanceForCoroutine = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (instanceForCoroutine == this)
        {
            instanceForCoroutine = null;
            pluginSystemObject = null;
        }
    }
}
