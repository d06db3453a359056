/*
 * Runs one round of a missile game and the screens around it. The start button calls
 * startGameAsStatus, which picks a fresh run, the next stage or the first game from
 * curGameMissileStatus. The control button's down and up calls then move that status through
 * launch, climb, clockwise turn and steering thrust, and each move is forwarded to
 * MissileController. Update checks three points on the missile against the target and the map. A
 * hit or crash ends the stage, and two seconds later the title animation and start button return.
 * The best level, stage play count and how-to-play opt-out persist in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainController : MonoBehaviour
{
	public BackgroundDrawer backgroundDrawer;
	public MissileController missileController;
	public TargetController targetController;
	public FlameController flameController;
	public AudioSource fireSound;
	public AudioSource explodeSound;
	public AudioSource clickSound;
	public GameObject startButton;
	public GameObject titleTextImage;
	public GameObject titleMissileImage;
	public GameObject gameOverText;
	public GameObject accomplishedText;
	public GameObject bestLevelPanel;
	public GameObject levelText;
	public GameObject levelPanel;
	public GameObject watchAdsPanel;
	public GameObject howToPlayPanel;

	/// <summary>
	/// Both displayers need a panel and must have their sprites loaded in Start before the first
	/// update*Text call.
	/// </summary>
	private StringDisplayer bestLevelDisplayer;
	private StringDisplayer levelDisplayer;
	/// <summary>
	/// Read by the start button and by both control-button handlers. Only those handlers,
	/// handleNextStage, handleGameOver and startGame change it.
	/// </summary>
	private GameMissileStatus curGameMissileStatus;

	private int currentLevel = 1;
	/// <summary>
	/// Read and written straight through PlayerPrefs on each access, so the value survives restarts
	/// and defaults to 0 when nothing has been stored.
	/// </summary>
	public int bestLevel
	{
		get
		{
			return PlayerPrefs.GetInt(bestLevelKey, 0);
		}
		set
		{
			PlayerPrefs.SetInt(bestLevelKey, value);
		}
	}
	private const string bestLevelKey = "blk";

	/// <summary>
	/// Incremented once per startGame and reset to 0 only after a rewarded video completes. The ad
	/// offer appears once it exceeds maxStagePlayWithoutAdsCount.
	/// </summary>
	public int stagePlayCount
	{
		get
		{
			return PlayerPrefs.GetInt(stagePlayCountKey, 0);
		}
		set
		{
			PlayerPrefs.SetInt(stagePlayCountKey, value);
		}
	}
	private const string stagePlayCountKey = "spck";
	private readonly int maxStagePlayWithoutAdsCount = 20;

	/// <summary>
	/// Stored as 1 or 0 because PlayerPrefs has no bool type. Any stored value other than 1 reads
	/// as false.
	/// </summary>
	public bool isHowToPlayNoMore
	{
		get
		{
			return (PlayerPrefs.GetInt(isHowToPlayNoMoreKey, 0) == 1);
		}
		set
		{
			PlayerPrefs.SetInt(isHowToPlayNoMoreKey, (value)?(1):(0));
		}
	}
	private const string isHowToPlayNoMoreKey = "ihtpnmk";

	void Start()
	{
		// Seeds Unity's generator from the clock so maps and title wobble differ between launches.
		Random.InitState((int)System.DateTime.Now.Ticks);
		// A stage is drawn before the first click, so the first startGameAsStatus call can start
		// play without redrawing.
		drawNewStage();
		showTitleImageAnimation();
		bestLevelDisplayer = new StringDisplayer(bestLevelPanel);
		bestLevelDisplayer.loadCharImages(0);
		updateBestLevelText();
		levelDisplayer = new StringDisplayer(levelPanel);
		levelDisplayer.loadCharImages(1);
		AdvertisementController.initAdvertisement("GAME_ID_PLACEHOLDER_1", "GAME_ID_PLACEHOLDER_2");
	}

	void Update()
	{
		// Detect Collision
		if ( missileController.hasLaunched )
		{
			// Each frame, the missile's top, center and bottom points are tested. A target hit is
			// checked first, so touching the target and a wall on the same frame counts as
			// success.
			if ( targetController.isThisPointCollide( missileController.curTopPosX, missileController.curTopPosY )
				|| targetController.isThisPointCollide( missileController.curPosX, missileController.curPosY )
				|| targetController.isThisPointCollide( missileController.curBottomPosX, missileController.curBottomPosY ) )
			{
				missileController.explodeMissile();
				missileController.setPropellingOff();
				targetController.explodeTarget();
				explodeSound.Play();
				handleNextStage();
			}
			else if ( backgroundDrawer.isThisPointCollide( missileController.curTopPosX, missileController.curTopPosY )
				|| backgroundDrawer.isThisPointCollide( missileController.curPosX, missileController.curPosY )
				|| backgroundDrawer.isThisPointCollide( missileController.curBottomPosX, missileController.curBottomPosY ) )
			{
				missileController.explodeMissile();
				missileController.setPropellingOff();
				explodeSound.Play();
				handleGameOver();
			}
			else
			{
				// Nothing to do
			}
		}
	}
	
	private void updateBestLevelText()
	{
		bestLevelDisplayer.displayIntNumber( this.bestLevel, 30f, TextDirection.right );
	}

	private void updateCurrentLevelText()
	{
		levelDisplayer.displayIntNumber( this.currentLevel, 30f, TextDirection.right );
	}

	private void handleNextStage()
	{
		// Clearing hasLaunched stops this collision check and the missile's own physics, so the
		// explosion does not trigger twice.
		missileController.hasLaunched = false;
		curGameMissileStatus = GameMissileStatus.WaitNext;
		accomplishedText.SetActive( true );

		// Show start button after 2 seconds delay
		TimerController.setTimeout( 2f, false, delegate ()
		{
			showTitleImageAnimation();
			activateStartButton();
		});
	}

	private void handleGameOver()
	{
		// The best level is updated only on game over. Its text is refreshed later, in
		// startNewGame.
		if ( currentLevel > bestLevel )
		{
			bestLevel = currentLevel;
		}

		missileController.hasLaunched = false;
		curGameMissileStatus = GameMissileStatus.GameOver;
		gameOverText.SetActive( true );

		// Show start button after 2 seconds delay
		TimerController.setTimeout( 2f, false, delegate ()
		{
			showTitleImageAnimation();
			activateStartButton();
		});
	}

	private void activateStartButton()
	{
		// The ad offer needs both more than 20 stage plays and a ready video. Otherwise the panel
		// is hidden so an earlier offer does not linger.
		if ( maxStagePlayWithoutAdsCount < stagePlayCount
			&& AdvertisementController.isVideoReady() )
		{
			watchAdsPanel.SetActive( true );
		}
		else
		{
			watchAdsPanel.SetActive( false );
		}
		
		startButton.SetActive( true );
	}

	/// <summary>
	/// Ids of the two repeating title timers. -1 means no timer is running, which lets
	/// stopTitleImageAnimation be called safely when nothing was started.
	/// </summary>
	private int showTitleImageTimer = -1;
	private int showTitleFlameTimer = -1;

	private void showTitleImageAnimation()
	{
		titleTextImage.SetActive( true );
		titleMissileImage.SetActive( true );

		// Tilts the title missile by a random -20 to +20 degrees from its current angle, over 1
		// second.
		titleMissileImage.GetComponent< TransformController >().setRotation(
			titleMissileImage.GetComponent< TransformController >().getAngle() +
			(Random.Range( -20f, 20f )) % 360f,
			1f);

		showTitleImageTimer = TimerController.setTimeout( 1f, true, delegate ()
		{
			titleMissileImage.GetComponent< TransformController >().setRotation(
				titleMissileImage.GetComponent< TransformController >().getAngle() +
				(Random.Range( -20f, 20f )) % 360f,
				1f);
		});

		// Every 0.1 s, places a flame 100 units from the missile image along angle minus 90
		// degrees. For an angle of 0 the flame angle is -90, so the flame sits at (x, y-100).
		showTitleFlameTimer = TimerController.setTimeout( 0.1f, true, delegate ()
		{
			float missileAngle = titleMissileImage.GetComponent< TransformController >() .getAngle();
			Vector2 missilePoint = titleMissileImage.GetComponent< TransformController >() .getPosition();

			float flameAngle = missileAngle - 90f;
			float radian = Mathf.Deg2Rad * flameAngle;
			float flameX = missilePoint.x + 100 * Mathf.Cos( radian );
			float flameY = missilePoint.y + 100 * Mathf.Sin( radian );

			flameController.showPropellingFlame( flameX, flameY, 100f, flameAngle );
		});
	}

	private void stopTitleImageAnimation()
	{
		if ( showTitleImageTimer != -1 )
		{
			TimerController.clearTimeout( showTitleImageTimer );
			showTitleImageTimer  = -1;
		}
		if ( showTitleFlameTimer != -1 )
		{
			TimerController.clearTimeout( showTitleFlameTimer );
			showTitleFlameTimer  = -1;
		}
		
		titleTextImage.SetActive( false );
		titleMissileImage.SetActive( false );
		flameController.clearFlames();
	}

	/// <summary>
	/// Resets to level 1 and refreshes the best-level text, which may have just been raised by
	/// handleGameOver.
	/// </summary>
	private void startNewGame()
	{
		updateBestLevelText();
		currentLevel = 1;
		gameOverText.SetActive( false );

		drawNewStage();
		startGame();
	}

	private void startNextStage()
	{
		currentLevel++;
		accomplishedText.SetActive( false );

		drawNewStage();
		startGame();
	}

	/// <summary>
	/// The status is set to Stop last, so the next control press launches the missile.
	/// </summary>
	private void startGame()
	{
		stagePlayCount++;
		updateCurrentLevelText();
		stopTitleImageAnimation();
		startButton.SetActive( false );
		curGameMissileStatus = GameMissileStatus.Stop;
	}

	private void drawNewStage()
	{
		// The explosion coroutine from the last stage is stopped first. Otherwise its end would
		// deactivate the missile that initMissile is about to reactivate.
		missileController.stopFlame();
		targetController.stopFlame();
		flameController.clearFlames();

		// drawRandomMap returns at least two row indices: index 0 is the missile's row and index 1
		// is the target's row.
		List<int> blockCoordPos = backgroundDrawer.drawRandomMap();
		int missileLineIndex = blockCoordPos[0];
		int targetLineIndex = blockCoordPos[1];

		// missile, target posY
		targetLineIndex += Random.Range( 0, 16 - targetLineIndex );

		// Rows are 40 units apart from -500. For example, missile row 3 gives y = 120 - 500 + 65 =
		// -315, and x is fixed at -440.
		missileController.initMissile( -500f + 60f, missileLineIndex * 40f - 500f + 65f );
		targetController.initTarget( 50f, 440f, targetLineIndex * 40f - 500f + 75f );
	}

	public void startButtonClicked()
	{
		clickSound.Play();
		
		// The conditions are checked again because the count or video readiness may have changed
		// since the panel was shown. The game starts whether the video finishes or fails, but only
		// a finished video resets the count.
		if ( watchAdsPanel.activeSelf
			&& maxStagePlayWithoutAdsCount < stagePlayCount
			&& AdvertisementController.isVideoReady() )
		
		{
			AdvertisementController.showVideo( delegate ()
			{
				stagePlayCount = 0;
				startGameAsStatus();
			} ,
			delegate ( string reason )
			{
				startGameAsStatus();
			});
		}
		else
		{
			startGameAsStatus();
		}
	}

	private void startGameAsStatus()
	{
		// Main starts play on the stage drawn in Start, GameOver restarts from level 1, and
		// WaitNext advances one level. Any other status, such as an active flight, ignores the
		// click.
		switch (curGameMissileStatus)
		{
			case GameMissileStatus.Main:
			{
				levelText.SetActive( true );
				showHowToPlay();
				startGame();
				break;
			}
			case GameMissileStatus.GameOver:
			{	
				showHowToPlay();
				startNewGame();
				break;
			}
			case GameMissileStatus.WaitNext:
			{
				startNextStage();
				break;
			}
			default:
			{
				break;
			}
		}
	}
	
	private void showHowToPlay()
	{
		if ( !isHowToPlayNoMore )
		{
			howToPlayPanel.SetActive( true );
		}
	}

	/// <summary>
	/// Each press moves one step: the first launches with thrust, the second begins a clockwise
	/// turn, the third thrusts along the new heading, and later presses only thrust again.
	/// </summary>
	public void controlButtonDown()
	{
		switch (curGameMissileStatus)
		{
			case GameMissileStatus.Stop:
			{
				fireSound.Play();
				missileController.hasLaunched = true;
				curGameMissileStatus = GameMissileStatus.Rising;
				missileController.setPropellingOn();
				break;
			}
			case GameMissileStatus.Rising:
			{
				curGameMissileStatus = GameMissileStatus.Rotating;
				missileController.setRotationStatus(RotationDirection.Clockwise);
				break;
			}
			case GameMissileStatus.Rotating:
			{
				fireSound.Play();
				curGameMissileStatus = GameMissileStatus.Flying;
				missileController.setPropellingOn();
				break;
			}
			case GameMissileStatus.Flying:
			{
				fireSound.Play();
				missileController.setPropellingOn();
				break;
			}
			default:
			{
				break;
			}
		}
	}

	/// <summary>
	/// Releasing ends whatever the current press began: thrust in Rising and Flying, rotation in
	/// Rotating. The status itself stays unchanged until the next press.
	/// </summary>
	public void controlButtonUp()
	{
		switch (curGameMissileStatus)
		{
			case GameMissileStatus.Rising:
			{
				missileController.setPropellingOff();
				break;
			}
			case GameMissileStatus.Rotating:
			{
				missileController.setRotationStatus(RotationDirection.None);
				break;
			}
			case GameMissileStatus.Flying:
			{
				missileController.setPropellingOff();
				break;
			}
			default:
			{
				break;
			}
		}
	}

	public void howToPlayOKBtnClicked()
	{
		howToPlayPanel.SetActive( false );
	}

	public void howToPlayNoMoreBtnClicked()
	{
		isHowToPlayNoMore = true;
		howToPlayPanel.SetActive( false );
	}
}
