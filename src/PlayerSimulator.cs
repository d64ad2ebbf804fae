/*
 * Records a player's run as position, view-rotation and velocity samples plus timestamped input
 * actions, and replays them by driving the same player object. Game events control it: teleporting
 * to a jump or failing a jump starts a fresh recording, the jump-complete overlay starts playback,
 * and clicking that overlay stops it. Recording and playback share the frames and actions lists,
 * frameTime and playbackSkill, and each mode clears the other's flag. Update does the sampling or
 * interpolation every frame. Recordings go to disk as a small header followed by the two lists
 * serialized with a restricted BinaryFormatter.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using ConcGame;

public class PlayerSimulator : MonoBehaviour {

    [System.Serializable]
    private class Frame {
        public Frame(Vector3 pos, Quaternion rot, Vector3 vel) { this.pos = pos; this.rot = rot; this.vel = vel; }
        public Vector3 pos;
        public Quaternion rot;
        public Vector3 vel;
    }
    private enum ActionType {
        JUMP,
        SHOOT_ROCKET,
        PRIME_CONC,
        RELEASE_CONC
    }
    [System.Serializable]
    private class Action {
        public Action(float time, ActionType action) { this.time = time; this.action = action; }
        public Action(float time, ActionType action, Vector3 vector) { this.time = time; this.action = action; this.vectorData = vector; }
        public float time;
        public ActionType action;
        public Vector3 vectorData;
    }

    private sealed class RecordingBinder : SerializationBinder {
        /// <summary>
        /// Each type named in the stream is resolved and returned only if it is one of the
        /// recording types listed; any other type throws SerializationException, which stops
        /// deserialization.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName) {
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
            if (type == typeof(List<Frame>) || type == typeof(List<Action>) ||
                type == typeof(Frame) || type == typeof(Action) ||
                type == typeof(Frame[]) || type == typeof(Action[]) ||
                type == typeof(ActionType) || type == typeof(Vector3) || type == typeof(Quaternion)) {
                return type;
            }
            throw new SerializationException("Unexpected type in recording: " + typeName);
        }
    }

    /// <summary>
    /// The values stored at the start of a .rec file, readable without deserializing the frames and
    /// actions.
    /// </summary>
    public class RecordingHeader {
        public string mapFile = string.Empty;
        public int jumpNumber;
        public MapSkillType skillType;
    }

    public bool useDebugRecorder;

    private CPMPlayer ply;
    private ConcThrow conc;
    private RocketLauncher rocket;

    /// <summary>
    /// Sets the sampling rate and also maps playback time to frame indices, so playback speed
    /// depends on this value matching the one used while recording.
    /// </summary>
    public float recordFPS = 15f;
    /// <summary>
    /// Equals 1/recordFPS. Record and Play refresh it, and Update's interpolation divides by it.
    /// </summary>
    private float frameTime;
    private List<Frame> frames = new List<Frame>();
    private List<Action> actions = new List<Action>();

    private bool recording;
    private float recordTimer;
    private float recordingStartTime;
    private float recordingLastFrameTime;

    private bool playing;
    private float playStartTime;
    private int currentFrame;
    private int currentAction;

    /// <summary>
    /// Set by Record from the selected skill, or by LoadRecording from the file. Play and StopPlay
    /// both read it to choose which weapon component to toggle, so it should not change between
    /// those two calls.
    /// </summary>
    private MapSkillType playbackSkill;

    /// <summary>
    /// Components are fetched from the player before any handler can fire. OnDestroy removes
    /// exactly these subscriptions.
    /// </summary>
    void Awake() {
        ply = GetComponent<CPMPlayer>();
        conc = ply.GetComponent<ConcThrow>();
        rocket = ply.GetComponent<RocketLauncher>();

        GameEventManager.actionTeleportToJump += TPHook;
        GameEventManager.actionFailJump += FailHook;
        GameEventManager.actionShowJumpCompleteOverlay += OnJumpComplete;
        GameEventManager.acionStopSimulatorPlayback += OnClickJumpCompleteOverlay;

        GameEventManager.onPlayerJump += OnPlayerJump;
        GameEventManager.onPlayerShootRocket += OnPlayerShootRocket;
        GameEventManager.onPlayerPrimeConc += OnPlayerPrimeConc;
        GameEventManager.onPlayerReleaseConc += OnPlayerReleaseConc;

        GameEventManager.actionSimulatorSaveRecording += SaveRecording;
        GameEventManager.actionSimulatorStartRecord += Record;
    }

    void OnDestroy() {
        GameEventManager.actionTeleportToJump -= TPHook;
        GameEventManager.actionFailJump -= FailHook;
        GameEventManager.actionShowJumpCompleteOverlay -= OnJumpComplete;
        GameEventManager.acionStopSimulatorPlayback -= OnClickJumpCompleteOverlay;

        GameEventManager.onPlayerJump -= OnPlayerJump;
        GameEventManager.onPlayerShootRocket -= OnPlayerShootRocket;
        GameEventManager.onPlayerPrimeConc -= OnPlayerPrimeConc;
        GameEventManager.onPlayerReleaseConc -= OnPlayerReleaseConc;

        GameEventManager.actionSimulatorSaveRecording -= SaveRecording;
        GameEventManager.actionSimulatorStartRecord -= Record;
    }
    void Update() {
        if (recording) {
            float timeFromLastFrame = Time.unscaledTime - recordingLastFrameTime;
            if (timeFromLastFrame >= 1f / recordFPS) {
                // The overshoot past one frame interval is carried forward to keep the cadence
                // steady. At 15 fps the interval is about 0.0667 s; if 0.08 s have passed, the
                // stored time becomes now minus 0.0133, so the next sample is due about 0.053 s
                // later.
                recordingLastFrameTime = Time.unscaledTime - (timeFromLastFrame - (1f / recordFPS));
                frames.Add(new Frame(transform.position, ply.playerView.rotation, ply.GetVelocity()));
            }
        }

        if (playing) {
            float time = Time.unscaledTime - playStartTime;
            int frame = Mathf.FloorToInt(time * recordFPS);

            // Interpolation needs the sample after the current one. Once that runs past the list,
            // playback restarts from the beginning, and the action cursor is reset so actions fire
            // again.
            if ((frame + 1) >= frames.Count) {
                playStartTime = Time.unscaledTime;
                currentAction = 0;
                return;
            }

            // This is the fraction of the way between the two samples. At 15 fps with time 0.1,
            // frame is 1 and lerp is (0.1 - 0.0667) / 0.0667, about 0.5.
            float lerp = (time - (frame * frameTime)) / frameTime;

            transform.position = Vector3.Lerp(frames[frame].pos, frames[frame + 1].pos, lerp);
            ply.playerView.rotation = Quaternion.Lerp(frames[frame].rot, frames[frame + 1].rot, lerp);
            ply.SetVelocity(Vector3.Lerp(frames[frame].vel, frames[frame + 1].vel, lerp));

            // At most one due action fires per Update; if several are due, they fire on
            // consecutive Updates.
            if (currentAction < actions.Count && actions[currentAction].time <= time) {
                if (actions[currentAction].action == ActionType.JUMP) { ply.JumpFX(); }
                if (actions[currentAction].action == ActionType.SHOOT_ROCKET) { rocket.ShootRocket(); }
                if (actions[currentAction].action == ActionType.PRIME_CONC) { conc.CreatePrimedConc(); }
                if (actions[currentAction].action == ActionType.RELEASE_CONC) { conc.ReleasePrimedConc(actions[currentAction].vectorData, false); }
                currentAction++;
            }
        }
    }

    /// <summary>
    /// Teleporting to a jump or failing one restarts recording, which discards the previous
    /// capture.
    /// </summary>
    void TPHook(CPMPlayer ply, int jump) { Record(); }
    void FailHook(CPMPlayer ply) { Record(); }
    void OnJumpComplete(string msg, GameEventManager.EmptyMessage callback) { Play(); }
    void OnClickJumpCompleteOverlay() { StopPlay(); }
    /// <summary>
    /// Actions are logged only while recording, with times on the same clock offset that playback
    /// compares against.
    /// </summary>
    void OnPlayerJump() { if (recording) { actions.Add(new Action(Time.unscaledTime - recordingStartTime, ActionType.JUMP)); } }
    void OnPlayerPrimeConc() { if (recording) { actions.Add(new Action(Time.unscaledTime - recordingStartTime, ActionType.PRIME_CONC)); } }
    void OnPlayerReleaseConc() { if (recording) { actions.Add(new Action(Time.unscaledTime - recordingStartTime, ActionType.RELEASE_CONC, ply.playerView.transform.forward)); } }
    void OnPlayerShootRocket() { if (recording) { actions.Add(new Action(Time.unscaledTime - recordingStartTime, ActionType.SHOOT_ROCKET)); } }

    /// <summary>
    /// Clears both lists and stamps the start time, so sample and action times begin at zero. It
    /// also stops any playback.
    /// </summary>
    public void Record() {
        Debug.Log("Player simulator recording");
        frames.Clear();
        actions.Clear();
        frameTime = 1f / recordFPS;
        recordingStartTime = Time.unscaledTime;
        recordingLastFrameTime = Time.unscaledTime;
        playbackSkill = Globals.selectedSkill;
        recording = true;
        playing = false;
    }

    public void StopRecord() {
        recording = false;
    }

    /// <summary>
    /// Turns off the player controller and the active weapon so that replayed positions and actions
    /// are not fought by live input, and hides the HUD.
    /// </summary>
    public void Play() {
        Debug.Log("Player simulator playing");
        frameTime = 1f / recordFPS;
        playStartTime = Time.unscaledTime;
        playing = true;
        recording = false;
        currentAction = 0;
        currentFrame = 0;

        ply.enabled = false;
        if (playbackSkill == MapSkillType.CONC) { conc.enabled = false; }
        if (playbackSkill == MapSkillType.ROCKET) { rocket.enabled = false; }

        GameEventManager.actionSetHUDVisible(false);
    }

    /// <summary>
    /// Re-enables the same components Play turned off, based on playbackSkill.
    /// </summary>
    public void StopPlay() {
        playing = false;

        ply.enabled = true;
        if (playbackSkill == MapSkillType.CONC) { conc.enabled = true; }
        if (playbackSkill == MapSkillType.ROCKET) { rocket.enabled = true; }

        GameEventManager.actionSetHUDVisible(true);
    }

    /// <summary>
    /// Builds the formatter used for both saving and loading, with surrogates for Vector3 and
    /// Quaternion and the restricted binder.
    /// </summary>
    BinaryFormatter getBinaryFormatter() {
        BinaryFormatter bf = new BinaryFormatter();
        SurrogateSelector ss = new SurrogateSelector();
        Vector3SerializationSurrogate v3ss = new Vector3SerializationSurrogate();
        ss.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), v3ss);
        QuaternionSerializationSurrogate qtss = new QuaternionSerializationSurrogate();
        ss.AddSurrogate(typeof(Quaternion), new StreamingContext(StreamingContextStates.All), qtss);
        bf.SurrogateSelector = ss;
        bf.Binder = new RecordingBinder();

        return bf;
    }

    /// <summary>
    /// The file layout is the map file string, then the jump number and skill as Int32, then the
    /// serialized frames and actions lists.
    /// </summary>
    public void SaveRecording(string fileName) {
        using FileStream file = File.Open(Globals.replayDirectory + "/" + fileName + ".rec", FileMode.Create);
        BinaryWriter writer = new BinaryWriter(file);
        BinaryFormatter bf = getBinaryFormatter();

        writer.Write(Globals.mapInfo.mapFile);
        writer.Write(Globals.activeJump);
        writer.Write((int)Globals.selectedSkill);

        bf.Serialize(file, frames);
        // Must follow frames, because LoadRecording deserializes them in the same order.
        bf.Serialize(file, actions);
        file.Close();
        GameEventManager.onSimulatorReplaySaved(fileName);
        Debug.Log("Saved " + frames.Count + " frames, " + actions.Count + " actions");
    }

    public void LoadRecording(string fileName) {
        using FileStream file = File.Open(Globals.replayDirectory + fileName + ".rec", FileMode.Open);
        BinaryReader reader = new BinaryReader(file);
        BinaryFormatter bf = getBinaryFormatter();

        // The map name is read only to advance past it to the jump number.
        reader.ReadString();
        Globals.activeJump = reader.ReadInt32();
        playbackSkill = (MapSkillType)reader.ReadInt32();
        frames = (List<Frame>)bf.Deserialize(file);
        actions = (List<Action>)bf.Deserialize(file);
        file.Close();
        Debug.Log("Loaded " + frames.Count + " frames, " + actions.Count + " actions");
    }

    /// <summary>
    /// Reads just the header fields in the same order SaveRecording writes them, leaving the
    /// serialized lists unread.
    /// </summary>
    public static RecordingHeader LoadRecordingHeader(string fileName) {
        RecordingHeader header = new RecordingHeader();
        using FileStream file = File.Open(Globals.replayDirectory + fileName + ".rec", FileMode.Open);
        BinaryReader reader = new BinaryReader(file);

        header.mapFile = reader.ReadString();
        header.jumpNumber = reader.ReadInt32();
        header.skillType = (MapSkillType)reader.ReadInt32();

        file.Close();
        return header;
    }

}
