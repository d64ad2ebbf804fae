using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ConcGame;

/// <summary>
/// One row a replay file, made from a hidden template row each time the list is shown; Watch plays
/// the selected one.
/// </summary>
public class UIReplayList : MonoBehaviour
{
    public GameObject template;
    public SingleplayerMenu spMenu;
    public ReplayOverlay replayOverlay;

    private string selectedItem = string.Empty;
    private List<ReplayUI> rows = new List<ReplayUI>();

    void OnEnable()
    {
        foreach (ReplayUI row in rows)
            Destroy(row.gameObject);
        rows.Clear();
        selectedItem = string.Empty;

        string[] files = Directory.GetFiles(Globals.replayDirectory, "*.rec");
        Array.Sort(files);
        foreach (string file in files)
        {
            GameObject obj = Instantiate(template);
            obj.transform.SetParent(template.transform.parent);
            obj.SetActive(true);
            ReplayUI row = obj.GetComponent<ReplayUI>();
            row.Setup(Path.GetFileNameWithoutExtension(file));
            rows.Add(row);
        }
    }

    public void SelectListItem(string file)
    {
        selectedItem = file;
        foreach (ReplayUI row in rows)
            row.Highlight(row.mapName.text == file);
    }

    /// <summary>
    /// Starts the replay's map with its skill, and once the map is loaded shows its jump and plays
    /// the recording on the local player.
    /// </summary>
    public void WatchReplay()
    {
        if (selectedItem == string.Empty)
            return;

        string file = selectedItem;
        PlayerSimulator.RecordingHeader header = PlayerSimulator.LoadRecordingHeader(file);
        Globals.selectedSkill = header.skillType;

        GameEventManager.EmptyMessage onLoaded = null;
        onLoaded = delegate ()
        {
            GameEventManager.onMapPostLoadedEvent -= onLoaded;
            Globals.activeHUB.SetJumpVisible(header.jumpNumber);
            replayOverlay.ShowOverlay(file);
            replayOverlay.StartCoroutine(PlayOnLocalPlayer(file));
        };
        GameEventManager.onMapPostLoadedEvent += onLoaded;

        spMenu.BeginSingleplayerGame(header.mapFile);
        // Set after the start, as stopping a previous host resets the globals.
        Globals.inReplay = true;
    }

    /// <summary>
    /// Waits a frame: the player made with the map runs its Start (which sets localPlayer and readies
    /// its weapons) before playback disables it.
    /// </summary>
    IEnumerator PlayOnLocalPlayer(string file)
    {
        yield return null;
        PlayerSimulator sim = Globals.localPlayer.GetComponent<PlayerSimulator>();
        sim.LoadRecording(file);
        sim.Play();
    }
}
