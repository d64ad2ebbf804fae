/*
 * Lets the player step through the screen's supported resolutions that are at least 800 pixels
 * wide, and apply one through SettingsMenu. The apply button shows only while the picked entry
 * differs from the applied one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ConcGame;

public class ResolutionPicker : MonoBehaviour
{

    public Text resolutionText;
    public GameObject applyButton;

    /// <summary>
    /// These index into resolutions, not Screen.resolutions; both stay 0 when no entry matches the
    /// current screen size.
    /// </summary>
    private int currentAppliedRes = 0;
    private int currentRes = 0;

    private List<Resolution> resolutions = new List<Resolution>();

    void Start()
    {
        // Enabled here, but UpdateLabel at the end of Start hides it again while nothing has
        // changed.
        applyButton.SetActive(true);

        foreach (var res in Screen.resolutions)
        {
            if (res.width >= 800)
            {
                resolutions.Add(res);
                if (res.width == Screen.width && res.height == Screen.height)
                {
                    currentRes = resolutions.Count - 1;
                    currentAppliedRes = currentRes;
                }

                Debug.Log(res.width + "x" + res.height);
            }
        }

        // Needs at least one resolution 800 pixels wide or more, or reading resolutions[0] fails.
        UpdateLabel();
    }

    public void NextResolution()
    {
        // Stepping stops at both ends rather than wrapping around.
        if (currentRes < resolutions.Count - 1)
            currentRes++;
        UpdateLabel();
    }

    public void LastResolution()
    {
        if (currentRes > 0)
            currentRes--;
        UpdateLabel();
    }

    public void FullscreenChanged(bool on)
    {
        SettingsMenu.instance.SetFullscreen(on);
    }

    void UpdateLabel()
    {
        resolutionText.text = resolutions[currentRes].width + "x" + resolutions[currentRes].height;
        applyButton.SetActive(currentRes != currentAppliedRes);
    }

    public void Apply()
    {
        currentAppliedRes = currentRes;
        UpdateLabel();

        SettingsMenu.instance.SetResolution(resolutions[currentRes].width, resolutions[currentRes].height);
    }
}
