/*
 * Fills one map's card in the singleplayer menu for the selected skill. For each jump screenshot
 * it loads the saved progress, sets the tile's title, tick and timer, and adds that jump's time,
 * fails and consumed count to the map totals. A tile is clickable only when the tile before it
 * shows its tick, so jumps open in order, and locked tiles are greyed out. Unused tiles up to ten
 * are blanked, and the play button picks its starting jump from the completed count. The lock
 * screen is hidden when the map has no unlock requirement or its required map is completed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ConcGame;

public class MapUI : MonoBehaviour, IMapUI
{
    public SingleplayerMenu spMenu;

    public Text mapTitle;
    public Text jumpsCompleted;

    public Text totalTime;
    public Text totalFails;
    public Text totalConsumed;

    public Button playButton;

    public List<Image> screenshots;
    public GameObject lockScreen;

    public void Highlight(bool on) { }

    public void Setup(MapInformation mi, MapManager mapManager, int mapIndex)
    {
        mapTitle.text = mi.mapName;
        int jumpNum = 0;

        int countCompleted = 0;
        float totalTimeFloat = 0;
        int totalFailsInt = 0;
        int consumed = 0;

        // True for the first tile. After each tile it takes that tile's tick state, so jump 2
        // opens only once jump 1 is ticked for the selected skill.
        bool lockOff = true;

        foreach (Sprite s in mi.jumpScreenShots)
        {
            // Progress is stored by 1-based jump number, so the first screenshot loads jump 1.
            var jumpProgress = mapManager.LoadJumpProgress(mi.mapFile, jumpNum + 1);

            if (Globals.selectedSkill == MapSkillType.CONC && jumpProgress.completed_conc)
                countCompleted++;
            if (Globals.selectedSkill == MapSkillType.ROCKET && jumpProgress.completed_rocket)
                countCompleted++;
            if (Globals.selectedSkill == MapSkillType.BHOP && jumpProgress.completed_bhop)
                countCompleted++;

            Text title = screenshots[jumpNum].transform.Find("Title").GetComponent<Text>();
            // Map index 0 with the first jump gives "1-1".
            title.text = (mapIndex + 1) + "-" + (jumpNum + 1);

            Transform tick = screenshots[jumpNum].transform.Find("Tick");
            if (Globals.selectedSkill == MapSkillType.CONC)
                tick.gameObject.SetActive(jumpProgress.completed_conc);
            if (Globals.selectedSkill == MapSkillType.ROCKET)
                tick.gameObject.SetActive(jumpProgress.completed_rocket);
            if (Globals.selectedSkill == MapSkillType.BHOP)
                tick.gameObject.SetActive(jumpProgress.completed_bhop);

            Transform timer = screenshots[jumpNum].transform.Find("Timer");
            if (Globals.selectedSkill == MapSkillType.CONC)
            {
                timer.gameObject.SetActive(jumpProgress.completed_conc);
                timer.GetComponentInChildren<Text>().text = Util.GetFormattedTimeString(jumpProgress.time_conc);
                totalTimeFloat += jumpProgress.time_conc;
            }
            if (Globals.selectedSkill == MapSkillType.ROCKET)
            {
                timer.gameObject.SetActive(jumpProgress.completed_rocket);
                timer.GetComponentInChildren<Text>().text = Util.GetFormattedTimeString(jumpProgress.time_rocket);
                totalTimeFloat += jumpProgress.time_rocket;
            }
            if (Globals.selectedSkill == MapSkillType.BHOP)
            {
                timer.gameObject.SetActive(jumpProgress.completed_bhop);
                timer.GetComponentInChildren<Text>().text = Util.GetFormattedTimeString(jumpProgress.time_bhop);
                totalTimeFloat += jumpProgress.time_bhop;
            }

            if (Globals.selectedSkill == MapSkillType.CONC)
                totalFailsInt += jumpProgress.fails_conc;
            if (Globals.selectedSkill == MapSkillType.ROCKET)
                totalFailsInt += jumpProgress.fails_rocket;
            if (Globals.selectedSkill == MapSkillType.BHOP)
                totalFailsInt += jumpProgress.fails_bhop;

            if (Globals.selectedSkill == MapSkillType.CONC)
                consumed += jumpProgress.number_conc;
            if (Globals.selectedSkill == MapSkillType.ROCKET)
                consumed += jumpProgress.number_rocket;
            if (Globals.selectedSkill == MapSkillType.BHOP)
                consumed += jumpProgress.number_bhop;

            Button button = screenshots[jumpNum].GetComponent<Button>();
            if (lockOff)
            {
                // Copied for each tile because the delegate would otherwise capture jumpNum
                // itself, and after the loop every button would see the final count.
                int captureJumpNum = jumpNum + 1;
                button.onClick.AddListener(delegate () { spMenu.PlayJump(mi.mapFile, captureJumpNum); });
            }
            else
            {
                button.transition = Selectable.Transition.None;
                // Locked tiles get no click listener; turning off the transition and darkening the
                // image marks them as locked.
                screenshots[jumpNum].color = new Color(0.2f, 0.2f, 0.2f);
            }

            screenshots[jumpNum].sprite = s;

            jumpNum++;
            lockOff = tick.gameObject.activeSelf;
        }

        // screenshots must hold at least ten images, and at least as many as the map has
        // screenshots. Tiles past the map's last jump are blanked and hidden.
        for (int i = jumpNum; i < 10; i++)
        {
            screenshots[i].sprite = null;
            screenshots[i].enabled = false;
            Transform tick = screenshots[i].transform.Find("Tick");
            tick.gameObject.SetActive(false);
            Transform timer = screenshots[i].transform.Find("Timer");
            timer.gameObject.SetActive(false);
        }

        // countCompleted counts ticks anywhere in the map, not only a leading run: with jumps 1
        // and 3 done out of 5 it is 2, so play starts at jump 3.
        playButton.onClick.AddListener(delegate ()
        {
            // With all the map's jumps done play restarts at jump 1, otherwise at the first jump
            // after the completed count, capped at the map's last jump.
            if (countCompleted == jumpNum)
                spMenu.BeginSingleplayerGame(mi.mapFile, 1);
            else
                spMenu.BeginSingleplayerGame(mi.mapFile, Mathf.Min(countCompleted + 1, jumpNum));
        });

        jumpsCompleted.text = countCompleted + "/" + mi.jumpScreenShots.Count + " Jumps Completed";

        totalTime.text = "Time: " + Util.GetFormattedTimeString(totalTimeFloat);
        totalFails.text = "Fails: " + totalFailsInt.ToString();
        if (Globals.selectedSkill == MapSkillType.CONC)
            totalConsumed.text = "Total Concs Used: " + consumed.ToString();
        if (Globals.selectedSkill == MapSkillType.ROCKET)
            totalConsumed.text = "Total Rockets Used: " + consumed.ToString();
        if (Globals.selectedSkill == MapSkillType.BHOP)
            totalConsumed.text = "Total Jumps: " + consumed.ToString();

        // This only ever hides the lock screen; when neither condition holds, its current state is
        // left as it is.
        if (mi.unlockRequirement == string.Empty || mapManager.IsMapCompleted(mi.unlockRequirement))
            lockScreen.SetActive(false);
    }
}
