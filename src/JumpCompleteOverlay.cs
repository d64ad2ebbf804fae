/*
 * Shows the end-of-jump screen. ShowOverlay fills the banner and stats from the HUD and the map's
 * par values, saves the recording and takes a mouse lock. A first click on the overlay swaps the
 * banner for the dialog and fires the stored callback once. The menu, next and retry buttons each
 * release that same lock, hide the overlay, and then either leave for the main menu or teleport
 * the player. Recordings are saved under a name built from the map, jump and skill, with a number
 * added when the name is taken.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using ConcGame;

public class JumpCompleteOverlay : MonoBehaviour
{
    public HUD hud;
    public Text message;
    public Text saveMessage;
    public Text completeTime;
    public GameObject topBanner;
    public GameObject completeDialog;
    public GameObject nextButton;

    public List<Image> stars;
    public List<Text> starStats;

    public Text statTimeUI;
    public Text statFailsUI;
    public Text statConcsUI;

    /// <summary>
    /// Set by ShowOverlay and cleared after its single call in OnClickOverlay, so further clicks
    /// don't run it again.
    /// </summary>
    private GameEventManager.EmptyMessage callback;

    public void ShowOverlay(string msg, GameEventManager.EmptyMessage callback)
    {
        message.text = msg;
        completeTime.text = hud.GetFormattedJumpTimeString();

        this.callback = callback;
        gameObject.SetActive(true);

        topBanner.SetActive(true);
        completeDialog.SetActive(false);

        // An activeJump of 10 or more hides the next button.
        nextButton.SetActive(Globals.activeJump < 10);

        Debug.Log("ActiveJump is " + Globals.activeJump);

        // activeJump is 1-based here, so jump 3 reads parStats[2].
        MapJumpParStats stats = Globals.mapInfo.parStats[Globals.activeJump - 1];
        float time = hud.GetJumpTimeInSeconds();
        int fails = hud.failCount;
        int consumed = hud.consumedCount;

        statTimeUI.text = "Time: " + Util.GetFormattedTimeString(time);
        statFailsUI.text = "Fails: " + fails;
        // Only the conc, rocket and bunnyhop skills set this label; any other skill leaves
        // whatever text it had before.
        if (Globals.selectedSkill == MapSkillType.CONC)
            statConcsUI.text = "Concs: " + consumed + " (Par " + stats.consumedConcs + ")";
        if (Globals.selectedSkill == MapSkillType.ROCKET)
            statConcsUI.text = "Rockets: " + consumed + " (Par " + stats.consumedRockets + ")";
        if (Globals.selectedSkill == MapSkillType.BHOP)
            statConcsUI.text = "Jumps: " + consumed + " (Par " + stats.consumedJumps + ")";

        SaveCurrentJump();

        // This key must match the one removed in the three button handlers, or the lock stays
        // after the overlay closes.
        MouseLocker.AddLock("jumpComplete");
    }

    public void OnClickOverlay()
    {
        // Only the first click acts; once the dialog is showing, clicks are ignored.
        if (!completeDialog.activeSelf)
        {
            topBanner.SetActive(false);
            completeDialog.SetActive(true);
            Globals.localPlayer.SetBlurredView(true);

            if (callback != null)
            {
                callback();
                callback = null;
            }
        }
    }

    public void OnClickMainMenu()
    {
        MouseLocker.RemoveLock("jumpComplete");
        completeDialog.SetActive(false);
        gameObject.SetActive(false);

        GameEventManager.actionReturnToMainMenu();
    }

    public void OnClickNextJump()
    {
        MouseLocker.RemoveLock("jumpComplete");
        completeDialog.SetActive(false);
        gameObject.SetActive(false);
        gameObject.SetActive(false);
        Globals.localPlayer.SetBlurredView(false);

        GameEventManager.acionStopSimulatorPlayback();
        GameEventManager.actionTeleportToJump(Globals.localPlayer, Globals.activeJump);
    }

	public void OnClickRetryJump() {
        MouseLocker.RemoveLock("jumpComplete");
        completeDialog.SetActive(false);
        gameObject.SetActive(false);
        gameObject.SetActive(false);
        Globals.localPlayer.SetBlurredView(false);

        GameEventManager.acionStopSimulatorPlayback();
        // Retry passes one less than the next-jump handler, the same offset that parStats uses for
        // the current jump.
        GameEventManager.actionTeleportToJump(Globals.localPlayer, Globals.activeJump - 1);
	}

    public void ShowSaveText(string msg)
    {
        saveMessage.text = msg;
        saveMessage.gameObject.SetActive(true);

        CInvoker.InvokeDelayed(delegate { saveMessage.gameObject.SetActive(false); }, 2.0f);
    }
    public void SaveCurrentJump()
    {
        // Any skill other than rocket, bunnyhop or climb is named Conc.
        string gameSkill = "Conc";
        if (Globals.selectedSkill == MapSkillType.ROCKET)
            gameSkill = "Rocket";
        if (Globals.selectedSkill == MapSkillType.BHOP)
            gameSkill = "Bunnyhop";
        if (Globals.selectedSkill == MapSkillType.CLIMB)
            gameSkill = "Climb";

        string filename = Globals.mapInfo.mapName + " - Jump " + Globals.activeJump + " - " + gameSkill;
        string fullFilename = filename;
        int addIndex = 1;
        // replayDirectory is joined with no separator, so it must already end with one. If "M -
        // Jump 3 - Conc.rec" exists, the loop tries "M - Jump 3 - Conc (1)", then "(2)", until it
        // finds a free name.
        while (File.Exists(Globals.replayDirectory + fullFilename + ".rec"))
        {
            fullFilename = filename + " (" + addIndex + ")";
            addIndex++;
        }
        GameEventManager.actionSimulatorSaveRecording(fullFilename);
        ShowSaveText("Saved to '" + fullFilename +"'");
    }
}
