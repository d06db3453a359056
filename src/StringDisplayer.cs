/*
 * Shows numbers as rows of sprite digits under a parent UI object. loadCharImages fills a
 * character-to-sprite table, and a display call turns a number into text. The text is laid out
 * left to right with a width for each character, scaled from a 100-unit reference height. Image
 * objects from the previous display are hidden into a pool and reused, so repeated updates stop
 * creating new objects once the pool is large enough.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharSpriteInfo
{
	/// <summary>
	/// The sprite is loaded from Resources at construction. Width, height and the default offsets
	/// are in units at a 100-unit font height.
	/// </summary>
	public Sprite charSprite;
	public float width;
	public float height;
	public float defaultX;
	public float defaultY;

	public CharSpriteInfo(string spriteUrl, float pWidth, float pHeight, float pDefaultX, float pDefaultY)
	{
		charSprite = Resources.Load< Sprite >(spriteUrl);
		width = pWidth;
		height = pHeight;
		defaultX = pDefaultX;
		defaultY = pDefaultY;
	}
}

public class StringDisplayer
{
	private GameObject parentObject;
	/// <summary>
	/// Maps each displayable character to its sprite. Characters missing from it are skipped when
	/// displaying.
	/// </summary>
	private Dictionary<char, CharSpriteInfo> charSpriteDic = new Dictionary<char, CharSpriteInfo>();
	private List<GameObject> imageObjPool = new List<GameObject>();
	private List<GameObject> displayedCharList = new List<GameObject>();

	public StringDisplayer(GameObject pParentObject)
	{
		parentObject = pParentObject;
	}

	/// <summary>
	/// Glyphs advance by 80% of their width, so neighbors overlap slightly.
	/// </summary>
	private readonly float validWidthRatio = 0.8f;

	public void loadCharImages(int imageIndex)
	{
		// The table is replaced on each call. Sets 0 and 1 differ only in sprite paths, and any
		// other index leaves the table empty, so nothing will display.
		charSpriteDic = new Dictionary<char, CharSpriteInfo>();

		switch (imageIndex)
		{
			case 0:
			{
				// {'0' ,  '1' ,  '2'	,  '3'	,  '4'	,  '5'	,  '6'	,  '7'	,  '8'	,  '9'	,  '.'}
				charSpriteDic.Add('0', new CharSpriteInfo("Letters/digit_0"	, 74f	, 94f	, 0f	, 0f));
				charSpriteDic.Add('1', new CharSpriteInfo("Letters/digit_1"	, 65f	, 93f	, 0f	, 0f));
				charSpriteDic.Add('2', new CharSpriteInfo("Letters/digit_2"	, 68f	, 92f	, 0f	, 0f));
				charSpriteDic.Add('3', new CharSpriteInfo("Letters/digit_3"	, 69f	, 92f	, 0f	, 0f));
				charSpriteDic.Add('4', new CharSpriteInfo("Letters/digit_4"	, 69f	, 92f	, 0f	, 0f));
				charSpriteDic.Add('5', new CharSpriteInfo("Letters/digit_5"	, 69f	, 92f	, 0f	, 0f));
				charSpriteDic.Add('6', new CharSpriteInfo("Letters/digit_6"	, 68f	, 94f	, 0f	, 0f));
				charSpriteDic.Add('7', new CharSpriteInfo("Letters/digit_7"	, 75f	, 93f	, 0f	, 0f));
				charSpriteDic.Add('8', new CharSpriteInfo("Letters/digit_8"	, 72f	, 92f	, 0f	, 0f));
				charSpriteDic.Add('9', new CharSpriteInfo("Letters/digit_9"	, 69f	, 95f	, 0f	, 0f));
				charSpriteDic.Add('.', new CharSpriteInfo("Letters/digit_dot"	, 40f	, 41f	, -7f	, -25f));
				break;
			}
			case 1:
			{
				// {'0' ,  '1' ,  '2'	,  '3'	,  '4'	,  '5'	,  '6'	,  '7'	,  '8'	,  '9'	,  '.'}
				charSpriteDic.Add('0', new CharSpriteInfo("Letters/digit_w_0"	, 74f	, 94f	, 0f	, 0f));
				charSpriteDic.Add('1', new CharSpriteInfo("Letters/digit_w_1"	, 65f	, 93f	, 0f	, 0f));
				charSpriteDic.Add('2', new CharSpriteInfo("Letters/digit_w_2"	, 68f	, 92f	, 0f	, 0f));
				charSpriteDic.Add('3', new CharSpriteInfo("Letters/digit_w_3"	, 69f	, 92f	, 0f	, 0f));
				charSpriteDic.Add('4', new CharSpriteInfo("Letters/digit_w_4"	, 69f	, 92f	, 0f	, 0f));
				charSpriteDic.Add('5', new CharSpriteInfo("Letters/digit_w_5"	, 69f	, 92f	, 0f	, 0f));
				charSpriteDic.Add('6', new CharSpriteInfo("Letters/digit_w_6"	, 68f	, 94f	, 0f	, 0f));
				charSpriteDic.Add('7', new CharSpriteInfo("Letters/digit_w_7"	, 75f	, 93f	, 0f	, 0f));
				charSpriteDic.Add('8', new CharSpriteInfo("Letters/digit_w_8"	, 72f	, 92f	, 0f	, 0f));
				charSpriteDic.Add('9', new CharSpriteInfo("Letters/digit_w_9"	, 69f	, 95f	, 0f	, 0f));
				charSpriteDic.Add('.', new CharSpriteInfo("Letters/digit_w_dot"	, 40f	, 41f	, -7f	, -25f));
				break;
			}
			default:
			{
				break;
			}
		}
	}

	private GameObject getImageObjectFromPool(GameObject parentObject)
	{
		// Reuse takes the most recently returned object and re-parents it, because a pooled object
		// may have come from any display.
		if ( imageObjPool.Count > 0 )
		{
			GameObject obj = imageObjPool[ imageObjPool.Count - 1 ];
			imageObjPool.RemoveAt( imageObjPool.Count - 1 );
			obj.transform.SetParent( parentObject.transform );
			obj.GetComponent< RectTransform >().localScale = new Vector3(1f, 1f, 1f);
			obj.SetActive( true );
			return obj;
		}

		GameObject imageObj = new GameObject("ImageObject");
		imageObj.AddComponent< Image >();
		// Raycasts are off so the digits never catch clicks meant for controls beneath them.
		imageObj.GetComponent< Image >().raycastTarget = false;
		imageObj.transform.SetParent( parentObject.transform );
		imageObj.transform.localRotation = Quaternion.identity;
		imageObj.GetComponent< RectTransform >().localScale = new Vector3(1f, 1f, 1f);
		return imageObj;
	}

	private void returnImageObjectToPool( GameObject imageObjToReturn )
	{
		imageObjToReturn.SetActive( false );
		imageObjPool.Add( imageObjToReturn );
	}

	public float displayIntNumber(int numberValue, float pFontHeight, TextDirection textDir)
	{
		return displayString( numberValue.ToString(), pFontHeight, textDir );
	}

	public float displayFloatNumber(float numberValue, float pFontHeight, TextDirection textDir, int decimalCount)
	{
		// Invariant culture makes the decimal separator '.', which is in the table. For example,
		// 3.14159 with 2 decimals gives "3.14".
		string decimalFormat = "F" + decimalCount;
		return displayString( numberValue.ToString( decimalFormat, System.Globalization.CultureInfo.InvariantCulture ), pFontHeight, textDir );
	}

	// Display string and return its width
	private float displayString(string stringToDisplay, float fontHeight, TextDirection textDir)
	{
		// All glyphs from the previous call go back to the pool first, so each call replaces the
		// whole text.
		foreach ( GameObject gobj in displayedCharList )
		{
			returnImageObjectToPool(gobj);
		}
		displayedCharList.Clear();

		float heightFactor = fontHeight / 100f;

		List< char > displayableChars = new List< char >();
		float totalStringWidth = 0f;

		// Calculate total width
		foreach ( char c in stringToDisplay )
		{
			// Unknown characters, such as a minus sign, are dropped from both the width and the
			// output.
			if ( charSpriteDic.ContainsKey( c ) )
			{
				totalStringWidth += charSpriteDic[ c ].width * heightFactor * validWidthRatio;
				displayableChars.Add(c);
			}
		}

		float drawnOccupiedWidth = 0f;
		// With right, text starts at the anchor and extends rightward. Left ends at the anchor,
		// and center straddles it.
		if ( textDir == TextDirection.left )
		{
			drawnOccupiedWidth = -totalStringWidth;
		}
		else if ( textDir == TextDirection.center )
		{
			drawnOccupiedWidth = -totalStringWidth * 0.5f;
		}
		else { }

		// Display
		foreach ( char c in displayableChars )
		{
			GameObject imageObj = getImageObjectFromPool( parentObject );

			displayedCharList.Add( imageObj );
			CharSpriteInfo spriteInfo = charSpriteDic[ c ];
			imageObj.GetComponent< Image >().sprite = spriteInfo.charSprite;

			// Each glyph is centered within its advance. For example, "12" at height 30 gives '1'
			// an advance of 15.6 and a center at 7.8. '2' then gets an advance of 16.32 and a
			// center at 23.76, for a total width of 31.92.
			float posX = drawnOccupiedWidth
				+ spriteInfo.defaultX * heightFactor
				+ spriteInfo.width * heightFactor * 0.5f * validWidthRatio;
			float posY = spriteInfo.defaultY * heightFactor;

			imageObj.GetComponent< RectTransform >().anchoredPosition = new Vector2( posX, posY );
			imageObj.GetComponent< RectTransform >().sizeDelta = new Vector2( spriteInfo.width * heightFactor, spriteInfo.height * heightFactor );

			drawnOccupiedWidth += spriteInfo.width * heightFactor * validWidthRatio;
		}

		return totalStringWidth;
	}
}
