using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws a random cave of 25 × 25 tiles, 40 units each, over the field from (-500, -500), shapes each
/// wall tile by its open neighbours and tests points against those shapes.
/// </summary>
public class BackgroundDrawer : MonoBehaviour
{
	private const int tileCount = 25;
	private const float tileSize = 40f;
	private const float fieldOrigin = -500f;

	private bool[,] isWall = new bool[ tileCount, tileCount ];
	private BgTileShapeType[,] tileShapes = new BgTileShapeType[ tileCount, tileCount ];
	private GameObject[,] tileImages = new GameObject[ tileCount, tileCount ];

	/// <summary>
	/// Builds and draws a new cave; returns the floor row under the missile and under the target.
	/// </summary>
	public List<int> drawRandomMap()
	{
		// Floor and ceiling walk a row up or down from column to column, the floor within rows 1 to 8
		// and the ceiling within 20 to 24; they stay flat under the pads, columns 0 to 2 and 22 to 24.
		int[] floorRows = new int[ tileCount ];
		int floorRow = Random.Range( 1, 9 );
		int ceilingRow = Random.Range( 20, 25 );
		for ( int c = 0; c < tileCount; c++ )
		{
			if ( c > 2 && c < 22 )
			{
				floorRow = Mathf.Clamp( floorRow + Random.Range( -1, 2 ), 1, 8 );
				ceilingRow = Mathf.Clamp( ceilingRow + Random.Range( -1, 2 ), 20, 24 );
			}
			floorRows[ c ] = floorRow;
			for ( int r = 0; r < tileCount; r++ )
			{
				isWall[ c, r ] = ( r <= floorRow || r >= ceilingRow );
			}
		}

		// Rocks of one or two tiles float in columns 4 to 20, rows 10 to 18, clear of floor and ceiling.
		int rockCount = Random.Range( 2, 5 );
		for ( int i = 0; i < rockCount; i++ )
		{
			int c = Random.Range( 4, 20 );
			int r = Random.Range( 10, 19 );
			isWall[ c, r ] = true;
			isWall[ c + Random.Range( 0, 2 ), r ] = true;
		}

		drawTiles();
		return new List<int> { floorRows[ 1 ], floorRows[ 23 ] };
	}

	public bool isThisPointCollide(float x, float y)
	{
		float u = ( x - fieldOrigin ) / tileSize;
		float v = ( y - fieldOrigin ) / tileSize;
		int c = Mathf.FloorToInt( u );
		int r = Mathf.FloorToInt( v );
		if ( c < 0 || c >= tileCount || r < 0 || r >= tileCount || !isWall[ c, r ] )
		{
			return false;
		}

		// u and v become the point's place in its tile, 0 to 1 from the bottom-left corner.
		u -= c;
		v -= r;
		switch (tileShapes[ c, r ])
		{
			case BgTileShapeType.DiagLeftBottom: return u + v <= 1f;
			case BgTileShapeType.DiagRightBottom: return v <= u;
			case BgTileShapeType.DiagLeftTop: return v >= u;
			case BgTileShapeType.DiagRightTop: return u + v >= 1f;
			case BgTileShapeType.BottomOnly: return v <= 0.5f;
			case BgTileShapeType.TopOnly: return v >= 0.5f;
			case BgTileShapeType.LeftOnly: return u <= 0.5f;
			case BgTileShapeType.RightOnly: return u >= 0.5f;
			case BgTileShapeType.Diamond: return Mathf.Abs( u - 0.5f ) + Mathf.Abs( v - 0.5f ) <= 0.5f;
			default: return true;
		}
	}

	private void drawTiles()
	{
		for ( int c = 0; c < tileCount; c++ )
		{
			for ( int r = 0; r < tileCount; r++ )
			{
				// Each cell keeps its image object, so a new map reuses the old one's.
				GameObject tile = tileImages[ c, r ];
				if ( tile == null )
				{
					tile = new GameObject("Tile");
					tile.AddComponent< Image >().raycastTarget = false;
					tile.transform.SetParent( transform );
					tile.GetComponent< RectTransform >().anchoredPosition = new Vector2( fieldOrigin + ( c + 0.5f ) * tileSize, fieldOrigin + ( r + 0.5f ) * tileSize );
					tile.GetComponent< RectTransform >().sizeDelta = new Vector2( tileSize, tileSize );
					tileImages[ c, r ] = tile;
				}

				tile.SetActive( isWall[ c, r ] );
				if ( isWall[ c, r ] )
				{
					tileShapes[ c, r ] = getTileShape( c, r );
					tile.GetComponent< Image >().sprite = Resources.Load< Sprite >( "Tiles/" + tileShapes[ c, r ] );
				}
			}
		}
	}

	private BgTileShapeType getTileShape(int c, int r)
	{
		const int top = 1, bottom = 2, left = 4, right = 8;
		int openSides = ( isOpen( c, r + 1 ) ? top : 0 ) + ( isOpen( c, r - 1 ) ? bottom : 0 )
			+ ( isOpen( c - 1, r ) ? left : 0 ) + ( isOpen( c + 1, r ) ? right : 0 );

		switch (openSides)
		{
			case 0: return BgTileShapeType.FullRectangle;
			case top + right: return BgTileShapeType.DiagLeftBottom;
			case top + left: return BgTileShapeType.DiagRightBottom;
			case bottom + right: return BgTileShapeType.DiagLeftTop;
			case bottom + left: return BgTileShapeType.DiagRightTop;
			case top + left + right: return BgTileShapeType.BottomOnly;
			case bottom + left + right: return BgTileShapeType.TopOnly;
			case top + bottom + right: return BgTileShapeType.LeftOnly;
			case top + bottom + left: return BgTileShapeType.RightOnly;
			case top + bottom + left + right: return BgTileShapeType.Diamond;
			default: return BgTileShapeType.Rectangle;
		}
	}

	// Outside the grid counts as wall.
	private bool isOpen(int c, int r)
	{
		return c >= 0 && c < tileCount && r >= 0 && r < tileCount && !isWall[ c, r ];
	}
}
