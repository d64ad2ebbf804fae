/*
 * Holds the game settings in a static GameSettings that is read from and written to a JSON file at
 * Globals.settingsFile. Awake registers the static instance that other menus call, then either
 * loads the file and applies its resolution, or writes the defaults when there is no file. Each
 * setter updates one field, applies it or raises its event, and saves the whole file at once.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using ConcGame;

[Serializable]
public class GameSettings
{
    public float musicVolume      = 1.0f;
    public float soundVolume      = 1.0f;
    public float sensitivity      = 1.0f;
    public int screenWidth        = 1920;
    public int screenHeight       = 1080;
    /// <summary>
    /// 1 for fullscreen and 0 for windowed, as SetFullscreen writes it.
    /// </summary>
    public int fullscreen         = 1;
}

public class SettingsMenu : MonoBehaviour
{
    public GameObject baseMenu;

    [HideInInspector] public static GameSettings settings = new GameSettings();

    public Slider sensitivitySlider;
    public Slider musicSlider;
    public Slider soundSlider;
    public Toggle fullscreenToggle;

    private string settingsFile = string.Empty;

    public static SettingsMenu instance;

    void Awake()
    {
        instance = this;

        // Must be set before LoadSettings or SaveSettings runs, since both use this path.
        settingsFile = Globals.settingsFile;

        if (File.Exists(settingsFile))
        {
            LoadSettings();
            Screen.SetResolution(settings.screenWidth, settings.screenHeight, settings.fullscreen == 1);
        }
        else
        {
            SaveSettings();
        }
    }

    public void LoadSettings()
    {
        if (File.Exists(settingsFile))
        {
            try
            {
                // Malformed JSON, which throws ArgumentException, and a null result both fall back
                // to defaults; the sliders and toggle are then set from whatever was loaded.
                settings = JsonUtility.FromJson<GameSettings>(File.ReadAllText(settingsFile)) ?? new GameSettings();
            }
            catch (ArgumentException)
            {
                settings = new GameSettings();
            }

            sensitivitySlider.value = settings.sensitivity;
            musicSlider.value = settings.musicVolume;
            soundSlider.value = settings.soundVolume;
            fullscreenToggle.isOn = (settings.fullscreen == 1);
        }
        else
        {
            Debug.LogError("Couldn't find settings file?");
        }
    }

    public void SaveSettings()
    {
        // Writes the whole object, replacing the file on each call.
        File.WriteAllText(settingsFile, JsonUtility.ToJson(settings));
    }

    public void SetSensitivity(float s)
    {
        settings.sensitivity = s;
        GameEventManager.onSettingsChangeSensitivty();
        SaveSettings();
    }

    public void SetMusicVolume(float s)
    {
        settings.musicVolume = s;
        Globals.volumeMusic = s;
        GameEventManager.onSettingsChangeMusicVolume();
        SaveSettings();
    }

    public void SetSoundVolume(float s)
    {
        settings.soundVolume = s;
        Globals.volumeSound = s;
        GameEventManager.onSettingsChangeSoundVolume();
        SaveSettings();
    }

    public void SetResolution(int w, int h)
    {
        settings.screenWidth = w;
        settings.screenHeight = h;
        Screen.SetResolution(w, h, (settings.fullscreen == 1));
        SaveSettings();
    }

    public void SetFullscreen(bool on)
    {
        settings.fullscreen = on ? 1 : 0;
        // Reapplies the stored size so the new mode takes effect and is saved.
        SetResolution(settings.screenWidth, settings.screenHeight);
    }
}
