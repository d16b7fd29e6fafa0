/*
 * Keeps one level list alive across scene loads and stores its level count in player preferences.
 * FreeMemory asks Unity to unload unused assets.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelsList : MonoBehaviour {

    public string fullVersionPackId;
    public List<Level> levelList;

    private static LevelsList instance = null;

    public static LevelsList Instance
    {
        get
        {
            return instance;
        }
    }
    void Awake()
    {
        // A duplicate destroys itself and returns before writing preferences, so the stored count
        // comes from the first instance.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        DontDestroyOnLoad(this.gameObject);

        PlayerPrefs.SetInt(Globle.NO_OF_LEVELS, levelList.Count);
    }

    public void FreeMemory(string abc) {
        Resources.UnloadUnusedAssets();
    }
}
