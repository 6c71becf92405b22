/*
 * Keeps the mute preference in PlayerPrefs and mirrors it onto the global AudioListener volume,
 * through one lazily created shared instance.
 */
using UnityEngine;

public class GameSettingsManager
{
    public static GameSettingsManager instance;

    private SettingsData data;

    public GameSettingsManager()
    {
        data = new SettingsData();
        // The saved setting is applied at creation, so audio is muted as soon as sharedManager
        // first builds the manager.
        data.load();
        if (data.mute)
            AudioListener.volume = 0;
        else
            AudioListener.volume = 1;
    }



    public static GameSettingsManager sharedManager()
    {
        if (instance == null)
        {
            instance = new GameSettingsManager();
        }
        return instance;
    }


    public void toggleMute()
    {
        data.mute = !data.mute;
        if (data.mute)
            AudioListener.volume = 0;
        else
            AudioListener.volume = 1;
        data.save();
    }

    public bool getMuteSetting()
    {
        return data.mute;
    }


}


public class SettingsData
{   
    public static readonly string MUTE_SETTING_TAG = "mute";

    public bool mute;

    public void save()
    {
        PlayerPrefs.SetInt(MUTE_SETTING_TAG,mute?1:0);
        PlayerPrefs.Save();
    }

    public void load()
    {
        // With no stored key, mute keeps its default of false, so a first run starts unmuted.
        if(PlayerPrefs.HasKey(MUTE_SETTING_TAG))
        {
            mute = PlayerPrefs.GetInt(MUTE_SETTING_TAG) == 1;
        }
    }
}
