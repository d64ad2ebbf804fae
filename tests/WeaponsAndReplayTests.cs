/*
 * Drives the conc grenade, the rocket launcher, the conc pickup and the replay system through a
 * running Game, using simulated keys, mouse axes and stepped frames. Most tests start jump 1
 * through Play and act on input. They then step frames until a projectile object is destroyed, and
 * check positions, velocities and the HUD text read from game.Screen. The replay test clears the
 * jump twice, then browses and watches a saved file. The recording tests read PlayerSimulator's
 * private frame and action lists by reflection, to compare a save and load round trip and to
 * confirm that the loader refuses foreign serialized types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ConcGame;
using UnityEngine;
using Xunit;

public class WeaponsAndReplayTests
{
    /// <summary>Plays jump 1 and lets the second of "Ready" pass.</summary>
    static CPMPlayer Play(Game game, string skill = "Conc")
    {
        var ply = game.PlaySingleplayer(skill);
        // The 0.05 s past a full second is a small margin, so later timing checks start after the
        // delay.
        game.Wait(1.05f);
        return ply;
    }

    /// <summary>
    /// This is the straight-line distance between two transforms, used to keep each projectile
    /// within 0.5 units of its ghost.
    /// </summary>
    static float Dist(Component a, Component b) { return (a.transform.position - b.transform.position).magnitude; }

    [Fact]
    public void ThrownConcBouncesExplodesAfterFourSecondsAndPushes()
    {
        using var game = new Game();
        var ply = Play(game);
        Assert.Contains("HUD/ConcCount: 1\n", game.Screen);
        Vector3 eye = ply.playerView.position;
        Input.SetKey(KeyCode.F, true);
        game.Frames();
        // The fuse is timed from the first frame F is held, not from the release, so the 3.99 to
        // 4.05 s window below is measured from here.
        float primed = Time.time;
        game.Frames(5);
        Input.SetKey(KeyCode.F, false);
        game.Frames();
        Assert.Contains("HUD/ConcCount: 0\n", game.Screen);
        Assert.Contains("HUD/Consumed: 1 Conc Used\n", game.Screen);
        var conc = game.Find<Conc>();
        var ghost = game.Find<NetworkConc>();
        // After release the conc is no longer primed, and it is paired with the very NetworkConc
        // found in the scene.
        Assert.False(conc.primed);
        Assert.Same(ghost, conc.ghost);
        float lowest = float.MaxValue;
        bool bounced = false;
        // Unity's bool conversion turns false once the conc object is destroyed, which ends the
        // loop at the explosion.
        while (conc)
        {
            Assert.True(Dist(conc, ghost) < 0.5f);
            float y = conc.transform.position.y;
            // A bounce is a rise of more than 0.05 above the lowest height seen so far; for
            // example, a lowest of 0.2 followed by 0.3 sets bounced.
            bounced |= y > lowest + 0.05f;
            lowest = Mathf.Min(lowest, y);
            Assert.True(y > -1f);
            game.Frames();
        }
        Assert.True(bounced);
        Assert.InRange(Time.time - primed, 3.99f, 4.05f);
        // The ghost must be gone together with the conc.
        Assert.True(game.Find<NetworkConc>() == null);
        game.Wait(0.3f);
        // After 0.3 s the view must be over 0.5 higher and over 0.5 further toward negative z than
        // before the throw; the screen text serves as the failure message.
        Assert.True(ply.playerView.position.y > eye.y + 0.5f && ply.playerView.position.z < eye.z - 0.5f, game.Screen);
        game.NoErrors();
    }

    [Theory]
    [InlineData(false, 2.5f)]
    [InlineData(true, 3.75f)]
    public void ConcHeldUntilItExplodesBoostsThrowerOnly(bool jump, float factor)
    {
        using var game = new Game();
        var ply = Play(game);
        Input.SetKey(KeyCode.F, true);
        game.Frames();
        float primed = Time.time;
        var conc = game.Find<Conc>();
        // This waits to 3.9 s after priming, just short of the fuse, so the velocity set next is
        // in effect when the held conc explodes.
        game.Wait(3.9f);
        // Moving at 3 in the air, where the flat speed holds, or jumping off the ground just before.
        ply.SetVelocity(new Vector3(0f, jump ? 0f : 4f, 3f));
        Input.SetKey(KeyCode.Space, jump);
        float before = 0f;
        // before keeps the flat speed from the last frame ahead of the explosion, which is the
        // speed the blast acts on.
        while (conc)
        {
            before = ply.GetFlatVelocity().magnitude;
            game.Frames();
        }
        Assert.Equal(3f, before, 3);
        // A held blast scales flat speed: 3 becomes 7.5 in the air (factor 2.5) or 11.25 when
        // jumping (factor 3.75), checked to three decimals.
        Assert.Equal(3f * factor, ply.GetFlatVelocity().magnitude, 3);
        // Releasing F after the explosion must not throw a second conc: none exists two frames
        // later, and still only one is counted as used.
        Input.SetKey(KeyCode.F, false);
        game.Frames(2);
        Assert.True(game.Find<Conc>() == null);
        Assert.Contains("HUD/Consumed: 1 Conc Used\n", game.Screen);
        game.NoErrors();
    }

    [Theory]
    [InlineData(1, 0, "2", "3", "3")]
    [InlineData(2, 4, "3", "4", "4")]
    public void PickupGivesConcsUpToItsCapAfterEachRespawn(int concs, int max, string second, string third, string fourth)
    {
        using var game = new Game();
        Play(game);
        Assert.Contains("HUD/ConcCount: 1\n", game.Screen);
        var pickup = game.Find<ConcPickup>();
        // The pickup's grant and cap are overridden before the player reaches it.
        pickup.concs = concs;
        pickup.playerMaxConcs = max;
        game.Wait(1.6f);
        Assert.Contains("HUD/ConcCount: 1\n", game.Screen);
        foreach (string count in new[] { second, third, fourth })
        {
            // The wait is chosen by string equality, which relies on second differing from third
            // and fourth in each data row; for example, a grant of 2 with cap 4 gives 3, then 4,
            // then stays 4.
            game.Wait(count == second ? 0.4f : 3f);
            Assert.Contains("HUD/ConcCount: " + count + "\n", game.Screen);
        }
        game.NoErrors();
    }

    [Theory]
    [InlineData("Conc", 2, 0.3f, "1 Conc Used")]
    [InlineData("Conc", 2, 0.6f, "2 Concs Used")]
    [InlineData("Conc", 1, 0.6f, "1 Conc Used")]
    [InlineData("Rocket", 0, 0.5f, "1 Rocket Used")]
    [InlineData("Rocket", 0, 1.1f, "2 Rockets Used")]
    [InlineData("Rocket", 1, 1.1f, "1 Rocket Used")]
    public void SecondShotNeedsTheCooldownAndOneInStock(string skill, int stock, float gap, string used)
    {
        using var game = new Game();
        var ply = Play(game, skill);
        // The stock under test is set up here: conc rows pass stock - 1 to GiveConcs, and rocket
        // rows call GiveRockets only for a positive stock.
        if (skill == "Conc") ply.GetComponent<ConcThrow>().GiveConcs(stock - 1, 0);
        else if (stock > 0) ply.GetComponent<RocketLauncher>().GiveRockets(0, stock);
        // This fires with F, then tries again with Mouse0 after gap; the Consumed text shows
        // whether the second shot went off, e.g. conc with stock 2 counts 2 at gap 0.6 but 1 at
        // 0.3.
        game.Tap(KeyCode.F);
        game.Wait(gap);
        game.Tap(KeyCode.Mouse0);
        Assert.Contains("HUD/Consumed: " + used + "\n", game.Screen);
        game.NoErrors();
    }

    [Theory]
    [InlineData(-33.3333f, true)]
    [InlineData(300f, false)]
    public void RocketFliesStraightExplodesAndPushes(float mouseY, bool onFloor)
    {
        using var game = new Game();
        var ply = Play(game, "Rocket");
        // The mouse Y value sets the pitch: the first row lands the rocket on the floor ahead, and
        // the second sends it clear of anything.
        Input.SetAxis("Mouse Y", mouseY);
        game.Frames();
        // Eye and forward are taken before firing, so every rocket position can be checked against
        // that ray.
        Vector3 eye = ply.playerView.position, forward = ply.playerView.forward;
        game.Tap(KeyCode.F);
        float shot = Time.time;
        Assert.Contains("HUD/Consumed: 1 Rocket Used\n", game.Screen);
        var rocket = game.Find<Rocket>();
        var ghost = game.Find<NetworkRocket>();
        Assert.Same(ghost, rocket.ghost);
        Vector3 last = rocket.transform.position;
        while (rocket)
        {
            last = rocket.transform.position;
            // A cross product with forward under 0.01 means the rocket is still on the line from
            // the eye along the aim.
            Assert.True(Vector3.Cross(last - eye, forward).magnitude < 0.01f);
            Assert.True(Dist(rocket, ghost) < 0.5f);
            game.Frames();
        }
        Assert.True(game.Find<NetworkRocket>() == null);
        Vector3 push = ply.GetVelocity();
        if (onFloor)
        {
            // On a floor hit, the rocket explodes within 0.2 s, below y = 0 and ahead of the eye,
            // and throws the player up and back.
            Assert.InRange(Time.time - shot, 0f, 0.2f);
            Assert.True(last.y < 0f && last.z > eye.z);
            Assert.True(push.y > 5f && push.z < -1f, push.ToString());
        }
        else
        {
            // With no hit, the rocket lasts about 5 s and gives no upward or backward push.
            Assert.InRange(Time.time - shot, 4.95f, 5.05f);
            Assert.True(push.y <= 0f && push.z == 0f, push.ToString());
            // One that explodes level with the player pushes it only sideways.
            var level = UnityEngine.Object.Instantiate(game.Find<RocketLauncher>().prefabRocket, ply.transform.position + Vector3.right * 2f, Quaternion.identity);
            level.GetComponent<Rocket>().speed = 0f;
            level.SetActive(true);
            while (level) game.Frames();
            push = ply.GetVelocity();
            Assert.True(push.x < -1f && push.y <= 0f, push.ToString());
        }
        game.NoErrors();
    }

    static void WalkToTheEnd(Game game)
    {
        // W is held until the completion text shows, then 3 s pass before the JumpComplete object
        // is clicked.
        Input.SetKey(KeyCode.W, true);
        game.Until(() => game.Screen.Contains("Jump 1 Complete"));
        Input.SetKey(KeyCode.W, false);
        game.Wait(3f);
        game.Click("JumpComplete");
    }

    [Fact]
    public void ClearedJumpsAreSavedListedAndWatched()
    {
        using var game = new Game();
        Play(game);
        // Throwing a conc first puts a conc release into the recording, and the watch loop below
        // later looks for it.
        game.Tap(KeyCode.F);
        WalkToTheEnd(game);
        game.Click("Retry");
        game.Frames(2);
        WalkToTheEnd(game);
        game.Click("MainMenu");
        string replays = Path.Combine(game.data, "Replays");
        // The second clear of the same jump gets a " (1)" suffix instead of overwriting; ordinal
        // order lists it first because a space sorts before a dot.
        Assert.Equal(new[] { "Training - Jump 1 - Conc (1).rec", "Training - Jump 1 - Conc.rec" },
            Directory.GetFiles(replays).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));

        game.Start();
        game.Click("Replays");
        string menu = game.Screen;
        Assert.Contains("ReplayRow(Clone)/Name: Training - Jump 1 - Conc (1)\n", menu);
        Assert.Contains("ReplayRow(Clone)/Name: Training - Jump 1 - Conc\n", menu);
        // Clicking Watch before a row is chosen must leave the screen unchanged.
        game.Click("Watch");
        Assert.Equal(menu, game.Screen);

        // The second row is the file without a suffix, and the overlay message names that file.
        game.Click("ReplayRow(Clone)#2", "Watch");
        game.Frames(5);
        string screen = game.Screen;
        Assert.Contains("ReplayOverlay/Message: Training - Jump 1 - Conc\n", screen);
        // During playback the HUD is hidden, and only the first of the first two jump objects is
        // active.
        Assert.DoesNotContain("HUD/", screen);
        Assert.Equal(new[] { true, false }, Globals.activeHUB.jumps.Take(2).Select(j => j.activeSelf));
        var view = Globals.localPlayer.playerView;
        // The view starts near z = 100, and within 120 frames the replayed throw and walk carry it
        // to between 110 and 121.
        Assert.InRange(view.position.z, 99.9f, 101f);
        bool thrown = false;
        for (int i = 0; i < 120; i++)
        {
            game.Frames();
            thrown |= game.Find<Conc>() is Conc c && !c.primed;
        }
        Assert.True(thrown);
        Assert.InRange(view.position.z, 110f, 121f);
        game.Wait(3f);
        // Playback must not complete the jump again or save a new replay, so the folder still
        // holds two files.
        Assert.DoesNotContain("Complete", game.Screen);
        Assert.Equal(2, Directory.GetFiles(replays).Length);
        // Clicking the overlay ends playback and returns to the main menu, from which Replays then
        // Watch opens the Watch screen.
        game.Click("ReplayOverlay");
        game.Frames(3);
        Assert.Contains("[Singleplayer]", game.Screen);
        game.Click("Replays", "Watch");
        Assert.Contains("[Watch]", game.Screen);
        game.NoErrors();
    }

    static List<object> Items(PlayerSimulator sim, string field)
    {
        // A private instance list field is read by reflection and copied into a new list, so the
        // snapshot keeps its items even if the simulator's list is cleared or replaced.
        return ((IEnumerable)typeof(PlayerSimulator).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sim)).Cast<object>().ToList();
    }

    static void SameItems(List<object> saved, List<object> loaded)
    {
        // Snapshots are compared by position over every public field, after the counts are checked
        // to match.
        Assert.Equal(saved.Count, loaded.Count);
        for (int i = 0; i < saved.Count; i++)
            foreach (FieldInfo f in saved[i].GetType().GetFields())
                Assert.Equal(f.GetValue(saved[i]), f.GetValue(loaded[i]));
    }

    [Fact]
    public void RecordingRoundTripKeepsFramesActionsAndTheReleaseVector()
    {
        using var game = new Game();
        var ply = Play(game);
        // Turning the view on both mouse axes gives the throw direction clear x and y parts, which
        // are checked below.
        Input.SetAxis("Mouse X", 40f);
        Input.SetAxis("Mouse Y", 15f);
        game.Frames();
        game.Tap(KeyCode.F);
        Vector3 thrown = ply.playerView.forward;
        Input.SetKey(KeyCode.W, true);
        game.Wait(0.5f);
        var sim = ply.GetComponent<PlayerSimulator>();
        List<object> frames = Items(sim, "frames"), actions = Items(sim, "actions");
        // Record starts afresh, as the empty frame list shows, so the load that follows must
        // rebuild the saved lists on its own.
        sim.SaveRecording("trip");
        sim.Record();
        Assert.Empty(Items(sim, "frames"));
        sim.LoadRecording("trip");
        SameItems(frames, Items(sim, "frames"));
        SameItems(actions, Items(sim, "actions"));
        // Half a second of walking must have produced at least 7 frames.
        Assert.True(frames.Count >= 7);
        // Exactly one RELEASE_CONC action is expected, and its vectorData must equal the view
        // forward at the moment of the throw.
        var release = actions.Single(a => a.GetType().GetField("action").GetValue(a).ToString() == "RELEASE_CONC");
        Assert.Equal(thrown, (Vector3)release.GetType().GetField("vectorData").GetValue(release));
        Assert.True(thrown.x > 0.3f && thrown.y > 0.1f);
        // The header alone gives the map file, the jump number and the skill.
        var header = PlayerSimulator.LoadRecordingHeader("trip");
        Assert.Equal(("Map1", 1, MapSkillType.CONC), (header.mapFile, header.jumpNumber, header.skillType));
        game.NoErrors();
    }

    /// <summary>
    /// The flag is set both on construction and after deserialization, so it shows whether the
    /// loader ever built an instance.
    /// </summary>
    [Serializable]
    public class NotARecording { public static bool made; public NotARecording() { made = true; } [OnDeserialized] void Done(StreamingContext c) { made = true; } }

    [Theory]
    [InlineData(typeof(List<string>))]
    [InlineData(typeof(NotARecording))]
    public void BinderRefusesATypeThatIsNotTheRecordings(Type payload)
    {
        using var game = new Game();
        var sim = Play(game).GetComponent<PlayerSimulator>();
        // The file gets a string and two ints as a header, then a serialized object of a type
        // other than the recording's.
        using (var file = File.Create(Path.Combine(Globals.replayDirectory, "bad.rec")))
        {
            var writer = new BinaryWriter(file);
            writer.Write("Map1");
            writer.Write(1);
            writer.Write(0);
            new BinaryFormatter().Serialize(file, Activator.CreateInstance(payload));
        }
        // The flag is reset right before loading, so only the load could set it.
        NotARecording.made = false;
        // The load must throw a SerializationException with the binder's message, and no
        // NotARecording may have been created or deserialized.
        var e = Assert.Throws<SerializationException>(() => sim.LoadRecording("bad"));
        Assert.Contains("Unexpected type in recording", e.Message);
        Assert.False(NotARecording.made);
        game.NoErrors();
    }
}
