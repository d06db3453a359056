/*
 * Drives the game as a player would: builds the scene that examples/Play builds, presses its
 * controls through MainController and checks what shows, such as which panels are active, the
 * digits that Play.readNumber reads, the missile's place and heading, and how many flames are lit.
 * Engine objects, stored preferences, the ad stub and TimerController's timers are all static and
 * shared, so the constructor resets each of them before every test. A scene's Start methods run
 * only when its first frame runs, so each test runs a frame through launch or startStage before it
 * presses anything.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary>
/// One test a job, through the scene that examples/Play builds, read from what shows on screen.
/// </summary>
public class GameTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so this runs before every test.
	/// </summary>
	public GameTests()
	{
		// Stored preferences go to a folder of the tests' own, cleared for each test.
		Environment.SetEnvironmentVariable( "XDG_DATA_HOME", Path.Combine( Path.GetTempPath(), "game-tests" ) );
		// PlayerPrefs works out its folder on every call, so this clears the tests' folder only
		// because the variable is already set.
		PlayerPrefs.DeleteAll();
		// With this false, the ad stub reports no video ready until something calls Initialize.
		Advertisement.isInitialized = false;
		// A test may set Skipped; this puts it back to Finished.
		Advertisement.resultToShow = ShowResult.Finished;
		// Timers are static and outlive a scene, as in the engine; an earlier scene's are dropped.
		( (IDictionary)typeof( TimerController ).GetField( "timeoutDic", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null ) ).Clear();
	}

	/// <summary>
	/// 1/60 s rounds to exactly one frame, enough for each behaviour's Start to run once.
	/// </summary>
	private static MainController launch()
	{
		MainController main = Play.buildScene();
		Play.runFor( 1f / 60f );
		return main;
	}

	/// <summary>
	/// Unlike Play.Main, this presses start without checking that the button is showing.
	/// </summary>
	private static MainController startStage()
	{
		MainController main = launch();
		main.startButtonClicked();
		return main;
	}

	/// <summary>
	/// Adds 90 to the rotation so that an unturned missile reads 90, straight up; a z of 300 reads
	/// (300 + 90) % 360 = 30.
	/// </summary>
	private static float heading(MissileController missile)
	{
		return ( missile.transform.localRotation.eulerAngles.z + 90f ) % 360f;
	}

	/// <summary>
	/// Spent flames stay children of the flame object but are hidden, so only lit puffs are
	/// counted.
	/// </summary>
	private static int shownFlames(MainController main)
	{
		int count = 0;
		foreach ( Transform flame in main.flameController.transform )
		{
			if ( flame.gameObject.activeSelf ) count++;
		}
		return count;
	}

	// Sets the target on the missile's way up and launches into it.
	private static void launchIntoTarget(MainController main)
	{
		MissileController missile = main.missileController;
		main.targetController.initTarget( 50f, missile.curPosX, missile.curPosY + 60f );
		main.controlButtonDown();
		// Half a second is 30 frames.
		Play.runFor( 0.5f );
	}

	// A short thrust, after which the missile falls back onto its pad; runs until the start button is back.
	private static void crashOntoPad(MainController main)
	{
		// The thrust lasts 6 frames, then 180 frames pass with the button up.
		main.controlButtonDown();
		Play.runFor( 0.1f );
		main.controlButtonUp();
		Play.runFor( 3f );
	}

	[Fact]
	public void launchShowsTitleBestLevelAndClearStart()
	{
		MainController main = Play.buildScene();
		// Set before any frame runs.
		main.bestLevel = 7;
		// 72 frames, enough for several title puffs.
		Play.runFor( 1.2f );

		Assert.True( main.titleTextImage.activeSelf && main.startButton.activeSelf );
		Assert.False( main.levelText.activeSelf || main.howToPlayPanel.activeSelf || main.watchAdsPanel.activeSelf );
		Assert.Equal( "7", Play.readNumber( main.bestLevelPanel ) );
		Assert.NotEqual( 0f, main.titleMissileImage.GetComponent< TransformController >().getAngle() );
		// A title puff every 0.1 s, each gone after at most 0.3 s.
		Assert.InRange( shownFlames( main ), 1, 4 );
		Assert.True( AdvertisementController.isVideoReady() );

		MissileController missile = main.missileController;
		BackgroundDrawer cave = main.backgroundDrawer;
		Assert.False( cave.isThisPointCollide( missile.curTopPosX, missile.curTopPosY )
			|| cave.isThisPointCollide( missile.curPosX, missile.curPosY )
			|| cave.isThisPointCollide( missile.curBottomPosX, missile.curBottomPosY ) );
		// A point 15 units below the missile's base is wall; with the check above, this means the
		// missile rests on its pad.
		Assert.True( cave.isThisPointCollide( missile.curBottomPosX, missile.curBottomPosY - 15f ) );
		Assert.True( main.targetController.gameObject.activeSelf );
	}

	[Fact]
	public void startShowsLevelOneAndHowToPlayAndIgnoresPressesWhilePlaying()
	{
		MainController main = startStage();

		Assert.Equal( "1", Play.readNumber( main.levelPanel ) );
		Assert.True( main.levelText.activeSelf && main.howToPlayPanel.activeSelf );
		Assert.False( main.titleTextImage.activeSelf || main.startButton.activeSelf );

		// A second press during play changes neither the level nor the play count.
		main.startButtonClicked();
		Assert.Equal( "1", Play.readNumber( main.levelPanel ) );
		Assert.Equal( 1, main.stagePlayCount );
	}

	[Fact]
	public void controlLaunchesTurnsClockwiseThenThrustsAlongHeading()
	{
		MainController main = startStage();
		MissileController missile = main.missileController;
		float startY = missile.curPosY;

		main.controlButtonDown();
		Play.runFor( 0.5f );
		main.controlButtonUp();
		Assert.True( missile.curPosY > startY + 30f );
		// The last argument is a precision in decimal places, not a tolerance.
		Assert.Equal( 90f, heading( missile ), 1 );
		Assert.True( shownFlames( main ) > 0 );

		main.controlButtonDown();
		Play.runFor( 0.3f );
		main.controlButtonUp();
		// Holding the button for 18 more frames turned the heading from 90 down to 30.
		Assert.Equal( 30f, heading( missile ), 1 );

		float x = missile.curPosX;
		main.controlButtonDown();
		Play.runFor( 0.3f );
		Assert.True( missile.curPosX > x + 10f );

		// From 30 degrees the short way up is counter-clockwise.
		missile.setUpRotation();
		Play.runFor( 0.1f );
		Assert.True( heading( missile ) > 30f );
		Assert.True( missile.hasLaunched );
	}

	[Fact]
	public void hittingTheTargetAccomplishesAndStartGoesToNextStage()
	{
		MainController main = startStage();
		launchIntoTarget( main );

		Assert.True( main.accomplishedText.activeSelf );
		Assert.False( main.gameOverText.activeSelf || main.missileController.hasLaunched );
		Assert.True( shownFlames( main ) > 0 );
		Assert.False( main.startButton.activeSelf );

		Play.runFor( 2f );
		Assert.True( main.startButton.activeSelf && main.titleTextImage.activeSelf );
		main.startButtonClicked();
		Play.runFor( 0.5f );

		Assert.Equal( "2", Play.readNumber( main.levelPanel ) );
		Assert.False( main.accomplishedText.activeSelf );
		Assert.Equal( 0, shownFlames( main ) );
		Assert.True( main.missileController.gameObject.activeSelf && main.targetController.gameObject.activeSelf );
	}

	[Fact]
	public void crashEndsInGameOverSavesBestLevelAndStartsAnew()
	{
		MainController main = startStage();
		launchIntoTarget( main );
		Play.runFor( 2f );
		main.startButtonClicked();
		crashOntoPad( main );

		Assert.True( main.gameOverText.activeSelf && main.startButton.activeSelf );
		Assert.Equal( 2, main.bestLevel );
		main.startButtonClicked();
		Assert.Equal( "1", Play.readNumber( main.levelPanel ) );
		Assert.Equal( "2", Play.readNumber( main.bestLevelPanel ) );
		Assert.False( main.gameOverText.activeSelf );

		// A new scene reads the best level back from the preferences file, which clearing the
		// scene leaves in place.
		Assert.Equal( "2", Play.readNumber( launch().bestLevelPanel ) );
	}

	[Fact]
	public void howToPlayOkHidesItAndDontShowAgainLasts()
	{
		MainController main = startStage();
		main.howToPlayOKBtnClicked();
		Assert.False( main.howToPlayPanel.activeSelf );

		main = startStage();
		Assert.True( main.howToPlayPanel.activeSelf );
		main.howToPlayNoMoreBtnClicked();
		Assert.False( main.howToPlayPanel.activeSelf );
		crashOntoPad( main );
		main.startButtonClicked();
		Assert.False( main.howToPlayPanel.activeSelf );

		main = startStage();
		Assert.False( main.howToPlayPanel.activeSelf );
	}

	[Fact]
	public void adGateAfterTwentyStagesPlaysVideoThenStarts()
	{
		// False because the constructor cleared the stub's flag and no scene has run a frame yet.
		Assert.False( AdvertisementController.isVideoReady() );
		MainController main = startStage();
		main.stagePlayCount = 21;
		crashOntoPad( main );

		// The watch-ads panel is a child of the start button, so being active in the hierarchy
		// needs both to be active.
		Assert.True( main.watchAdsPanel.activeInHierarchy );
		main.startButtonClicked();
		// With a Finished result, the count restarts at 1 and the stage begins.
		Assert.Equal( 1, main.stagePlayCount );
		Assert.False( main.startButton.activeSelf || main.watchAdsPanel.activeInHierarchy );

		main.stagePlayCount = 21;
		Advertisement.resultToShow = ShowResult.Skipped;
		crashOntoPad( main );
		main.startButtonClicked();
		// With a Skipped result, the count keeps growing from 21 and the stage still begins.
		Assert.Equal( 22, main.stagePlayCount );
		Assert.False( main.startButton.activeSelf || main.gameOverText.activeSelf );
	}
}
