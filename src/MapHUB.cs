/*
 * Runs a map's hub and its numbered jumps: it shows one jump at a time, moves the player between
 * the hub and jump spawn points, and hides doors based on saved progress. It handles game events
 * raised by trigger components. State is shared through Globals, mainly activeJump, a 1-based
 * number that indexes jumps at activeJump - 1. Completing a jump advances activeJump and raises
 * map completion after the last jump.
 */
using UnityEngine;
using System.Collections.Generic;
using ConcGame;

public class MapHUB : MonoBehaviour {

    [Header("Testing")]
    public bool enableTestMode = false;
    public int testJumpNumber = 1;

    [Header("Scene")]
    public string sceneFile = string.Empty;

    [Header("Spawn Point")]
    public GameObject spawnPoint;

    [Header("Jump List")]
    public List<GameObject> jumps = new List<GameObject>();

    [Header("Doors List")]
    public List<GameObject> doors = new List<GameObject>();

    [HideInInspector]
    public IMapHUB netHUB;

    // Use this for initialization
    void Start() {

        // Hides every jump object, since 0 matches no 1-based jump number.
        SetJumpVisible(0);

        netHUB = GetComponentInChildren<NetworkedMapHUB>();
        // Without a NetworkedMapHUB child, an OfflineMapHUB supplies the current jump number for
        // CompleteJump.
        if(netHUB == null) {
            Debug.Log("[NET] Using Offline testing HUB");
            netHUB = new OfflineMapHUB();
        }

        // Test mode overrides the hide above: all jumps become active, all doors open, and
        // activeJump starts at testJumpNumber.
        if(enableTestMode) {

            // Enable jump objs
            for(int i = 0; i < jumps.Count; i++) {
                jumps[i].SetActive(true);
            }

            // Disable doors
            for(int i = 0; i < doors.Count; i++) {
                doors[i].SetActive(false);
            }

            Globals.activeJump = testJumpNumber;
        }

        // Subscribed in Start and removed in OnDestroy rather than on enable and disable, so these
        // handlers keep running while TeleportToJump has the hub object deactivated.
        GameEventManager.actionTeleportToJump += TeleportToJump;
        GameEventManager.actionTeleportToHUB += TeleportToHUB;
        GameEventManager.actionCompleteJump += JumpComplete;
        GameEventManager.actionFailJump += JumpFailed;
        GameEventManager.onMapLoadedEvent += OnMapLoaded;

        Globals.activeHUB = this;
    }

    void OnDestroy() {
        Globals.activeHUB = null;
        GameEventManager.actionTeleportToJump -= TeleportToJump;
        GameEventManager.actionTeleportToHUB -= TeleportToHUB;
        GameEventManager.actionCompleteJump -= JumpComplete;
        GameEventManager.actionFailJump -= JumpFailed;
        GameEventManager.onMapLoadedEvent -= OnMapLoaded;
    }

    void OnMapLoaded() {

        if (Globals.isMultiplayer == false) {
            var mapMgr = FindObjectOfType<MapManager>();
            var mapInfo = Globals.mapInfo;

            var progress = new List<MapManager.JumpProgress>();
            // One progress entry per screenshot, so progress[i] belongs to jump i + 1.
            for(int i = 1; i <= mapInfo.jumpScreenShots.Count; i++) {
                var jp = mapMgr.LoadJumpProgress(mapInfo.mapFile, i);
                progress.Add(jp);
            }

            // Door i + 1 stays shown until jump i + 1 is completed with the selected skill; e.g.
            // finishing jump 1 with CONC hides doors[1]. doors[0] is never changed here.
            for(int i = 0; i < doors.Count - 1; i++) {
                if(i < progress.Count) {
                    if(Globals.selectedSkill == MapSkillType.CONC)
                        doors[i + 1].SetActive(!progress[i].completed_conc);
                    if(Globals.selectedSkill == MapSkillType.ROCKET)
                        doors[i + 1].SetActive(!progress[i].completed_rocket);
                    if(Globals.selectedSkill == MapSkillType.BHOP)
                        doors[i + 1].SetActive(!progress[i].completed_bhop);
                }                
            }
        }
        else {
        }
    }

