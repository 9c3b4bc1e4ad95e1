/*
 * Runs the game's menus and in-game UI by switching panels on and off, sliding each one in, and
 * sending the Escape key through a single backAction delegate that every screen replaces when it
 * opens. Awake subscribes to GameManager events, so game start, game end, the continue prompt and
 * resume-from-continue all arrive here. The level grid and the summary panels are filled from
 * GameManager's per-car locks, scores, stars and times. Rewarded-video events are hooked in
 * OnEnable, and a credited video is applied according to currentRewardType and rewardValue, which
 * must be set before the video plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GUIController : SingletonBehaviour<GUIController>
{
	/// <summary>
	/// Chooses what RewardVideos grants once a video is credited; ShowVideoPanel sets it.
	/// </summary>
	public enum RewardType { LEVEL, CAR, PROTECTIONS}
	public RewardType currentRewardType;
	/// <summary>
	/// For LEVEL this is the index passed to UnlockLevel, for CAR an index into unlockedCars, and
	/// for PROTECTIONS the number of protections added.
	/// </summary>
	public int rewardValue = 0;

	private UIRoot uiRoot;
	public GameObject panelChooseRide;
	public GameObject panelChooseMode;
	public GameObject panelLevels;
	public GameObject panelSettings;
	public GameObject panelPause;
	public GameObject panelSummary;
	public GameObject panelSummaryFailed;
	public GameObject panelGame;
	public GameObject panelShop;
	public GameObject panelUnlockLevel;
	public GameObject panelAdNotAvailable;
	public GameObject panelContinue;
	public GameObject panelBuyContinue;
	public GameObject panelTutorial;
	public GameObject[] panelsHelp;
	public GameObject panelMoreGames;
	public GameObject panelFirstSteerSettings;
	public GameObject panelVideoUnlockLevels;
	public GameObject panelVideoUnlockCars;
	public GameObject panelVideoAddProtection;

	/// <summary>
	/// Handles to one cell of levelGrid, collected in Start.
	/// </summary>
	class Level
	{
		public GameObject parent;
		public GameObject lockSprite;
		public UILabel score;
		public List<UISprite> stars = new List<UISprite>();
	}

	/// <summary>
	/// Sorted by cell name in Start; a level's position in this list is the level number used by
	/// SelectLevel and PrepareLevelSelection.
	/// </summary>
	private List<Level> levels = new List<Level>();

	/// <summary>
	/// The panel that LeaveShop and LeaveSettings reopen. Shop and Settings never set it, so
	/// leaving them returns to the menu that was under them.
	/// </summary>
	private GameObject currentMenu;

	/// <summary>
	/// Current page in panelsHelp; the help methods wrap it at both ends.
	/// </summary>
	private int helpIdx = 0;

	[HideInInspector]
	public bool multiplayerGame = false;

	public UILabel smallLevel;
	public UILabel bigLevel;

	public UILabel summaryBestTime;
	public UILabel summaryTime;
	public UILabel summaryTargetTime;
	public UILabel summaryScore;
	public UILabel summaryLevel;
	public UISprite[] summaryStars;

	public UILabel summaryFailedBestTime;
	public UILabel summaryFailedTargetTime;
	public UILabel summaryFailedLevel;
	public UILabel levelsToUnlock;
	public UILabel protectionsFromGameModeLabel;
	public UILabel[] worldRanks;

	public GameObject checkpointTimer;
	public UISprite checkpointTimerAmount;
	public UILabel checkpointAmount;

	public Transform levelGrid;


	[HideInInspector]
	public Timer timer;

	delegate void VoidDelegate();
	/// <summary>
	/// Update calls this when Escape is pressed; null makes Escape do nothing. menuBackAction keeps
	/// the handler that was active before Shop or Settings opened, so leaving them can restore it.
	/// </summary>
	VoidDelegate backAction = null;
	VoidDelegate menuBackAction = null;

	/// <summary>
	/// Records whether the "ad not available" panel was opened from the continue flow, which
	/// decides the panel CloseVideoNotAvailable reopens.
	/// </summary>
	bool adForContinue = false;

	public GameObject progressBar;
	public UISprite progressBarValue;
	public UILabel parkingSpeedLabel;
	public UILabel parkingEngineWarning;
	public UILabel parkingAcc;

	/// <summary>
	/// Static, so it outlives scene reloads and lets only the first instance survive.
	/// </summary>
	static bool menuCreated = false;

	void Awake()
	{		
		// A second copy created by a later scene load destroys itself, so the GameManager events
		// are subscribed only once.
		if(!menuCreated)
		{			
			menuCreated = true;
		    DontDestroyOnLoad(gameObject);
			_instance = this;

			uiRoot = GetComponent<UIRoot>();	

			GameManager.OnGameStart += OnGameStart;
			GameManager.OnGameEnd += GameOver;
			GameManager.OnShowContinue += ShowContinue;
			GameManager.OnResumeFromContinue += ResumeFromContinue;

		}
		else
		{
			DestroyImmediate(gameObject);
		}
	}
	void Start()
	{
		DisableAll();

		if (GameManager.instance.inGame)
		{			
			DisableProgressBar();
		}

		foreach (Transform t in levelGrid)
		{
			Level l = new Level();
			l.parent = t.gameObject;
			// Each grid cell's second child must hold "Label - score", "Lock" and "Stars";
			// FindChild returns null when one is missing.
			l.score = t.GetChild(1).FindChild("Label - score").GetComponent<UILabel>();
			l.lockSprite = t.GetChild(1).FindChild("Lock").gameObject;

			foreach (Transform s in t.GetChild(1).FindChild("Stars"))
			{
				l.stars.Add(s.GetComponent<UISprite>());
			}
			// Sorted by name so stars[j] is the j-th star lit by PrepareLevelSelection.
			// string.Compare orders by characters, so "Star10" sorts before "Star2" unless names
			// are zero-padded.
			l.stars.Sort((UISprite x, UISprite y) => { return string.Compare(x.name, y.name); });
			levels.Add(l);
		}
		// The same string ordering applies here: "Level10" would come before "Level2" and take a
		// lower level index.
		levels.Sort((Level x, Level y) => { return string.Compare(x.parent.name, y.parent.name); });

		EnterChooseRide();
	}

	/// <summary>
	/// Places the panel's "Content" child one screen width or height off-screen, on the side
	/// opposite the direction, then eases it back to the origin. For "right" it starts at
	/// -Screen.width * pixelSizeAdjustment and moves right. The panel needs a PanelAnimation
	/// component and a "Content" child.
	/// </summary>
	void AnimatePanel(GameObject panel)
	{
		PanelAnimation.AnimationDirections animationDirection = panel.GetComponent<PanelAnimation>().animationDirection;
		Transform animatePanel = panel.transform.FindChild("Content");
		switch (animationDirection)
		{
			case PanelAnimation.AnimationDirections.right:
				animatePanel.localPosition = new Vector3(-Screen.width * uiRoot.pixelSizeAdjustment, 0, 0);
				break;
			case PanelAnimation.AnimationDirections.left:
				animatePanel.localPosition = new Vector3(Screen.width * uiRoot.pixelSizeAdjustment, 0, 0);
				break;
			case PanelAnimation.AnimationDirections.top:
				animatePanel.localPosition = new Vector3(0, Screen.height * uiRoot.pixelSizeAdjustment, 0);
				break;
			case PanelAnimation.AnimationDirections.down:
				animatePanel.localPosition = new Vector3(0, -Screen.height * uiRoot.pixelSizeAdjustment, 0);
				break;
		}

		StartCoroutine(ShowPanelAnimation(animatePanel));
	}
	/// <summary>
	/// Uses RealTime.deltaTime instead of scaled time, so panels still slide in while ShowContinue
	/// has Time.timeScale at 0. SmoothDamp with a 0.15 s smoothing time runs for about one second,
	/// and then the position snaps exactly to zero.
	/// </summary>
	IEnumerator ShowPanelAnimation(Transform panel)
	{
		float time = 0;
		Vector3 refVel = Vector3.zero;
		while (time <= 1)
		{
			panel.localPosition = Vector3.SmoothDamp(panel.localPosition, Vector3.zero, ref refVel, .15f, Mathf.Infinity, RealTime.deltaTime);
			time += RealTime.deltaTime;
			yield return 0;
		}

		panel.localPosition = Vector3.zero;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Back();
		}
	}
	void Back()
	{
		if (backAction != null)
		{
			backAction();
		}	
	}

	/// <summary>
	/// Leaves panelMoreGames, the help pages, the checkpoint timer and the progress bar alone;
	/// their own methods toggle them.
	/// </summary>
	void DisableAll()
	{
		panelChooseMode.SetActive(false);
		panelChooseRide.SetActive(false);
		panelLevels.SetActive(false);
		panelSettings.SetActive(false);
		panelPause.SetActive(false);
		panelSummary.SetActive(false);
		panelSummaryFailed.SetActive(false);
		panelGame.SetActive(false);
		panelTutorial.SetActive(false);
		panelShop.SetActive(false);
		panelUnlockLevel.SetActive(false);
		panelAdNotAvailable.SetActive(false);
		panelContinue.SetActive(false);
		panelBuyContinue.SetActive(false);
		panelFirstSteerSettings.SetActive(false);
		panelVideoAddProtection.SetActive(false);
		panelVideoUnlockCars.SetActive(false);
		panelVideoUnlockLevels.SetActive(false);
	}
	/// <summary>
	/// The first call shows the steering-settings panel and stores the flag, so every later call
	/// shows the mode panel. Escape from either one returns to ride selection.
	/// </summary>
	public void EnterChooseMode()
	{
		if (PlayerPrefsX.GetBool("FirstSettings"))
		{
			DisableAll();
			panelChooseMode.SetActive(true);
			AnimatePanel(panelChooseMode);
			currentMenu = panelChooseMode;
			backAction = EnterChooseRide;
		}
		else
		{
			DisableAll();
			panelFirstSteerSettings.SetActive(true);
			AnimatePanel(panelFirstSteerSettings);
			currentMenu = panelFirstSteerSettings;
			backAction = EnterChooseRide;
			PlayerPrefsX.SetBool("FirstSettings", true);
		}
	}
	public void EnterChooseRide()
	{
		DisableAll();
		panelChooseRide.SetActive(true);
		AnimatePanel(panelChooseRide);
		currentMenu = panelChooseRide;
		// ride selection is the root menu, so Escape there quits the application.
		backAction = Application.Quit;
	}
	public void EnterShop()
	{
		DisableAll();
		panelShop.SetActive(true);
		AnimatePanel(panelShop);
		// currentMenu is left unchanged so LeaveShop returns to the menu underneath. LeaveShop
		// only hides the shop rather than calling DisableAll.
		menuBackAction = backAction;
		backAction = LeaveShop;
	}
	public void LeaveShop()
	{	
		panelShop.SetActive(false);
		currentMenu.SetActive(true);
		AnimatePanel(currentMenu);
		backAction = menuBackAction;
	}
	public void EnterSettings()
	{
		DisableAll();
		panelSettings.SetActive(true);
		AnimatePanel(panelSettings);
		menuBackAction = backAction;
		backAction = LeaveSettings;
	}
	public void LeaveSettings()
	{
		DisableAll();
		currentMenu.SetActive(true);
		AnimatePanel(currentMenu);
		backAction = menuBackAction;
	}
	public void EnterLevels()
	{
		DisableAll();
		// The grid is refreshed before it is shown, so locks and stars match the currently
		// selected car.
		PrepareLevelSelection();
		panelLevels.SetActive(true);
		AnimatePanel(panelLevels);
		currentMenu = panelLevels;
		backAction = BackFromLevels;
	}
	/// <summary>
	/// Decides where Escape or Back from the level grid goes. During a running game it goes to the
	/// pause panel; after the game ends it goes to the win or failed summary. Outside a game it
	/// goes to ride selection (also clearing the multiplayer flag) or to mode selection.
	/// </summary>
	public void BackFromLevels()
	{
		DisableAll();
		if (GameManager.instance.inGame)
		{
			if (!GameManager.instance.gameEnded)
			{
				currentMenu = panelPause;
				panelPause.SetActive(true);
				AnimatePanel(panelPause);
				backAction = Resume;
			}
			else if (GameManager.instance.win)
			{
				currentMenu = panelSummary;
				panelSummary.SetActive(true);
				AnimatePanel(panelSummary);
			}
			else
			{
				currentMenu = panelSummaryFailed;
				panelSummaryFailed.SetActive(true);
				AnimatePanel(panelSummaryFailed);
			}
		}
		else
		{
			if (multiplayerGame)
			{
				EnterChooseRide();
				multiplayerGame = false;
			}
			else
			{
				EnterChooseMode();
			}
		}
	}
	public void SelectLevel()
	{
		backAction = null;
		GameObject selected = UICamera.selectedObject;

		// The clicked grid cell is matched to its Level entry, and the entry's list position
		// becomes the level number.
		int lvl = levels.IndexOf(levels.FirstOrDefault(i => i.parent == selected));

		if (GameManager.instance.levelsUnlocked[GameManager.instance.selectedCar][lvl] == 1)
		{
			GameManager.instance.currentLevel = lvl;
			// In multiplayer only currentLevel is recorded and the game is not started here.
			if (!multiplayerGame)
			{
				panelLevels.SetActive(false);
				GameManager.instance.StartGame();
			}	
		}
		else
		{
			ShowUnlockLevel(lvl);
		}
	}
	/// <summary>
	/// Moves to the next level, or stays on the last one: with 10 levels and currentLevel 9, next
	/// is 9 again. A locked target opens the unlock offer instead of starting.
	/// </summary>
	public void NextLevel()
	{
		int next = 0;
		if (GameManager.instance.currentLevel < GameManager.instance.levels - 1)
		{
			next = GameManager.instance.currentLevel + 1;
		}
		else
		{
			next = GameManager.instance.currentLevel;
		}

		if (GameManager.instance.levelsUnlocked[GameManager.instance.selectedCar][next] == 1)
		{
			GameManager.instance.currentLevel = next;
			DisableAll();
			GameManager.instance.StartGame();		
		}
		else
		{
			ShowUnlockLevel(next);
		}		
	}

	/// <summary>
	/// The label shows the level number while rewardValue stores one less. For level 5 the label
	/// reads "5" and a credited video calls UnlockLevel(4).
	/// </summary>
	void ShowUnlockLevel(int level)
	{
		ShowVideoPanel(RewardType.LEVEL);
		levelsToUnlock.text = level.ToString();
		rewardValue = level-1;
		Debug.Log("buy level");
	}
	public void CloseUnlockLevel()
	{
		panelUnlockLevel.SetActive(false);
		EnterLevels();
	}

	public void UpdateCheckpointAmount(int amount, int totalAmount)
	{
		// Two-digit padding, so (3, 12) shows "03/12".
		checkpointAmount.text = amount.ToString("00") + "/" + totalAmount.ToString("00");
	}

	/// <summary>
	/// Reads the selected car's arrays and covers levels.Count entries, so those arrays need at
	/// least that many. An unlocked cell shows its score and lights the first N stars, where N is
	/// levelStars: 2 of 3 lights stars[0] and stars[1]. A locked cell only shows the lock, and its
	/// score and stars keep their old values.
	/// </summary>
	public void PrepareLevelSelection()
	{
		for (int i = 0; i < levels.Count; i++)
		{
			if (GameManager.instance.levelsUnlocked[GameManager.instance.selectedCar][i] == 1)
			{
				levels[i].lockSprite.SetActive(false);
				levels[i].score.text = GameManager.instance.levelScores[GameManager.instance.selectedCar][i].ToString();
				for (int j = 0; j < levels[i].stars.Count; j++)
				{
					if (GameManager.instance.levelStars[GameManager.instance.selectedCar][i] > j)
					{
						levels[i].stars[j].enabled = true;
					}
					else
					{
						levels[i].stars[j].enabled = false;
					}

				}
			}
			else
			{
				levels[i].lockSprite.SetActive(true);
			}
		}
	}

	public void Pause()
	{
		GameManager.instance.Pause();
		currentMenu = panelPause;
		panelGame.SetActive(false);
		panelPause.SetActive(true);
		AnimatePanel(panelPause);
		// Escape now resumes, and Resume sets it back to Pause, so Escape toggles between the two.
		backAction = Resume;
	}
	public void Resume()
	{
		GameManager.instance.Resume();
		panelPause.SetActive(false);
		panelGame.SetActive(true);
		backAction = Pause;
	}

	public void EndMultiplayerGame()
	{		
		multiplayerGame = false;
		backAction = null;
	}
	public void LoadMainMenu()
	{
		backAction = null;
		GameManager.instance.inGame = false;
		DisableAll();
		EnterChooseRide();
	}
	public void Retry()
	{
		backAction = null;
		// During a running multiplayer game this only clears backAction.
		if (GameManager.instance.inGame && multiplayerGame)
		{
			return;
		}
		DisableAll();
		GameManager.instance.StartGame();
	}

	/// <summary>
	/// Subscribed to GameManager.OnGameEnd. Level 0 shows the tutorial ending whether the run was
	/// won or lost, and multiplayer shows no summary at all.
	/// </summary>
	public void GameOver(bool win)
	{
		DisableAll();
		backAction = null;
		if (GameManager.instance.currentLevel == 0)
		{
			panelTutorial.SetActive(true);
			panelTutorial.GetComponent<TutorialController>().ShowTutorialEnd();
		}
		else if (multiplayerGame)
		{
			return;
		}
		else if (win)
		{
			currentMenu = panelSummary;
			summaryScore.text = GameManager.instance.levelScores[GameManager.instance.selectedCar][GameManager.instance.currentLevel].ToString();
			// mm:ss comes from TimeSpan.Minutes and Seconds, so hours are dropped: 3725 s shows
			// "02:05".
			summaryBestTime.text = System.TimeSpan.FromSeconds(GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel]).Minutes.ToString("00") + ":" + System.TimeSpan.FromSeconds(GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel]).Seconds.ToString("00");
			summaryTime.text = System.TimeSpan.FromSeconds(timer.guiTime).Minutes.ToString("00") + ":" + System.TimeSpan.FromSeconds(timer.guiTime).Seconds.ToString("00");
			summaryTargetTime.text = System.TimeSpan.FromSeconds(GameManager.instance.targetTimes[GameManager.instance.currentLevel]).Minutes.ToString("00") + ":" + System.TimeSpan.FromSeconds(GameManager.instance.targetTimes[GameManager.instance.currentLevel]).Seconds.ToString("00");
			summaryLevel.text = "MISSION " + GameManager.instance.currentLevel;
			foreach (UISprite summaryStar in summaryStars)
			{
				summaryStar.enabled = true;
			}
			// Every star is lit, then stars from index timer.score onward are turned off. A score
			// of 2 with 3 stars leaves two lit, and a score of 3 or more leaves all of them lit.
			for (int i = timer.score; i < summaryStars.Length; i++)
			{
				summaryStars[i].enabled = false;
			}
			panelSummary.SetActive(true);	
			AnimatePanel(panelSummary);	
		}
		else
		{
			currentMenu = panelSummaryFailed;
			summaryFailedBestTime.text = System.TimeSpan.FromSeconds(GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel]).Minutes.ToString("00") + ":" + System.TimeSpan.FromSeconds(GameManager.instance.levelTimes[GameManager.instance.selectedCar][GameManager.instance.currentLevel]).Seconds.ToString("00");
			summaryFailedTargetTime.text = System.TimeSpan.FromSeconds(GameManager.instance.targetTimes[GameManager.instance.currentLevel]).Minutes.ToString("00") + ":" + System.TimeSpan.FromSeconds(GameManager.instance.targetTimes[GameManager.instance.currentLevel]).Seconds.ToString("00");
			summaryFailedLevel.text = "MISSION " + GameManager.instance.currentLevel;
			panelSummaryFailed.SetActive(true);
			AnimatePanel(panelSummaryFailed);
		}
	}

	void ShowLevel()
	{
		if (GameManager.instance.currentLevel == 0)
		{
			bigLevel.transform.parent.gameObject.SetActive(false);
			smallLevel.text = "Tutorial";
		}
		else
		{
			bigLevel.transform.parent.gameObject.SetActive(true);
			smallLevel.text = "LEVEL " + GameManager.instance.currentLevel.ToString("00");
			bigLevel.text = "LEVEL " + GameManager.instance.currentLevel.ToString("00");
			// Invoke finds DelayedLevelHide by name, so renaming that method stops the banner from
			// hiding and raises no compile error.
			Invoke("DelayedLevelHide", 2.5f);
		}
		
	}
	void DelayedLevelHide()
	{
		bigLevel.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Subscribed to GameManager.OnGameStart. It resets the checkpoint timer to hidden and full,
	/// and makes Escape pause the game.
	/// </summary>
	void OnGameStart()
	{
		DisableAll();
		checkpointTimer.SetActive(false);
		checkpointTimerAmount.fillAmount = 1;
		ShowLevel();
		
		backAction = Pause;
		panelGame.SetActive(true);

		if (GameManager.instance.currentLevel == 0)
		{
			panelTutorial.SetActive(true);
		}

		DisableProgressBar();
	}

	public void ShowCheckpointTimer()
	{
		checkpointTimer.SetActive(true);
	}
	public void HideCheckpointTimer()
	{
		checkpointTimer.SetActive(false);
	}
	/// <summary>
	/// amount is a fill fraction from 0 to 1 for the sprite.
	/// </summary>
	public void UpdateCheckPointTimer(float amount)
	{
		checkpointTimerAmount.fillAmount = amount;
	}



	public void RestorePruchases()
	{

		ShopController.instance.RestorePurchases();
	}

	/// <summary>
	/// Opens on top of the current screen after hiding the buy and unlock panels.
	/// CloseVideoNotAvailable reopens whichever of them adForContinue points to.
	/// </summary>
	public void VideoNotAvailable(bool continueAd = false)
	{
		adForContinue = continueAd;
		panelAdNotAvailable.SetActive(true);
		panelBuyContinue.SetActive(false);
		panelUnlockLevel.SetActive(false);
		backAction = CloseVideoNotAvailable;
	}

	public void CloseVideoNotAvailable()
	{
		panelAdNotAvailable.SetActive(false);
		if (adForContinue)
		{
			backAction = CloseBuyProtections;
			panelBuyContinue.SetActive(true);
		}
		else
		{
			backAction = CloseUnlockLevel;
			panelUnlockLevel.SetActive(true);
		}
		adForContinue = false;
	}

	public void ShowMoreGames()
	{
		panelMoreGames.SetActive(true);
	}

	public void CloseMoreGames()
	{
		panelMoreGames.SetActive(false);
	}

	public void SharingReplay()
	{

	}

	public void ShowReplay()
	{
	}

	/// <summary>
	/// Subscribed to GameManager.OnShowContinue. It freezes the game with timeScale 0 and mutes the
	/// vehicle. A protection count of -1, or a bought protection, is shown as "unlimited".
	/// </summary>
	public void ShowContinue()
	{
		backAction = null;
		VehicleManager.instance.currentVehicle.SoundOff();
		Time.timeScale = 0;
		protectionsFromGameModeLabel.text = GameManager.instance.crashProtectionsFromMode == -1
												|| GameManager.instance.crashProtectionBought ? "unlimited" :
												GameManager.instance.crashProtectionsFromMode.ToString();
		panelGame.SetActive(false);
		// Baby mode and bought protection skip the prompt and resume at once.
		if(GameManager.instance.selectedMode == GameManager.GameModes.baby ||
			GameManager.instance.crashProtectionBought)
		{
			GameManager.instance.ResumeFromContinue();
			return;
		}
		// With no protections left, the video offer for one protection appears instead of the
		// continue panel.
		if(GameManager.instance.crashProtectionsFromMode == 0)
		{
			ShowVideoPanel(RewardType.PROTECTIONS);
		}
		else
		{
			panelContinue.SetActive(true);
			AnimatePanel(panelContinue);
		}
	}
	public void CancelContinue()
	{
		GameManager.instance.GameOver(false);
	}
	public void UseContinue()
	{
		if (GameManager.instance.selectedMode == GameManager.GameModes.baby
			|| GameManager.instance.crashProtectionBought)
		{
			GameManager.instance.ResumeFromContinue();
		}
		else if(GameManager.instance.crashProtectionsFromMode > 0)
		{

			// Spends one protection and stores the new count under "ProtectionFromMode" plus the
			// mode's enum name, for example "ProtectionFromModebaby".
			GameManager.instance.crashProtectionsFromMode--;
			PlayerPrefs.SetInt("ProtectionFromMode" + GameManager.instance.selectedMode,
							   GameManager.instance.crashProtectionsFromMode);
			GameManager.instance.ResumeFromContinue();
		}
		else if (GameManager.instance.crashProtectionBought)
		{
			GameManager.instance.ResumeFromContinue();
		}
		else
		{
			ShowBuyProtections();
		}
	}
	void ShowBuyProtections()
	{
		ShowVideoPanel(RewardType.PROTECTIONS);
	}
	public void CloseBuyProtections()
	{
		backAction = null;
		panelBuyContinue.SetActive(false);
		panelContinue.SetActive(true);
		AnimatePanel(panelContinue);
	}
	public void ShowAdForContinue()
	{

	}
	/// <summary>
	/// Subscribed to GameManager.OnResumeFromContinue. It stops the vehicle before resuming it,
	/// restores timeScale 1 and hands Escape back to Pause.
	/// </summary>
	public void ResumeFromContinue()
	{
		VehicleManager.instance.currentVehicle.Stop();
		VehicleManager.instance.currentVehicle.ResumeFromContinue();
		Time.timeScale = 1;
		panelContinue.SetActive(false);
		panelBuyContinue.SetActive(false);
		panelGame.SetActive(true);
		VehicleManager.instance.currentVehicle.SoundOn();
		backAction = Pause;
	}


	public void OpenHelp()
	{
		backAction = CloseHelp;
		panelPause.SetActive(false);
		helpIdx = 0;
		panelsHelp[helpIdx].SetActive(true);
		AnimatePanel(panelsHelp[helpIdx]);
	}
	public void HelpNextPage()
	{
		panelsHelp[helpIdx].SetActive(false);
		// Wraps around: with 3 pages, Next from page 2 goes to page 0.
		helpIdx = (helpIdx == panelsHelp.Length - 1) ? 0 : helpIdx + 1;
		panelsHelp[helpIdx].SetActive(true);
		AnimatePanel(panelsHelp[helpIdx]);
	}
	public void HelpPreviousPage()
	{
		panelsHelp[helpIdx].SetActive(false);
		// Previous from page 0 goes to the last page.
		helpIdx = (helpIdx == 0) ? panelsHelp.Length - 1 : helpIdx - 1;
		panelsHelp[helpIdx].SetActive(true);
		AnimatePanel(panelsHelp[helpIdx]);
	}
	public void CloseHelp()
	{
		panelsHelp[helpIdx].SetActive(false);
		panelPause.SetActive(true);
		AnimatePanel(panelPause);
		backAction = Resume;
	}

	public void SensitivityUp()
	{
		// Sensitivity is kept within 0 to 10 inclusive.
		if (GameManager.instance.settings.sensitivity < 10)
		{
			GameManager.instance.settings.sensitivity++;
			UpdateSensitivityGrid();
		}
	}
	public void SensitivityDown()
	{
		if (GameManager.instance.settings.sensitivity > 0)
		{
			GameManager.instance.settings.sensitivity--;
			UpdateSensitivityGrid();
		}
	}
	void UpdateSensitivityGrid()
	{
	}

	public void UpdateProgressBar(float level, float currentSpeed, bool engineOn)
	{
		progressBar.SetActive(true);
		
		progressBarValue.fillAmount = level;
		// level is a 0–1 fraction and the percentage is truncated, so 0.876 shows "87%".
		parkingAcc.text = ((int)(level * 100)) + "%";
		if (engineOn)
		{
			parkingEngineWarning.enabled = true;
		}
		else
		{
			parkingEngineWarning.enabled = false;
		}
	}
	

	public void DisableProgressBar()
	{
		progressBar.SetActive(false);
	}

	public void UpdateRank(int rank)
	{
		foreach (UILabel l in worldRanks)
		{
			// Every rank label gets the same value.
			l.text = rank.ToString();
		}
	}
	public void OpenLeaderboards()
	{
	}
	public void SelectMultiplayerGame()
	{
	}

	/// <summary>
	/// Subscribes to the rewarded-video events and starts the video service; OnDisable removes the
	/// same handlers.
	/// </summary>
	void OnEnable()
	{
		Debug.Log("OnEnable");

		RewardedVideo.onRVInitSuccess += RVInitSuccess;
		RewardedVideo.onRVInitFail += RVInitFail;
		RewardedVideo.onRVShowFailEvent += HandleonRVShowFailEvent;
		RewardedVideo.onRVNoMoreOffers += RVNoMoreOffersEvent;
		RewardedVideo.onRVAdCredited += RVAdCredited;
		RewardedVideo.onRVAdDidClose += RVDidClose;
		RewardedVideo.Start();
	}

	void HandleonRVShowFailEvent(string obj)
	{
		new MobileNativeMessage("NOT AVAILABLE", "Sorry, there are no videos to view in your location.");
	}

	void OnDisable()
	{
		RewardedVideo.onRVInitSuccess -= RVInitSuccess;
		RewardedVideo.onRVInitFail -= RVInitFail;
		RewardedVideo.onRVShowFailEvent -= HandleonRVShowFailEvent;
		RewardedVideo.onRVNoMoreOffers -= RVNoMoreOffersEvent;
		RewardedVideo.onRVAdCredited -= RVAdCredited;
		RewardedVideo.onRVAdDidClose -= RVDidClose;
	}

	void RVInitSuccess(Dictionary<string, object> dict)
	{
		Debug.Log("RVInitSuccess");
	}

	void RVInitFail(string description)
	{
		Debug.Log("RVInitFail " + description);
	}

	void RVNoMoreOffersEvent()
	{
		Debug.Log("RVNoMoreOffers");
	}

	/// <summary>
	/// The credit count is only logged; RewardVideos grants the reward chosen by currentRewardType.
	/// </summary>
	void RVAdCredited(int credits)
	{
		Debug.Log("Rewarded the user with " + credits + " Credits");
		RewardVideos();
	}

	void RVDidClose()
	{
	}

	public void CloseVideoPanels()
	{
		panelVideoUnlockCars.SetActive(false);
		panelVideoAddProtection.SetActive(false);
		panelVideoUnlockLevels.SetActive(false);

		// Closing the protection offer with none left and none bought ends the run as a loss.
		// Closing a level offer refreshes the grid in case a level was unlocked.
		if (currentRewardType == RewardType.PROTECTIONS 
			&& GameManager.instance.crashProtectionsFromMode == 0 && !GameManager.instance.crashProtectionBought)
		{
			CancelContinue();
		}
		if (currentRewardType == RewardType.LEVEL)
		{
			PrepareLevelSelection();
		}
	}

	public void PlayVideo()
	{
		StopCountClock();
		RewardedVideo.ShowVideo();
	}

	/// <summary>
	/// LEVEL and CAR open a shop prompt through ShopButtons, while PROTECTIONS opens the video
	/// panel with a reward of one. For LEVEL, ShowUnlockLevel sets rewardValue after this call
	/// returns.
	/// </summary>
	public void ShowVideoPanel(RewardType type)
	{
		currentRewardType = type;
		switch(type)
		{		
			case RewardType.CAR:
				{				
					new ShopButtons() { product = PluginsConfiguration.ShopItems.unlockCar }.PromtProduct();
					break;
				}
			case RewardType.LEVEL:
				{
					new ShopButtons() { product = PluginsConfiguration.ShopItems.unlockLevel }.PromtProduct();
					break;
				}
			case RewardType.PROTECTIONS:
				{
					panelVideoAddProtection.SetActive(true);
					rewardValue = 1;
					break;
				}
		}
	}

	void RewardVideos()
	{
		switch(currentRewardType)
		{
			case RewardType.LEVEL:
				{
					GameManager.instance.UnlockLevel(rewardValue);
					// When the grid is closed (the offer came from NextLevel on a summary),
					// NextLevel runs again and now starts the unlocked level.
					if (!panelLevels.activeSelf)
					{
						NextLevel();
					}
					panelVideoUnlockLevels.SetActive(false);
					PrepareLevelSelection();
					break;
				}
			case RewardType.CAR:
				{
					GameManager.instance.unlockedCars[rewardValue] = 1;
					// Saves the whole unlocked-cars array so the unlock persists.
					PlayerPrefsX.SetIntArray("UnlockedCars", GameManager.instance.unlockedCars);
					panelVideoUnlockCars.SetActive(false);
					break;
				}
			case RewardType.PROTECTIONS:
				{
					GameManager.instance.crashProtectionsFromMode += rewardValue;
					// The label, the saved count and the reopened continue panel all reflect the
					// added protection, so UseContinue can then spend it.
					protectionsFromGameModeLabel.text = GameManager.instance.crashProtectionsFromMode == -1
														   || GameManager.instance.crashProtectionBought ? "unlimited" :
															   GameManager.instance.crashProtectionsFromMode.ToString();
					PlayerPrefs.SetInt("ProtectionFromMode" + GameManager.instance.selectedMode, GameManager.instance.crashProtectionsFromMode);
					panelVideoAddProtection.SetActive(false);
					panelContinue.SetActive(true);
					break;
				}
		}
	}

	/// <summary>
	/// Only while the protection panel is open, the object named "Clock" is found and sent
	/// "StopCount" so its countdown halts during the video.
	/// </summary>
	public void StopCountClock()
	{
		if (GUIController.instance.panelVideoAddProtection.activeSelf)
		{
			GameObject clock = GameObject.Find("Clock");
			clock.SendMessage("StopCount");
		}
	}
	
}
