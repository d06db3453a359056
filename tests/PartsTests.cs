/*
 * Tests the number display, animated rotation, timers, cave tile shapes and collisions, missile
 * edge wrapping and the target's hit radius. xUnit builds a new instance for each test, so each
 * one starts from a cleared scene with a fresh TimerController object. Play.runFor is used to let
 * time pass. The cave test works out grid cells from tile positions and checks each tile against
 * the shapeRules table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The number display, animations and timers, then the rules that the jobs rest on.
/// </summary>
public class PartsTests
{
	/// <summary>
	/// Runs before every test, because xUnit creates a new PartsTests instance for each one.
	/// </summary>
	public PartsTests()
	{
		Engine.clearScene();
		new GameObject("Timer").AddComponent< TimerController >();
	}

	/// <summary>
	/// Takes the smallest x among active children. Glyph images that are inactive are skipped. The
	/// result stays float.MaxValue if no glyph is active.
	/// </summary>
	private static float leftmostGlyphX(GameObject panel)
	{
		float leftmost = float.MaxValue;
		foreach ( RectTransform glyph in panel.transform )
		{
			if ( glyph.gameObject.activeSelf ) leftmost = Math.Min( leftmost, glyph.anchoredPosition.x );
		}
		return leftmost;
	}

	[Fact]
	public void numbersDrawAsGlyphsAlignedWithDecimalsReusingImages()
	{
		GameObject panel = new GameObject("Panel");
		StringDisplayer displayer = new StringDisplayer( panel );
		displayer.loadCharImages( 0 );

		// The returned width drives the alignment checks. If right alignment puts the leftmost
		// glyph at x, left alignment should put it at x - width and center at x - width / 2.
		float width = displayer.displayIntNumber( 10, 100f, TextDirection.right );
		Assert.Equal( "10", Play.readNumber( panel ) );
		float rightX = leftmostGlyphX( panel );
		displayer.displayIntNumber( 10, 100f, TextDirection.left );
		Assert.Equal( rightX - width, leftmostGlyphX( panel ), 3 );
		displayer.displayIntNumber( 10, 100f, TextDirection.center );
		Assert.Equal( rightX - width * 0.5f, leftmostGlyphX( panel ), 3 );

		displayer.displayFloatNumber( 3.14159f, 30f, TextDirection.right, 3 );
		Assert.Equal( "3.142", Play.readNumber( panel ) );
		CultureInfo culture = CultureInfo.CurrentCulture;
		// In de-DE the decimal separator is a comma, yet the display must still read "3.142".
		CultureInfo.CurrentCulture = new CultureInfo( "de-DE" );
		displayer.displayFloatNumber( 3.14159f, 30f, TextDirection.right, 3 );
		// The culture is restored before the assert, so a failed check cannot leave it changed for
		// later code.
		CultureInfo.CurrentCulture = culture;
		Assert.Equal( "3.142", Play.readNumber( panel ) );
		displayer.displayFloatNumber( 3.14159f, 30f, TextDirection.right, 1 );
		Assert.Equal( "3.1", Play.readNumber( panel ) );
		displayer.displayFloatNumber( 3.14159f, 30f, TextDirection.right, 0 );
		Assert.Equal( "3", Play.readNumber( panel ) );

		// Only five images exist, matching the five characters of the longest string, "3.142". So
		// later calls reuse images instead of adding new ones.
		int imageCount = 0;
		foreach ( Transform glyph in panel.transform ) imageCount++;
		Assert.Equal( 5, imageCount );
	}

	[Fact]
	public void animatedRotationTurnsTheShortWayToItsAngle()
	{
		TransformController image = new GameObject("Image").AddComponent< TransformController >();
		// A duration of zero sets 350 at once. The next call then animates to 10 over one second.
		image.setRotation( 350f, 0f );
		image.setRotation( 10f, 1f );

		// The short way from 350 to 10 is +20 degrees across 360. After a quarter of the time that
		// gives 350 + 5 = 355.
		Play.runFor( 0.25f );
		Assert.Equal( 355f, image.getAngle(), 1 );
		Play.runFor( 1f );
		Assert.Equal( 10f, image.getAngle(), 3 );

		// Going back, the short way is -20 degrees, so after a quarter second 10 - 5 = 5.
		image.setRotation( 350f, 1f );
		Play.runFor( 0.25f );
		Assert.Equal( 5f, image.getAngle(), 1 );
	}

	[Fact]
	public void timersFireOnceRepeatOrNeverWhenCleared()
	{
		int once = 0, repeated = 0, cleared = 0, immediate = 0;
		TimerController.setTimeout( 0.5f, false, delegate { once++; } );
		TimerController.setTimeout( 0.5f, true, delegate { repeated++; } );
		TimerController.clearTimeout( TimerController.setTimeout( 0.5f, false, delegate { cleared++; } ) );
		// A zero delay runs the callback at once and returns -1 instead of an id.
		Assert.Equal( -1, TimerController.setTimeout( 0f, false, delegate { immediate++; } ) );

		// Over 1.6 s the one-shot timer fires once and the repeating one fires at 0.5, 1.0 and
		// 1.5. The cleared timer never fires.
		Play.runFor( 1.6f );
		Assert.Equal( new[] { 1, 3, 0, 1 }, new[] { once, repeated, cleared, immediate } );
	}

	// For each shape: a point inside its part of the tile, one outside it (none for whole tiles), and
	// which neighbours are open (top 1, bottom 2, left 4, right 8; -1 where several sets fit).
	private static readonly Dictionary<BgTileShapeType, float[]> shapeRules = new Dictionary<BgTileShapeType, float[]>
	{
		{ BgTileShapeType.FullRectangle, new float[] { 0.9f, 0.9f, -1f, -1f, 0 } },
		{ BgTileShapeType.Rectangle, new float[] { 0.1f, 0.9f, -1f, -1f, -1 } },
		{ BgTileShapeType.DiagLeftBottom, new float[] { 0.3f, 0.3f, 0.7f, 0.7f, 1 + 8 } },
		{ BgTileShapeType.DiagRightBottom, new float[] { 0.7f, 0.3f, 0.3f, 0.7f, 1 + 4 } },
		{ BgTileShapeType.DiagLeftTop, new float[] { 0.3f, 0.7f, 0.7f, 0.3f, 2 + 8 } },
		{ BgTileShapeType.DiagRightTop, new float[] { 0.7f, 0.7f, 0.3f, 0.3f, 2 + 4 } },
		{ BgTileShapeType.BottomOnly, new float[] { 0.5f, 0.3f, 0.5f, 0.7f, 1 + 4 + 8 } },
		{ BgTileShapeType.TopOnly, new float[] { 0.5f, 0.7f, 0.5f, 0.3f, 2 + 4 + 8 } },
		{ BgTileShapeType.LeftOnly, new float[] { 0.3f, 0.5f, 0.7f, 0.5f, 1 + 2 + 8 } },
		{ BgTileShapeType.RightOnly, new float[] { 0.7f, 0.5f, 0.3f, 0.5f, 1 + 2 + 4 } },
		{ BgTileShapeType.Diamond, new float[] { 0.5f, 0.5f, 0.1f, 0.1f, 1 + 2 + 4 + 8 } },
	};

	[Fact]
	public void caveTilesTakeShapesFromOpenNeighboursAndHitOnlyInsideThem()
	{
		BackgroundDrawer cave = new GameObject("Background").AddComponent< BackgroundDrawer >();
		HashSet<BgTileShapeType> seenShapes = new HashSet<BgTileShapeType>();
		// A fixed seed makes the 30 maps the same on every run.
		UnityEngine.Random.InitState( 1 );
		for ( int map = 0; map < 30; map++ )
		{
			List<int> rows = cave.drawRandomMap();
			Dictionary<(int, int), BgTileShapeType> walls = new Dictionary<(int, int), BgTileShapeType>();
			foreach ( RectTransform tile in cave.transform )
			{
				if ( tile.gameObject.activeSelf )
				{
					// Tiles lie on a 25 by 25 grid of 40-unit cells starting at -500. For example,
					// x = -460 gives (40) / 40 = column 1. The sprite name gives the shape.
					walls[ ( (int)( tile.anchoredPosition.x + 500f ) / 40, (int)( tile.anchoredPosition.y + 500f ) / 40 ) ] = Enum.Parse< BgTileShapeType >( tile.GetComponent< Image >().sprite.name );
				}
			}

			foreach ( KeyValuePair<(int, int), BgTileShapeType> wall in walls )
			{
				int c = wall.Key.Item1, r = wall.Key.Item2;
				float[] rule = shapeRules[ wall.Value ];
				seenShapes.Add( wall.Value );
				// Turns an in-tile fraction into field coordinates. Column 1 with 0.3 gives -500 +
				// 40 * 1.3 = -448.
				Assert.True( cave.isThisPointCollide( -500f + 40f * ( c + rule[ 0 ] ), -500f + 40f * ( r + rule[ 1 ] ) ) );
				if ( rule[ 2 ] >= 0f ) Assert.False( cave.isThisPointCollide( -500f + 40f * ( c + rule[ 2 ] ), -500f + 40f * ( r + rule[ 3 ] ) ) );

				// Cells outside the grid never count as open.
				Func<int, int, bool> isOpen = ( oc, or ) => oc >= 0 && oc < 25 && or >= 0 && or < 25 && !walls.ContainsKey( ( oc, or ) );
				// r + 1 is the top neighbour. A wall open above and to the right sums to 1 + 8 =
				// 9, which matches DiagLeftBottom.
				int openSides = ( isOpen( c, r + 1 ) ? 1 : 0 ) + ( isOpen( c, r - 1 ) ? 2 : 0 ) + ( isOpen( c - 1, r ) ? 4 : 0 ) + ( isOpen( c + 1, r ) ? 8 : 0 );
				// A rule value of -1 means several sets fit, so Rectangle is checked against its
				// allowed list instead.
				if ( rule[ 4 ] >= 0f ) Assert.Equal( (int)rule[ 4 ], openSides );
				else if ( wall.Value == BgTileShapeType.Rectangle ) Assert.Contains( openSides, new[] { 1, 2, 4, 8, 1 + 2, 4 + 8 } );
			}

			// The missile's climb over column 1 and the target's place over column 23 stay open.
			for ( int r = rows[ 0 ] + 1; r < 20; r++ ) Assert.False( walls.ContainsKey( ( 1, r ) ) );
			// Columns 22 to 24 must stay clear from above the column-23 wall up to row 16.
			for ( int r = rows[ 1 ] + 1; r <= 16; r++ )
			{
				Assert.False( walls.ContainsKey( ( 22, r ) ) || walls.ContainsKey( ( 23, r ) ) || walls.ContainsKey( ( 24, r ) ) );
			}
			// rows holds the wall heights under column 1 and column 23.
			Assert.True( walls.ContainsKey( ( 1, rows[ 0 ] ) ) && walls.ContainsKey( ( 23, rows[ 1 ] ) ) );
			// A point left of the field, at -600, must not collide.
			Assert.False( cave.isThisPointCollide( -600f, 0f ) );
		}
		// Across the 30 maps, all 11 shapes must appear.
		Assert.Equal( 11, seenShapes.Count );
	}

	[Fact]
	public void missileWrapsAtTheFieldEdges()
	{
		MissileController missile = new GameObject("Missile").AddComponent< MissileController >();
		missile.flameController = new GameObject("Flames").AddComponent< FlameController >();

		// The missile starts 10 units above the lower edge. Half a second later it must be above
		// 400, near the upper edge.
		missile.initMissile( 0f, -490f );
		missile.hasLaunched = true;
		Play.runFor( 0.5f );
		Assert.True( missile.curPosY > 400f );

		// It starts 5 units inside the right edge, turns clockwise for 0.45 s and then thrusts. It
		// must end past -480, near the left edge.
		missile.initMissile( 495f, 0f );
		missile.hasLaunched = true;
		missile.setRotationStatus( RotationDirection.Clockwise );
		Play.runFor( 0.45f );
		missile.setRotationStatus( RotationDirection.None );
		missile.setPropellingOn();
		Play.runFor( 0.2f );
		Assert.True( missile.curPosX < -480f );
	}

	[Fact]
	public void targetIsHitOnlyStrictlyInsideItsRadius()
	{
		TargetController target = new GameObject("Target").AddComponent< TargetController >();
		target.transformCtrl = target.gameObject.AddComponent< TransformController >();
		// The asserts put the edge at distance 25 from (100, 100): 24.9 hits, while exactly 25
		// does not.
		target.initTarget( 50f, 100f, 100f );

		Assert.True( target.isThisPointCollide( 100f, 124.9f ) );
		Assert.False( target.isThisPointCollide( 125f, 100f ) );
	}
}