    void JumpFailed(CPMPlayer ply) {

        // Returns the player to the current jump's child SpawnPoint, with velocity cleared.
        Transform spawnPoint = jumps[Globals.activeJump - 1].transform.Find("SpawnPoint");
        if (spawnPoint == null) {
            Debug.LogError("Can't find SpawnPoint object @ Jump " + Globals.activeJump + "(" + jumps[Globals.activeJump - 1].name + ")");
            Debug.Break();
        }

        ply.transform.position = spawnPoint.position;
        ply.KillVelocity();
    }


    void TeleportToHUB(CPMPlayer ply) {
        this.gameObject.SetActive(true);
        SetJumpVisible(0);
        ply.transform.position = spawnPoint.transform.position;
        ply.KillVelocity();
    }

    void JumpComplete(CPMPlayer ply) {

        if(Globals.isMultiplayer == false) {
            // In single-player the HUD fail count, time and consumed count are read only when the
            // overlay invokes the callback, which then advances the jump.
            GameEventManager.actionShowJumpCompleteOverlay(
                    "Jump " + Globals.activeJump + " Complete",
                () =>
                {
                    UIMaster uiMaster = FindObjectOfType<UIMaster>();
                    GameEventManager.onJumpCompletedEvent(ply,
                        Globals.activeJump,
                        uiMaster.HUD.failCount,
                        uiMaster.HUD.GetJumpTimeInSeconds(),
                        uiMaster.HUD.consumedCount,
                        Globals.selectedSkill);
                    CompleteJump(ply);
                });
        }
        else {
            CompleteJump(ply);
        }
    }

    void CompleteJump(CPMPlayer ply) {

        ply.KillVelocity();
        // The network record is sent only when the new number exceeds the stored current jump, so
        // replaying an earlier jump never lowers it.
        Globals.activeJump++;

        if (Globals.activeJump > netHUB.GetCurrentJump()) {
            ply.networkService.CmdSetCurrentJumpNumber(Globals.activeJump);
        }

        // With 5 jumps, completing jump 5 makes activeJump 6, which passes the count.
        if (Globals.activeJump > jumps.Count) {
            GameEventManager.onMapCompletedEvent(ply);
            Debug.Log("Map completed!");
        }

        // Only multiplayer returns the player to the hub here.
        if (Globals.isMultiplayer) {
            TeleportToHUB(ply);
        }
    }

    void TeleportToJump(CPMPlayer ply, int jump) {

        Globals.activeJump = jump;
        Debug.Log("Set currentJump to " + jump);
        // The hub object stays off while a jump is played; TeleportToHUB turns it back on.
        this.gameObject.SetActive(false);

        SetJumpVisible(jump);

        Transform spawnPoint = jumps[jump -1].transform.Find("SpawnPoint");
        if(spawnPoint == null) {
            Debug.LogError("Can't find SpawnPoint object @ Jump " + jump + "(" + jumps[jump - 1].name + ")");
            Debug.Break();
        }

        ply.transform.position = spawnPoint.position;
        ply.transform.rotation = spawnPoint.rotation;
        ply.KillVelocity();
    }

    public void SetJumpVisible(int jump) {
        Debug.Log("Setting Jump #" + jump + " visible");

        for (int i = 0; i < jumps.Count; i++) {
            // Only jumps[jump - 1] stays active; e.g. jump 3 activates index 2, and any value
            // outside 1..Count hides all.
            jumps[i].SetActive(i + 1 == jump);
        }
    }

    public void UpdateDoorVisibility(int jump) {
        for (int i = 0; i < doors.Count; i++) {
            // Only shown doors with index below jump are hidden; e.g. jump 2 hides doors[0] and
            // doors[1]. No door is reshown.
            if (doors[i].activeSelf) {
                doors[i].SetActive(i >= jump);
            }
        }
    }
    
}
