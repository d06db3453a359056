using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine host's part, as the engine would with the game's scene: builds the scene in code,
/// runs its frames at 60 per second of game time and turns typed commands into presses on the screen.
/// </summary>
public static class Play
{
	private const float frameTime = 1f / 60f;
	private const string commandList = "commands: start, down, up, ok, nomore, wait S, show, quit";
	// One character a tile shape, in the order of BgTileShapeType.
	private const string tileChars = "#%\\//\\_^][o";

	public static void Main()
	{
		MainController main = buildScene();
		Engine.runFrame( frameTime );
		Console.WriteLine( readScreen( main ) );

		string line;
		while ( ( line = Console.ReadLine() ) != null )
		{
			string[] words = line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
			float seconds = 0f;
			switch (words.Length > 0 ? words[ 0 ] : "")
			{
				case "quit":
					return;
				case "start":
					// A hidden button takes no press.
					if ( main.startButton.activeSelf ) main.startButtonClicked();
					break;
				case "down":
					main.controlButtonDown();
					break;
				case "up":
					main.controlButtonUp();
					break;
				case "ok":
					if ( main.howToPlayPanel.activeSelf ) main.howToPlayOKBtnClicked();
					break;
				case "nomore":
					if ( main.howToPlayPanel.activeSelf ) main.howToPlayNoMoreBtnClicked();
					break;
				case "show":
					Console.Write( drawTiles( main ) );
					break;
				case "wait":
					if ( words.Length > 1 && float.TryParse( words[ 1 ], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds ) )
					{
						runFor( seconds );
						break;
					}
					goto default;
				default:
					Console.WriteLine( commandList );
					continue;
			}
			Console.WriteLine( readScreen( main ) );
		}
	}

	/// <summary>
	/// Builds the scene as the engine loads it: an object for each public field, wired, with the
	/// panels that start hidden hidden.
	/// </summary>
	public static MainController buildScene()
	{
		Engine.clearScene();
		new GameObject("Timer").AddComponent< TimerController >();
		FlameController flameController = new GameObject("Flames").AddComponent< FlameController >();

		MainController main = new GameObject("Main").AddComponent< MainController >();
		main.flameController = flameController;
		main.backgroundDrawer = new GameObject("Background").AddComponent< BackgroundDrawer >();
		main.missileController = new GameObject("Missile").AddComponent< MissileController >();
		main.missileController.flameController = flameController;
		main.targetController = new GameObject("Target").AddComponent< TargetController >();
		main.targetController.transformCtrl = main.targetController.gameObject.AddComponent< TransformController >();
		main.targetController.flameController = flameController;

		main.fireSound = new GameObject("FireSound").AddComponent< AudioSource >();
		main.explodeSound = new GameObject("ExplodeSound").AddComponent< AudioSource >();
		main.clickSound = new GameObject("ClickSound").AddComponent< AudioSource >();

		main.startButton = new GameObject("StartButton");
		main.titleTextImage = new GameObject("TitleText");
		main.titleMissileImage = new GameObject("TitleMissile");
		main.titleMissileImage.AddComponent< TransformController >();
		main.bestLevelPanel = new GameObject("BestLevel");
		main.levelPanel = new GameObject("Level");
		main.gameOverText = hiddenObject( "GameOverText" );
		main.accomplishedText = hiddenObject( "AccomplishedText" );
		main.levelText = hiddenObject( "LevelText" );
		main.howToPlayPanel = hiddenObject( "HowToPlay" );
		// The watch-ads panel shows with the start button and hides with it.
		main.watchAdsPanel = hiddenObject( "WatchAds" );
		main.watchAdsPanel.transform.SetParent( main.startButton.transform );
		return main;
	}

	public static void runFor(float seconds)
	{
		for ( int frame = 0; frame < Math.Round( seconds / frameTime ); frame++ )
		{
			Engine.runFrame( frameTime );
		}
	}

	/// <summary>
	/// The number that a panel's glyph images show, read from left to right.
	/// </summary>
	public static string readNumber(GameObject panel)
	{
		SortedList<float, string> glyphs = new SortedList<float, string>();
		foreach ( RectTransform glyph in panel.transform )
		{
			if ( glyph.gameObject.activeSelf )
			{
				string spriteName = glyph.GetComponent< Image >().sprite.name;
				glyphs.Add( glyph.anchoredPosition.x, spriteName.EndsWith( "dot" ) ? "." : spriteName.Substring( spriteName.Length - 1 ) );
			}
		}
		return string.Concat( glyphs.Values );
	}

	public static string readScreen(MainController main)
	{
		List<string> panels = new List<string>();
		foreach ( GameObject panel in new GameObject[] { main.titleTextImage, main.startButton, main.watchAdsPanel, main.howToPlayPanel,
			main.levelText, main.accomplishedText, main.gameOverText } )
		{
			if ( panel.activeInHierarchy ) panels.Add( panel.name );
		}
		RectTransform missile = main.missileController.GetComponent< RectTransform >();
		RectTransform target = main.targetController.GetComponent< RectTransform >();
		return string.Format( CultureInfo.InvariantCulture,
			"[{0}] level {1} best {2} | missile ({3:F0}, {4:F0}) heading {5:F0}{6} | target ({7:F0}, {8:F0}){9}",
			string.Join( ", ", panels ), readNumber( main.levelPanel ), readNumber( main.bestLevelPanel ),
			missile.anchoredPosition.x, missile.anchoredPosition.y, ( missile.localRotation.eulerAngles.z + 90f ) % 360f,
			missile.gameObject.activeSelf ? "" : " gone", target.anchoredPosition.x, target.anchoredPosition.y,
			target.gameObject.activeSelf ? "" : " gone" );
	}

	/// <summary>
	/// The 25 × 25 tiles as text, top row first: a character for each tile shape, M for the missile,
	/// T for the target.
	/// </summary>
	public static string drawTiles(MainController main)
	{
		char[,] cells = new char[ 25, 25 ];
		foreach ( RectTransform tile in main.backgroundDrawer.transform )
		{
			if ( tile.gameObject.activeSelf )
			{
				BgTileShapeType shape = Enum.Parse< BgTileShapeType >( tile.GetComponent< Image >().sprite.name );
				markCell( cells, tile.anchoredPosition, tileChars[ (int)shape ] );
			}
		}
		markCell( cells, main.missileController.GetComponent< RectTransform >().anchoredPosition, 'M' );
		markCell( cells, main.targetController.GetComponent< RectTransform >().anchoredPosition, 'T' );

		string text = "";
		for ( int r = 24; r >= 0; r-- )
		{
			for ( int c = 0; c < 25; c++ )
			{
				text += ( cells[ c, r ] == '\0' ) ? ' ' : cells[ c, r ];
			}
			text += "\n";
		}
		return text;
	}

	private static void markCell(char[,] cells, Vector2 position, char mark)
	{
		int c = Mathf.FloorToInt( ( position.x + 500f ) / 40f );
		int r = Mathf.FloorToInt( ( position.y + 500f ) / 40f );
		if ( c >= 0 && c < 25 && r >= 0 && r < 25 ) cells[ c, r ] = mark;
	}

	private static GameObject hiddenObject(string name)
	{
		GameObject obj = new GameObject(name);
		obj.SetActive( false );
		return obj;
	}
}
