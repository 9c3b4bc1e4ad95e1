/*
 * Runs the game's lifecycle as one persistent object. Awake loads saved progress and settings and
 * gathers the level objects, and StartGame activates the chosen level and fires OnGameStart.
 * GameOver waits a delay that depends on vehicle type, then freezes time, saves a win, shows an ad
 * and fires OnGameEnd. ShowContinue raises OnShowContinue once per attempt until
 * ResumeFromContinue or a new game clears the flag. Progress is kept per car in arrays indexed
 * [car][level] and written to PlayerPrefs as each change is made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : SingletonBehaviour<GameManager>
{
    private static bool objCreated = false;

    public enum GameModes { normal, fun, kids, baby }

    /// <summary>
    /// Number of levels per car; every per-level array loaded in Awake has this size, so level
    /// indices run from 0 to 10.
    /// </summary>
    private int _levels = 11;
    public int levels { get { return _levels; } }

    public GameModes selectedMode;

    public int selectedCar = 0;

    [HideInInspector] public bool win = false;

    public int currentLevel;

    /// <summary>
    /// Indexed [car][level] for cars 0 to 2; an unlocked level holds 1, a locked one 0.
    /// </summary>
    [HideInInspector] public int[][] levelsUnlocked;
    [HideInInspector] public int[][] levelScores;
    [HideInInspector] public int[][] levelStars;
    [HideInInspector] public float[][] levelTimes;

    [HideInInspector] public bool[] modesUnlocked;  

    public float[] targetTimes;

    [HideInInspector] public bool everythingSet = false;

    public int[] unlockedCars; // 0 - Starter car(unlocked at start)

    private bool _removeAds;
    public bool removeAds
    {
        get { return _removeAds; }
        set
        {
            _removeAds = true;
            PlayerPrefsX.SetBool("RemoveAds", _removeAds);
        }
    }

    private bool _crashProtectionBought;
    public bool crashProtectionBought
    {
        get { return _crashProtectionBought; }
        set
        {
            _crashProtectionBought = value;
            PlayerPrefsX.SetBool("CrashProtectionBought", _crashProtectionBought);
        }
    }

    /// <summary>
    /// Each event starts as an empty delegate, so it can be invoked with no subscribers and no null
    /// check.
    /// </summary>
    public static Action OnGameStart = () => { };
	public static Action<bool> OnGameEnd = (bool win) => { };

    public static Action OnPause = () => { };
    public static Action OnResume = () => { };

    public static Action OnShowContinue = () => { };
    public static Action OnResumeFromContinue = () => { };

    public bool inGame = false;
    public bool gameEnded = false;

    [HideInInspector] public GameSettings settings;

    public AudioClip musicSound;
    [Range (0, 1)] public float musicVolumeMenu = 1f;
    [Range (0, 1)] public float musicVolumeInGame = 1f;
    public AudioClip winSound;

    private AudioSource musicSource;
    private AudioSource winSoundSource;

    public int crashProtectionsFromMode;
    
    [HideInInspector] public List<GameObject> gameLevels = new List<GameObject> ();
    public Transform levelsContainer;

    public bool runFromLevel = false;

    private int gameOverCount = 0;

    /// <summary>
    /// Only the first instance survives: it persists across scene loads and loads all saved state,
    /// while any later copy destroys itself at once. levelsContainer must be assigned, because its
    /// children become gameLevels.
    /// </summary>
    private void Awake ()
    {
        if (!objCreated)
        {
            DontDestroyOnLoad (instance);
            objCreated = true;
            _instance = this;

            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            settings = new GameSettings();
            settings.Init();

            _removeAds = PlayerPrefsX.GetBool("RemoveAds", false);
            _crashProtectionBought = PlayerPrefsX.GetBool("CrashProtectionBought", false);

            modesUnlocked = PlayerPrefsX.GetBoolArray("ModesUnlocked", false, 3);

            levelsUnlocked = new int[3][];
            levelScores = new int[3][];
            levelTimes = new float[3][];
            levelStars = new int[3][];

            levelsUnlocked[0] = PlayerPrefsX.GetIntArray("LevelsUnlockedCar0", 0, levels);
            levelsUnlocked[1] = PlayerPrefsX.GetIntArray("LevelsUnlockedCar1", 0, levels);
            levelsUnlocked[2] = PlayerPrefsX.GetIntArray("LevelsUnlockedCar2", 0, levels);

            // The first two levels of every car are always unlocked, whatever was stored; the
            // change reaches PlayerPrefs only when that car's row is next saved.
            levelsUnlocked[0][0] = 1;
            levelsUnlocked[1][0] = 1;
            levelsUnlocked[2][0] = 1;

            levelsUnlocked[0][1] = 1;
            levelsUnlocked[1][1] = 1;
            levelsUnlocked[2][1] = 1;

            levelScores[0] = PlayerPrefsX.GetIntArray("LevelScoresCar0", 0, levels);
            levelScores[1] = PlayerPrefsX.GetIntArray("LevelScoresCar1", 0, levels);
            levelScores[2] = PlayerPrefsX.GetIntArray("LevelScoresCar2", 0, levels);

            levelStars[0] = PlayerPrefsX.GetIntArray("LevelStarsCar0", 0, levels);
            levelStars[1] = PlayerPrefsX.GetIntArray("LevelStarsCar1", 0, levels);
            levelStars[2] = PlayerPrefsX.GetIntArray("LevelStarsCar2", 0, levels);

            levelTimes[0] = PlayerPrefsX.GetFloatArray("LevelTimesCar0", 0f, levels);
            levelTimes[1] = PlayerPrefsX.GetFloatArray("LevelTimesCar1", 0f, levels);
            levelTimes[2] = PlayerPrefsX.GetFloatArray("LevelTimesCar2", 0f, levels);

            unlockedCars = PlayerPrefsX.GetIntArray("UnlockedCars", 0, 3);
            unlockedCars[0] = 1;

            inGame = false;

            foreach(Transform t in levelsContainer)
            {
                gameLevels.Add(t.gameObject);
                t.gameObject.SetActive(false);
            }

            // Sorting by name makes the list index match currentLevel, so level objects must be
            // named to sort in play order. Names compare as strings, so "Level10" would come
            // before "Level2".
            gameLevels.Sort((GameObject x, GameObject y) =>
            {
                return String.Compare(x.name, y.name);
            });

            everythingSet = true;
        }
        else
        {
            DestroyImmediate (gameObject);
        }
    }


    private void Start ()
    {
        if(musicSound != null)
		{
			musicSource = gameObject.AddComponent<AudioSource>();
			musicSource.clip = musicSound;
			musicSource.mute = settings.muteMusic;
			musicSource.loop = true;
            musicSource.volume = musicVolumeMenu;
		    musicSource.Play();
		}

		if(winSound != null)
		{
			winSoundSource = gameObject.AddComponent<AudioSource>();
			winSoundSource.playOnAwake = false;
			winSoundSource.clip = winSound;
			winSoundSource.mute = settings.muteFX;
		}

		// With runFromLevel set, play begins as soon as the scene starts.
		if(runFromLevel)
		{
			StartGame();
		}
    }

    public void MusicOff()
    {
		if (musicSource != null)
		{
			musicSource.mute = true;
		}
    }

    public void MusicOn()
    {
		if (musicSource != null)
		{
			musicSource.mute = settings.muteMusic;
		}
    }


    /// <summary>
    /// Mode flags live at fixed slots: baby 0, kids 1, fun 2. Normal has no slot and is always
    /// available, so it is ignored here.
    /// </summary>
    public void UnlockMode(GameModes mode)
    {
        switch (mode)
        {
            case GameModes.baby:
                modesUnlocked[0] = true;
                break;
            case GameModes.kids:
                modesUnlocked[1] = true;
                break;
            case GameModes.fun:
                modesUnlocked[2] = true;
                break;
        }

        PlayerPrefsX.SetBoolArray("ModesUnlocked", modesUnlocked);
    }

    public bool IsModeUnlocked(GameModes mode)
    {
        // Reloads the flags from PlayerPrefs on each call, replacing the in-memory array with the
        // stored one.
        modesUnlocked = PlayerPrefsX.GetBoolArray("ModesUnlocked", false, 3);

        switch (mode)
        {
            case GameModes.normal:
                return true;
            case GameModes.baby:
                return modesUnlocked[0];
            case GameModes.kids:
                return modesUnlocked[1];
            case GameModes.fun:
                return modesUnlocked[2];
        }

        return false;
    }


    /// <summary>
    /// OnPause subscribers run before time stops. Resume works in the reverse order, restoring the
    /// time scale before OnResume so listeners see normal time.
    /// </summary>
    public void Pause()
    {
        TouchSteering.instance.enabled = false;
        VehicleManager.instance.currentVehicle.SoundOff();

        OnPause();
        Time.timeScale = 0;
    }


    public void Resume()
    {
        TouchSteering.instance.enabled = true;
        VehicleManager.instance.currentVehicle.SoundOn();
        Time.timeScale = 1;

        OnResume();
    }


    /// <summary>
    /// Affects only the selected car; level must be from 0 to levels - 1, or the array index
    /// throws.
    /// </summary>
    public void UnlockLevel(int level)
    {
        levelsUnlocked[selectedCar][level] = 1;
        PlayerPrefsX.SetIntArray("LevelsUnlockedCar" + selectedCar, levelsUnlocked[selectedCar]);
    }


    public void UnlockAllLevels()
    {
        for(int c = 0; c < 3; c++)
        {
            for (int l = 0; l < levels; l++)
            {
                levelsUnlocked[c][l] = 1;
            }

            PlayerPrefsX.SetIntArray("LevelsUnlockedCar" + c, levelsUnlocked[c]);
        }

    }


    /// <summary>
    /// Called from the win path of GameOver with the GUI timer. Each record is updated and saved
    /// only when it improves, and the next level is unlocked unless currentLevel is the last one.
    /// </summary>
    public void SaveWonLevel(Timer timer)
    {
        if (currentLevel < levelsUnlocked[selectedCar].Length - 1 && 
            levelsUnlocked[selectedCar][currentLevel + 1] == 0)
        {
            levelsUnlocked[selectedCar][currentLevel + 1] = 1;
            PlayerPrefsX.SetIntArray("LevelsUnlockedCar" + selectedCar, levelsUnlocked[selectedCar]);
        }

        if (levelStars[selectedCar][currentLevel] < timer.score)
        {
            levelStars[selectedCar][currentLevel] = timer.score;
            PlayerPrefsX.SetIntArray("LevelStarsCar" + selectedCar, levelStars[selectedCar]);
        }

        // The score weights stars by time left under 1000: 3 stars in 40.5 s gives 3 * 959.5 =
        // 2878.5. That is stored as 2878 because the cast truncates, while the comparison uses the
        // untruncated value.
        if (levelScores[selectedCar][currentLevel] < (timer.score * (1000 - timer.guiTime)))
        {
            levelScores[selectedCar][currentLevel] = (int)(timer.score * (1000 - timer.guiTime));
            PlayerPrefsX.SetIntArray("LevelScoresCar" + selectedCar, levelScores[selectedCar]);
        }

        // A stored time of 0 means no time yet, so the first win always records; later wins keep
        // the lower time.
        if (levelTimes[selectedCar][currentLevel] > timer.guiTime || levelTimes[selectedCar][currentLevel] == 0)
        {
            levelTimes[selectedCar][currentLevel] = timer.guiTime;
            PlayerPrefsX.SetFloatArray("LevelTimesCar" + selectedCar, levelTimes[selectedCar]);
        }
    }


    int TotalScore()
    {
        int total = 0;

        for (int c = 0; c < levelScores.Length; c++)
        {
            for (int l = 0; l < levelScores[c].Length; l++)
            {
                total += levelScores[c][l];
            }
        }

        return total;
    }


    public void MusicToggle()
    {
		if(musicSource != null)
		{
			musicSource.mute = settings.muteMusic;
		}
    }


    /// <summary>
    /// The gameEnded flag lets only the first call per game take effect, and StartGame clears it. A
    /// plane win disables steering and waits 2.4 s, and a chopper win waits 0.55 s; losses and
    /// other vehicles end at once.
    /// </summary>
    public void GameOver(bool win)
    {
        if(!gameEnded)
        {
            gameEnded = true;

            if(win && VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.planes)
            {
                TouchSteering.instance.enabled = false;

                StartCoroutine(GameOver(win, 2.4f));
            }
            else if(win && VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.choppers)
            {
                StartCoroutine(GameOver(win, 0.55f));
            }
            else
            {
                StartCoroutine(GameOver(win, 0.0f));
            }
        }
    }


    /// <summary>
    /// Waits in scaled time, then freezes the game. A win plays the sound unless effects are muted,
    /// saves the level with the GUI timer and shows the GamePass ad, while a loss shows the
    /// GameOver ad.
    /// </summary>
    IEnumerator GameOver (bool win, float delay)
    {
        yield return new WaitForSeconds (delay);

        Time.timeScale = 0;
        this.win = win;
        continueShown = false;
        inGame = false;

        if(win)
        {
            if(winSound != null && settings.muteFX == false)
            {
                winSoundSource.Play();
            }

            SaveWonLevel(GUIController.instance.timer);

            AdsManager.instance.ShowAd(AdsManager.AdPlacement.GamePass);
        }
        else
        {
            AdsManager.instance.ShowAd(AdsManager.AdPlacement.GameOver);
        }

        VehicleManager.instance.currentVehicle.SoundOff ();

        // Don't  count games in case the results panel was Shown for a Multiplayer game
        if (!GUIController.instance.multiplayerGame)
        {
            gameOverCount++;
        }

        OnGameEnd (win);
    }


    /// <summary>
    /// Resets the end and continue flags and restores normal time, which GameOver and Pause set to
    /// 0, with a 0.02 s physics step (50 steps per second).
    /// </summary>
    public void StartGame()
    {
        win = false;
        gameEnded = false;
        continueShown = false;

        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;

        // Only the currentLevel object is active. Its direct children and every child of its
        // "Checkpoints" child are re-enabled, so any left disabled are turned back on. Each level
        // needs a "Checkpoints" child, since Find returns null otherwise and the loop throws.
        for (int i = 0; i < gameLevels.Count; i++)
        {
            if(i == currentLevel)
            {
                gameLevels[i].SetActive(true);

                foreach(Transform t in gameLevels[i].transform)
                {
                    t.gameObject.SetActive(true);
                }

                foreach(Transform t in gameLevels[i].transform.Find("Checkpoints"))
                {
                    t.gameObject.SetActive(true);
                }
            }
            else
            {
                gameLevels[i].SetActive(false);
            }
        }

        // Crash protections come from a per-mode key such as "ProtectionFromModefun". When the key
        // is absent, the default is 15 for fun, 20 for kids and 0 for normal, and baby is always
        // -1. The result is written back, so the first start of a mode stores its default.
        if(selectedMode == GameModes.fun)
        {
            crashProtectionsFromMode = PlayerPrefs.HasKey("ProtectionFromMode" + selectedMode) ?
                PlayerPrefs.GetInt("ProtectionFromMode" + selectedMode) : 15;
        }

        if(selectedMode == GameModes.kids)
        {
            crashProtectionsFromMode = PlayerPrefs.HasKey("ProtectionFromMode" + selectedMode) ?
               PlayerPrefs.GetInt("ProtectionFromMode" + selectedMode) : 20;
        }

        if(selectedMode == GameModes.baby)
        {
            crashProtectionsFromMode = -1;
        }

        if(selectedMode == GameModes.normal)
        {
            crashProtectionsFromMode = PlayerPrefs.HasKey("ProtectionFromMode" + selectedMode) ?
               PlayerPrefs.GetInt("ProtectionFromMode" + selectedMode) : 0;
        }

        PlayerPrefs.SetInt("ProtectionFromMode" + selectedMode, crashProtectionsFromMode);

        if(musicSource != null)
		{
            musicSource.volume = musicVolumeInGame;
			musicSource.Stop();
            musicSource.Play();
		}

        // inGame is set before VehicleManager.StartGame and OnGameStart run, so collision checks
        // and listeners already see a running game.
        inGame = true;

		VehicleManager.instance.StartGame();

        OnGameStart();
        
    }


    bool continueShown = false;

    /// <summary>
    /// continueShown lets the prompt appear once, until ResumeFromContinue, GameOver or StartGame
    /// clears it. Unless instantly is set, planes and choppers first lose steering and switch to
    /// the crash camera, and the prompt shows 2.4 s later.
    /// </summary>
    public void ShowContinue(bool instantly = false)
    {
        if(!continueShown)
        {
            continueShown = true;

            if (instantly)
            {
                InnerShowContinue ();
            }
            else if (VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.planes ||
                VehicleManager.instance.vehicleType == VehicleManager.VehicleTypes.choppers)
            {
                TouchSteering.instance.enabled = false;

                VehicleManager.instance.playerCamera.SwitchToGameOverCamera(CamSmoothFollow.GameOverCameraTypes.crash);

                // Invoke finds the method by name, so renaming InnerShowContinue breaks this call;
                // the delay counts scaled time.
                Invoke("InnerShowContinue", 2.4f);

            }
            else
            {
                InnerShowContinue();
            }
        }            
    }

    private void InnerShowContinue()
    {
        OnShowContinue();
    }


    /// <summary>
    /// Clearing the flag first lets a later crash show the prompt again, and OnResumeFromContinue
    /// subscribers run after it is clear.
    /// </summary>
    public void ResumeFromContinue()
    {
        continueShown = false;

        OnResumeFromContinue();        
    }
}
