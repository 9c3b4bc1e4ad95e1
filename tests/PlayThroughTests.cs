/*
 * Plays the game from start-up through menus, missions, crashes, ads and the shop, and most tests
 * begin with Game.Start so each one sees new statics and usually a fresh install. Saved progress
 * is set up by writing PlayerPrefs between a first Start and a second Start(freshInstall: false),
 * which then loads them as an earlier run's save. Menus are driven by calling GUIController
 * handlers directly and by pressing Escape through Game.Press. Time only moves through
 * Game.Frames, at 0.02 s a frame. Ads, videos and purchases go through the Store, RewardedVideo
 * and InterstitialAd classes shown here, so their answers are fixed.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// the game played through, one thing a player does a test, on the scene the start builds
public class PlayThroughTests
{
    [Fact]
    public void StartLoadsTheGameSceneWithSavedProgressAndShowsTheRideMenu()
    {
        // The first Start clears the prefs, so the values written next are the only saved progress
        // the second Start finds.
        Start();
        // Index 1 of car 0's array is level 1, scored at 500 points.
        PlayerPrefsX.SetIntArray("LevelScoresCar0", new[] { 0, 500 });
        PlayerPrefsX.SetBool("MuteMusic", true);
        Start(freshInstall: false);

        Assert.Null(GameObject.Find("LoadingScreen"));
        Assert.True(Gui.panelChooseRide.activeSelf);
        Assert.Equal(500, Manager.levelScores[0][1]);
        // Car 0 must have levels 0 and 1 open and level 2 shut.
        Assert.Equal(new[] { 1, 1, 0 }, Manager.levelsUnlocked[0].Take(3));
        Assert.True(Manager.settings.muteMusic);
    }

    [Fact]
    public void LoaderLoadsItsLevelWithoutDoublingTheKeptManagers()
    {
        Start();
        GameManager manager = Manager;
        // The static is set before the component is added, so the Loader reads the level it must
        // load.
        Loader.levelToLoad = 1;
        new GameObject("Loader").AddComponent<Loader>();
        // 95 frames are 1.9 s and the Loader is still there; after 10 more, at 2.1 s, it must be
        // gone, with the same GameManager instance still in place.
        Frames(95);
        Assert.NotNull(GameObject.Find("Loader"));

        Frames(10);
        Assert.Null(GameObject.Find("Loader"));
        Assert.Same(manager, Manager);
        foreach (string kept in new[] { "GameManager", "UI Root", "AdsManager" })
        {
            // Exactly one untagged object may carry each kept name, so loading the level made no
            // second copy.
            Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), go => go.name == kept);
        }
    }

    [Fact]
    public void MenusLeadFromRideToModeToLevelsAndBack()
    {
        Start();
        Gui.EnterChooseMode();
        // The first EnterChooseMode shows the first steer settings panel instead; Escape closes
        // it, and the second call reaches the mode panel.
        Assert.True(Gui.panelFirstSteerSettings.activeSelf);
        Press(KeyCode.Escape);
        Gui.EnterChooseMode();
        Assert.True(Gui.panelChooseMode.activeSelf);

        Gui.EnterLevels();
        // The shop hides the level grid, and Escape brings it back.
        Gui.EnterShop();
        Assert.False(Gui.panelLevels.activeSelf);
        Press(KeyCode.Escape);
        Assert.True(Gui.panelLevels.activeSelf);
        Gui.ShowMoreGames();
        Assert.True(Gui.panelMoreGames.activeSelf);
        Gui.CloseMoreGames();
        Assert.False(Gui.panelMoreGames.activeSelf);
        // Escape closes the settings and returns to the levels, and the next Escape returns to the
        // modes.
        Gui.EnterSettings();
        Press(KeyCode.Escape);
        Assert.True(Gui.panelLevels.activeSelf);
        Assert.False(Gui.panelSettings.activeSelf);
        Press(KeyCode.Escape);
        Assert.True(Gui.panelChooseMode.activeSelf);

        Gui.EnterLevels();
        Gui.EnterShop();
        // From the shop, one Escape goes back to the levels and a second goes back to the modes.
        Press(KeyCode.Escape);
        Press(KeyCode.Escape);
        Assert.True(Gui.panelChooseMode.activeSelf);
        Press(KeyCode.Escape);
        Assert.True(Gui.panelChooseRide.activeSelf);
        // Escape on the ride menu quits, which shows as PlayerLoop.quit.
        Press(KeyCode.Escape);
        Assert.True(PlayerLoop.quit);
    }

    [Fact]
    public void LevelGridShowsTheSelectedCarsProgressAndStartsOnlyUnlockedLevels()
    {
        Start();
        // Level 1 of car 0 is saved with 2 stars and 700 points.
        PlayerPrefsX.SetIntArray("LevelStarsCar0", new[] { 0, 2 });
        PlayerPrefsX.SetIntArray("LevelScoresCar0", new[] { 0, 700 });
        Start(freshInstall: false);
        Gui.EnterLevels();

        // Child 1 of a level button holds its score label, its stars and its lock.
        Transform level1 = Gui.levelGrid.Find("Level01").GetChild(1);
        Assert.Equal("700", level1.Find("Label - score").GetComponent<UILabel>().text);
        // Two stars enable the first two of the three star sprites.
        Assert.Equal(new[] { true, true, false }, level1.Find("Stars").GetComponentsInChildren<UISprite>().Select(s => s.enabled));
        Assert.False(level1.Find("Lock").gameObject.activeSelf);
        Assert.True(Gui.levelGrid.Find("Level02").GetChild(1).Find("Lock").gameObject.activeSelf);

        // Level02 is locked, so selecting it starts nothing and unlocks nothing.
        Select("Level02");
        Assert.False(Manager.inGame);
        Assert.Equal(0, Manager.levelsUnlocked[0][2]);

        Select("Level01");
        Assert.True(Manager.inGame);
        // Selecting "Level01" sets currentLevel to 1.
        Assert.Equal(1, Manager.currentLevel);
    }

    [Fact]
    public void MissionStartsOnItsLevelWithTheVehicleAtTheSpawnPoint()
    {
        Start();
        // Fun mode, so the protection count checked below is fun mode's count on a fresh install.
        Play(1, GameManager.GameModes.fun);

        Assert.True(Level.gameObject.activeSelf);
        // Only the chosen level's object may be active.
        Assert.Equal(1, Manager.gameLevels.Count(level => level.activeSelf));
        Assert.Equal(3, Parking.checkpoints.Count);
        Assert.Equal(Level.Find("SpawnPoint").position, Vehicle.transform.position);
        // The camera follows the vehicle at the view distance taken from its CarCameras component.
        Assert.Equal(Vehicle.GetComponent<CarCameras>().viewDistance, VehicleManager.instance.playerCamera.distance);
        Assert.Same(Vehicle.transform, VehicleManager.instance.playerCamera.target);
        Assert.Equal(15, Manager.crashProtectionsFromMode);
        Assert.Equal("LEVEL 01", Gui.smallLevel.text);
        // The counter reads taken over total, in two digits each: none of the 3 checkpoints taken
        // yet.
        Assert.Equal("00/03", Gui.checkpointAmount.text);
    }

    [Fact]
    public void CheckpointsAreTakenInOrderAndTheLastOpensTheParkingArea()
    {
        Start();
        Play(1);
        // Checkpoint 2 is refused before 1; BackOneCheckpoint then undoes checkpoint 1, so the
        // index is back at 0.
        Assert.False(Parking.TryToCheckPoint(Checkpoint(2)));
        Assert.True(Parking.TryToCheckPoint(Checkpoint(1)));
        Parking.BackOneCheckpoint();
        Assert.Equal(0, Parking.checkpointIdx);

        ReachCheckpoints();
        // Taking all three checkpoints sets canPark and shows the parking area.
        Assert.True(Parking.canPark);
        Assert.True(Level.Find("ParkingArea").gameObject.activeSelf);
    }

    [Fact]
    public void ParkingWinsOnlyAccurateStoppedAndWithoutGas()
    {
        Start();
        Play(1);
        ReachCheckpoints();
        // 3 units off along the area's right axis must give an accuracy of 54, and a 9 degree turn
        // 46; each takes a frame to be measured.
        MoveToParking(3);
        Frames(1);
        Assert.Equal(54, Parking.totalAcc);
        MoveToParking(0, 9);
        Frames(1);
        Assert.Equal(46, Parking.totalAcc);

        // Centred but with gas held, the engine warning shows; still rolling at 2 units a second
        // there is no win; only when stopped does the game end.
        MoveToParking();
        Input.SetAxis("Vertical", 1);
        Frames(2);
        Assert.True(Gui.parkingEngineWarning.enabled);
        Input.SetAxis("Vertical", 0);
        Vehicle.rigidbody.velocity = new Vector3(0, 0, 2);
        Frames(2);
        Assert.False(Manager.gameEnded);

        Vehicle.rigidbody.velocity = Vector3.zero;
        Frames(1);
        Assert.True(Manager.gameEnded);
    }

    [Fact]
    public void ColliderParkingAreaWinsWhenStoppedInside()
    {
        Start();
        Play(1);
        // The type is switched before the checkpoints are taken; one frame later the mission is
        // won without MoveToParking.
        Parking.parkingAreaType = ParkingArea.ParkingAreaTypes.collider;
        ReachCheckpoints();
        Frames(1);
        Assert.True(Manager.gameEnded);
    }

    [Fact]
    public void WinningSavesProgressAndFillsTheSummary()
    {
        Start();
        Play(1);
        // A time of 10 s is set before winning, and all summary stars must then be lit.
        Gui.timer.guiTime = 10;
        ReachCheckpoints();
        MoveToParking();
        Frames(2);

        // Winning pauses audio, shows the summary and removes the vehicle, so Vehicle is null.
        Assert.True(AudioListener.pause);
        Assert.True(Gui.panelSummary.activeSelf);
        Assert.Equal("MISSION 1", Gui.summaryLevel.text);
        Assert.Equal(Manager.levelScores[0][1].ToString(), Gui.summaryScore.text);
        Assert.Equal("00:25", Gui.summaryTargetTime.text);
        Assert.All(Gui.summaryStars, star => Assert.True(star.enabled));
        Assert.Null(Vehicle);

        // A restart on the saved prefs must find level 2 unlocked and 3 stars on level 1.
        Start(freshInstall: false);
        Assert.Equal(1, Manager.levelsUnlocked[0][2]);
        Assert.Equal(3, Manager.levelStars[0][1]);
    }

    [Fact]
    public void LosingFillsTheFailedSummaryAndMissionZeroEndsTheTutorial()
    {
        Start();
        Play(1);
        // A loss needs one frame before the failed summary shows.
        Manager.GameOver(false);
        Frames(1);
        Assert.True(Gui.panelSummaryFailed.activeSelf);
        Assert.Equal("MISSION 1", Gui.summaryFailedLevel.text);

        Gui.LoadMainMenu();
        // On mission 0 the tutorial panel is open, and winning shows its end page instead of the
        // summary.
        Play(0);
        Assert.True(Gui.panelTutorial.activeSelf);
        Manager.GameOver(true);
        Frames(1);
        Assert.True(Gui.panelTutorial.GetComponent<TutorialController>().tutorialEnd.activeSelf);
        Assert.False(Gui.panelSummary.activeSelf);
    }

    [Fact]
    public void AfterAGameTheNextLevelRetryAndMainMenuWork()
    {
        Start();
        Play(0);
        Manager.GameOver(true);
        Frames(1);
        // After mission 0 is won, NextLevel starts level 1; after a loss there, Retry restarts
        // level 1 with a vehicle.
        Gui.NextLevel();
        Assert.Equal(1, Manager.currentLevel);
        Assert.True(Manager.inGame);

        Manager.GameOver(false);
        Frames(1);
        Gui.Retry();
        Assert.Equal(1, Manager.currentLevel);
        Assert.NotNull(Vehicle);

        Gui.LoadMainMenu();
        Assert.False(Manager.inGame);
        Assert.True(Gui.panelChooseRide.activeSelf);
    }

    [Fact]
    public void PauseStopsTimeAndEngineAndHelpPagesCycle()
    {
        Start();
        Play(1);
        // Escape in a mission pauses: time stops and the engine sound is muted.
        Press(KeyCode.Escape);
        Assert.True(Gui.panelPause.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.True(Vehicle.engineSound.mute);

        Gui.OpenHelp();
        // Previous from the page OpenHelp opens gives index 2, and two Next give index 1, so with
        // one page shown at a time the pages wrap in a ring of three that opens on index 0.
        Gui.HelpPreviousPage();
        Assert.True(Gui.panelsHelp[2].activeSelf);
        Gui.HelpNextPage();
        Gui.HelpNextPage();
        Assert.True(Gui.panelsHelp[1].activeSelf);
        Assert.Single(Gui.panelsHelp, page => page.activeSelf);
        // Escape in help returns to the pause panel, and another Escape resumes time and the
        // engine.
        Press(KeyCode.Escape);
        Assert.True(Gui.panelPause.activeSelf);

        Press(KeyCode.Escape);
        Assert.Equal(1, Time.timeScale);
        Assert.False(Vehicle.engineSound.mute);
        Assert.True(Vehicle.engineSound.isPlaying);
    }

    [Fact]
    public void CrashThenContinueRespawnsAndUsesAProtectionOfTheMode()
    {
        Start();
        Play(1, GameManager.GameModes.kids);
        // Kids mode; the vehicle is moved off the spawn point so the respawn can be seen; the
        // crash shows the continue panel and stops time.
        Vehicle.rigidbody.MovePosition(new Vector3(3, 0, 12));
        Crash();
        Assert.True(Gui.panelContinue.activeSelf);
        Assert.Equal(0, Time.timeScale);

        Gui.UseContinue();
        Assert.Equal(Level.Find("SpawnPoint").position, Vehicle.transform.position);
        // Continuing respawns the vehicle and saves 19 protections for kids mode, which the next
        // kids mission loads.
        Assert.Equal(19, PlayerPrefs.GetInt("ProtectionFromModekids"));
        Gui.LoadMainMenu();
        Play(1, GameManager.GameModes.kids);
        Assert.Equal(19, Manager.crashProtectionsFromMode);
    }

    [Fact]
    public void WithNoProtectionLeftAVideoGivesOneAndCancelEndsTheMission()
    {
        Start();
        Play(1);
        // Normal mode on a fresh install has no protection left, so the crash offers a video;
        // RewardedVideo credits 1 at once.
        Crash();
        Assert.True(Gui.panelVideoAddProtection.activeSelf);
        Gui.PlayVideo();
        Assert.Equal(1, Manager.crashProtectionsFromMode);
        Assert.True(Gui.panelContinue.activeSelf);

        // Cancelling the continue shows the failed summary one frame later.
        Gui.CancelContinue();
        Frames(1);
        Assert.True(Gui.panelSummaryFailed.activeSelf);
    }

    [Fact]
    public void BabyModeResumesAtOnceAfterACrash()
    {
        Start();
        // Baby mode shows no panel: time keeps running and the vehicle is back at the spawn point.
        Play(1, GameManager.GameModes.baby);
        Vehicle.rigidbody.MovePosition(new Vector3(3, 0, 12));
        Crash();
        Assert.True(Gui.panelGame.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(Level.Find("SpawnPoint").position, Vehicle.transform.position);
    }

    [Fact]
    public void SettingsKeepSensitivityInRangeAndMuteTheMusic()
    {
        Start();
        // Seven steps up must reach 10 and twelve steps down must reach 0, so both ends of 0 to 10
        // are held; the value is saved under "Sensitivity".
        for (int i = 0; i < 7; i++)
        {
            Gui.SensitivityUp();
        }
        Assert.Equal(10, PlayerPrefs.GetInt("Sensitivity"));
        for (int i = 0; i < 12; i++)
        {
            Gui.SensitivityDown();
        }
        Assert.Equal(0, Manager.settings.sensitivity);

        // The flag is set first, and MusicToggle must apply it: the source is muted and MuteMusic
        // is saved as true.
        Manager.settings.muteMusic = true;
        Manager.MusicToggle();
        Assert.True(Manager.GetComponent<AudioSource>().mute);
        Assert.True(PlayerPrefsX.GetBool("MuteMusic"));
    }

    [Fact]
    public void UnlockedModesAreSaved()
    {
        Start();
        // Kids mode stays unlocked after a restart; baby mode stays locked; normal mode is open
        // from the start.
        Manager.UnlockMode(GameManager.GameModes.kids);
        Start(freshInstall: false);
        Assert.True(Manager.IsModeUnlocked(GameManager.GameModes.kids));
        Assert.False(Manager.IsModeUnlocked(GameManager.GameModes.baby));
        Assert.True(Manager.IsModeUnlocked(GameManager.GameModes.normal));
    }

    [Fact]
    public void AdsPauseAudioWhileOpenAndLoadAgainAfterClosing()
    {
        Start();
        // Opening the ad pauses audio and its close on the next frame resumes it; the second show
        // opening as well means the ad was loaded again; with removeAds set, no ad opens.
        AdsManager.instance.ShowAd(AdsManager.AdPlacement.GameOver);
        Assert.True(AudioListener.pause);
        Frames(1);
        Assert.False(AudioListener.pause);
        AdsManager.instance.ShowAd(AdsManager.AdPlacement.GameOver);
        Assert.True(AudioListener.pause);
        Frames(1);

        Manager.removeAds = true;
        AdsManager.instance.ShowAd(AdsManager.AdPlacement.GameOver);
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void ShopDeliversOnlyWhatIsOwned()
    {
        Start();
        // With nothing owned, a restore unlocks nothing (car 2, level 10 stays 0); after both
        // products are marked owned, every level of every car and all three cars are unlocked.
        Gui.RestorePruchases();
        Assert.Equal(0, Manager.levelsUnlocked[2][10]);

        Store.MarkOwnedForTest("unlockLevel");
        Store.MarkOwnedForTest("unlockCar");
        Gui.RestorePruchases();
        Assert.All(Manager.levelsUnlocked, car => Assert.All(car, level => Assert.Equal(1, level)));
        Assert.Equal(new[] { 1, 1, 1 }, PlayerPrefsX.GetIntArray("UnlockedCars", 0, 3));
    }

    [Fact]
    public void HudStandsInFrontOfTheCamera()
    {
        Start();
        Transform camera = Camera.main.transform;
        Transform hud = GameObject.Find("HUD").transform;
        // The HUD is a child of the main camera, one unit in front of it; the steering sits at x =
        // -0.4 × 1280 / 720, about -0.711.
        Assert.Same(camera, hud.parent);
        Assert.True(Vector3.Distance(camera.position + camera.forward, hud.position) < 1e-4f);
        Assert.Equal(-0.4f * 1280 / 720, hud.Find("Steering").localPosition.x, 4);
    }

    [Fact]
    public void BendsPassThroughTheirPoints()
    {
        Vector3[] points = { Vector3.zero, new Vector3(4, 0, 0), new Vector3(4, 0, 6) };
        // Two segments with 2 added points each give 7 points, with the three given points at
        // indexes 0, 3 and 6.
        var bend = BendsGenerator.CalculateCatmullRom(points, 2);
        Assert.Equal(7, bend.Count);
        Assert.Equal(points, new[] { bend[0], bend[3], bend[6] });
    }
}
