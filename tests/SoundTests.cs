/*
 * Tests the course music, the mute rules and distance-based effect volumes on the scene that
 * CourseScene builds. Course() loads that scene and fills GameMusicController's clips, Source()
 * finds the music object's AudioSource for a given clip, and EndIntro plays past the hole intro.
 * The tests drive a shot either with the three power button presses or by calling the music
 * controller's fades directly. They then read volume, mute and isPlaying from the sources.
 * Settings go through GameSettings, and the results are read back after a few frames.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The course music fading around a shot, mutes following the settings and ads, and
/// effects whose volume follows their distance to the camera.
/// </summary>
public class SoundTests : GameTest
{
    private static GameMusicController Course()
    {
        CourseScene.Register();
        Host.LoadFirstScene("Course");
        var music = GameMusicController.Instance;
        // The clips are named new objects, set before any frame runs, so each clip can be told
        // apart by reference.
        music.mainAudio = new AudioClip() { name = "Main" };
        music.shotAudio = new AudioClip() { name = "Shot" };
        music.birdsAudio = new AudioClip() { name = "Birds" };
        // Without this flag the shot loop checked below would not be expected to play.
        music.playShotAudio = true;
        return music;
    }

    private static AudioSource Source(GameMusicController music, AudioClip clip)
    {
        // Null when no source holds the clip; SingleOrDefault throws if two do, so each clip must
        // have at most one source on the music object.
        return music.GetComponents<AudioSource>().SingleOrDefault(x => x.clip == clip);
    }

    // The hole intro ends with a touch on its prompt (Space), giving the view to the main camera.
    private static void EndIntro()
    {
        Host.RunSeconds(3f);
        // Space is held for exactly one frame, then released, so the prompt sees a single press.
        Host.SetKey(KeyCode.Space, true);
        Host.RunFrames(1);
        Host.SetKey(KeyCode.Space, false);
        Host.RunFrames(2);
        Assert.False(GameController.Instance.IsHoleCameraActive());
    }

    [Fact]
    public void ShotSetUpFadesMusicOutWithShotLoopAndLaunchSwellsItWithBirds()
    {
        var music = Course();
        EndIntro();
        var main = Source(music, music.mainAudio);
        Assert.True(main.isPlaying && main.volume > 0.1f, "fading in from silence: " + main.volume);
        // Before the first shot there is no birds source at all.
        Assert.Null(Source(music, music.birdsAudio));

        // The power meter starts the shot: the music fades out under the looping shot sound.
        var ui = UIInputController.Instance;
        ui.OnPowerButtonClick();
        Host.RunFrames(2);
        var shot = Source(music, music.shotAudio);
        Assert.True(shot != null && shot.isPlaying && shot.loop, "the looping shot sound plays");
        // The loop starts at exactly shotAudioVolume rather than fading in.
        Assert.Equal(music.shotAudioVolume, shot.volume);
        float loud = main.volume;
        Host.RunFrames(30);
        // The second press starts the accuracy meter; over these 60 frames the music must drop by
        // more than 0.04.
        ui.OnPowerButtonClick();
        Host.RunFrames(30);
        Assert.True(main.volume < loud - 0.04f, "fading out: " + loud + " -> " + main.volume);

        // The launch ends the loop; the birds come in and the music swells back.
        ui.OnPowerButtonClick();
        Host.RunFrames(2);
        Assert.NotNull(CannonFireController.Instance.GetBullet());
        // Launching removes the shot loop's source entirely, so Source finds nothing.
        Assert.Null(Source(music, music.shotAudio));
        var birds = Source(music, music.birdsAudio);
        Assert.True(birds != null && birds.isPlaying && birds.loop, "the birds are back");
        Assert.Equal(music.birdAudioVolume, birds.volume);
        float low = main.volume;
        Host.RunSeconds(0.5f);
        Assert.True(main.isPlaying && main.volume > low, "fading in: " + low + " -> " + main.volume);

        // Up to maxVolume (0.05/s), held 2 s, then down to usualVolume (0.025/s), where it stays.
        Host.RunSeconds(8f);
        // The maxVolume check holds to one decimal place and the usualVolume check to two, leaving
        // room for the fade steps.
        Assert.Equal(music.maxVolume, main.volume, 1);
        Host.RunSeconds(16f);
        Assert.Equal(music.usualVolume, main.volume, 2);
        // By now, 24.5 s after launch, the bullet is gone.
        Assert.Null(CannonFireController.Instance.GetBullet());
    }

    [Fact]
    public void SourcesFollowTheMuteSettingsAndAnAdMutesThemUntilItCloses()
    {
        var music = Course();
        var lick = new GameObject("Lick");
        lick.transform.parent = music.transform;
        var lickSource = lick.AddComponent<AudioSource>();
        var effects = new GameObject("Effects");
        var effectSources = new[] { effects.AddComponent<AudioSource>(), effects.AddComponent<AudioSource>() };
        effects.AddComponent<SoundEffectsController>();
        var menu = new GameObject("Menu");
        var menuMusic = menu.AddComponent<AudioSource>();
        var menuController = menu.AddComponent<MusicController>();
        menuController.buttonClick01 = new GameObject("Click").AddComponent<AudioSource>();
        var holder = new GameObject("Ad");
        // Kept inactive so the ad controller's button and text are assigned before it wakes.
        holder.SetActive(false);
        var ad = holder.AddComponent<RewardAdController>();
        ad.rewardAdButton = new GameObject("RewardButton");
        ad.rewaredText = new GameObject("Rewarded").AddComponent<UnityEngine.UI.Text>();
        holder.SetActive(true);
        Host.RunFrames(2);
        // The birds join after a shot's fade out and in.
        music.FadeOut();
        music.FadeIn();
        Host.RunSeconds(1f);
        var main = Source(music, music.mainAudio);
        var birds = Source(music, music.birdsAudio);
        var all = new[] { main, birds, lickSource, menuMusic }.Concat(effectSources).ToArray();
        // The six sources in order are main, birds, lick, menu music and the two effects.
        Assert.DoesNotContain(all, x => x.mute);
        // After 1 s plus two frames, the menu music is expected to be near 0.05.
        Assert.InRange(menuMusic.volume, 0.045f, 0.055f);

        GameSettings.preferences.soundEffects = false;
        Host.RunFrames(2);
        // With effects off, the birds, the lick and both effect sources are muted, while the main
        // and menu music play on.
        Assert.Equal(new[] { false, true, true, false, true, true }, all.Select(x => x.mute));
        music.PlayWind();
        // Still only the main and birds sources, so asking for wind with effects off adds none.
        Assert.Equal(2, music.GetComponents<AudioSource>().Length);
        menuController.Click01();
        // The menu click still plays, only muted, while the course click below does not play at
        // all.
        Assert.True(menuController.buttonClick01.mute && menuController.buttonClick01.isPlaying);
        GameController.Instance.playClick();
        Assert.False(GameController.Instance.clickSound.isPlaying);

        GameSettings.preferences.soundEffects = true;
        GameSettings.MuteBackgroundMusic = true;
        float menuVolume = menuMusic.volume;
        Host.RunFrames(30);
        // With background music muted the pattern flips: main and menu music muted, every effect
        // audible.
        Assert.Equal(new[] { true, false, false, true, false, false }, all.Select(x => x.mute));
        // Muting does not touch the menu music's volume over these 30 frames.
        Assert.Equal(menuVolume, menuMusic.volume);

        // The ad SDK reports the ad started: every course source goes quiet until it closes.
        GameSettings.MuteBackgroundMusic = false;
        // A null sender and EventArgs.Empty stand in for the arguments of the ad SDK event.
        ad.HandleOnAdStarted(null, EventArgs.Empty);
        Host.RunFrames(3);
        Assert.True(AdController.IsAdRunning());
        // Only the main, birds and effect sources are checked while the ad runs.
        Assert.True(main.mute && birds.mute && effectSources.All(x => x.mute));
        ad.HandleOnAdClosed(null, EventArgs.Empty);
        Host.RunFrames(3);
        // Once the ad closes, all six sources are unmuted again.
        Assert.DoesNotContain(all, x => x.mute);
    }

    [Fact]
    public void MutedEffectsSilenceTheShotLoopAndALickLeavesTheMusicAlone()
    {
        var music = Course();
        Host.RunFrames(1);
        // Effects are turned off before the fade out, so the shot loop it starts must come up
        // muted.
        GameSettings.preferences.soundEffects = false;
        music.FadeOut();
        Host.RunFrames(2);
        Assert.True(Source(music, music.shotAudio).mute);
        var main = Source(music, music.mainAudio);
        Assert.False(main.isPlaying);
        music.PlayLick();
        // PlayLick must not restart the stopped main music.
        Assert.False(main.isPlaying);
    }

    [Fact]
    public void EffectVolumeFollowsDistanceToTheCamera()
    {
        Course();
        EndIntro();
        // A CameraFollow far from the main camera: the actions below are placed from it and the
        // LODs from Camera.main, and both sets expect the same volumes.
        var camera = new GameObject("Follow").AddComponent<CameraFollow>();
        camera.transform.position = new Vector3(500f, 0f, 0f);
        var eye = Camera.main.transform.position;
        Func<Vector3, SoundEffectLOD> lod = at =>
        {
            var go = new GameObject("Lod");
            go.transform.position = at;
            go.AddComponent<AudioSource>();
            return go.AddComponent<SoundEffectLOD>();
        };
        Func<Vector3, PlaySoundAction> action = at =>
        {
            var go = new GameObject("Action");
            go.transform.position = at;
            go.AddComponent<AudioSource>();
            var a = go.AddComponent<PlaySoundAction>();
            a.Enabled = true;
            return a;
        };
        // Closer than minDistance, half way (102.5 of 5..200) and beyond maxDistance.
        var lods = new[] { 2f, 102.5f, 250f }.Select(d => lod(eye + Vector3.up * d)).ToArray();
        var actions = new[] { 2f, 102.5f, 250f }.Select(d => action(camera.transform.position + Vector3.forward * d)).ToArray();
        Host.RunFrames(1);
        // Run is called after one frame, once the new components have started.
        actions.ToList().ForEach(x => x.Run());
        Host.RunFrames(3);

        var sources = lods.Select(x => x.GetComponent<AudioSource>()).ToArray();
        // Rounded to 3 places, the expected volumes are 1, 0.55 and 0, and the pitches of the two
        // sounds in range are 1 and 0.5; the sound beyond maxDistance never starts.
        Assert.Equal(new[] { 1f, 0.55f, 0f }, sources.Select(x => (float)Math.Round(x.volume, 3)));
        Assert.Equal(new[] { 1f, 0.5f }, sources.Take(2).Select(x => (float)Math.Round(x.pitch, 3)));
        Assert.Equal(new[] { true, true, false }, sources.Select(x => x.isPlaying));
        var played = actions.Select(x => x.GetComponent<AudioSource>()).ToArray();
        Assert.Equal(new[] { 1f, 0.55f, 0f }, played.Select(x => (float)Math.Round(x.volume, 3)));
        Assert.Equal(new[] { true, true, false }, played.Select(x => x.isPlaying));

        // A playing sound carried beyond maxDistance goes silent and stops.
        lods[0].transform.position = eye + Vector3.up * 300f;
        Host.RunFrames(3);
        Assert.True(sources[0].volume == 0f && !sources[0].isPlaying);

        // During a shot the main camera is off (no Camera.main): the effects keep their volume.
        CannonFireController.Instance.Fire(0.5f, 0f, 0f, 0f, 0f, 1);
        Host.RunFrames(5);
        Assert.Null(Camera.main);
        Assert.Equal(0.55f, sources[1].volume, 3);

        // Muted effects are not played at all.
        GameSettings.preferences.soundEffects = false;
        // Stopped first, so isPlaying afterwards reflects only this Run.
        actions[0].GetComponent<AudioSource>().Stop();
        actions[0].Run();
        Host.RunFrames(2);
        Assert.False(actions[0].GetComponent<AudioSource>().isPlaying);
    }
}
