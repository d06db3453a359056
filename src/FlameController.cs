using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws puffs of flame as images under its own object that move and resize through a
/// TransformController, and hands each back to a pool of hidden ones once its time is over.
/// </summary>
public class FlameController : MonoBehaviour
{
	private List<GameObject> flamePool = new List<GameObject>();
	private Dictionary<GameObject, float> shownFlameTimes = new Dictionary<GameObject, float>();

	void Update()
	{
		foreach ( GameObject flame in new List<GameObject>( shownFlameTimes.Keys ) )
		{
			shownFlameTimes[ flame ] -= Time.deltaTime;
			if ( shownFlameTimes[ flame ] <= 0f )
			{
				returnFlameToPool( flame );
			}
		}
	}

	public void showFlame(Color color, Vector2 startPos, Vector2 endPos, float startSize, float endSize, float duration)
	{
		GameObject flame = getFlameFromPool();
		flame.GetComponent< Image >().color = color;

		TransformController flameTransform = flame.GetComponent< TransformController >();
		flameTransform.setPosition( startPos );
		flameTransform.setSize( startSize, startSize );
		flameTransform.setPosition( endPos, duration );
		flameTransform.setSize( endSize, endSize, duration );

		shownFlameTimes[ flame ] = duration;
	}

	/// <summary>
	/// One short puff from (posX, posY) outward along angle, in degrees counter-clockwise from +x.
	/// </summary>
	public void showPropellingFlame(float posX, float posY, float length, float angle)
	{
		Color flameColor = ( Random.Range( 0, 2 ) == 0 ) ? Color.red : Color.yellow;
		float radian = Mathf.Deg2Rad * (angle + Random.Range( -10f, 10f ));
		Vector2 startPos = new Vector2( posX, posY );
		Vector2 endPos = new Vector2( posX + Mathf.Cos( radian ) * length, posY + Mathf.Sin( radian ) * length );
		float startSize = length * Random.Range( 0.2f, 0.3f );
		float endSize = length * Random.Range( 0.3f, 0.5f );

		showFlame( flameColor, startPos, endPos, startSize, endSize, Random.Range( 0.1f, 0.3f ) );
	}

	public void clearFlames()
	{
		foreach ( GameObject flame in new List<GameObject>( shownFlameTimes.Keys ) )
		{
			returnFlameToPool( flame );
		}
	}

	private GameObject getFlameFromPool()
	{
		if ( flamePool.Count > 0 )
		{
			GameObject pooledFlame = flamePool[ flamePool.Count - 1 ];
			flamePool.RemoveAt( flamePool.Count - 1 );
			pooledFlame.SetActive( true );
			return pooledFlame;
		}

		GameObject flame = new GameObject("Flame");
		flame.AddComponent< Image >().raycastTarget = false;
		flame.AddComponent< TransformController >();
		flame.transform.SetParent( transform );
		return flame;
	}

	private void returnFlameToPool(GameObject flame)
	{
		shownFlameTimes.Remove( flame );
		flame.SetActive( false );
		flamePool.Add( flame );
	}
}
