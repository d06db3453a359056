/*
 * Simulates the missile's flight in a 1000 by 1000 field centered on the origin. While hasLaunched
 * is set, Update applies thrust along the heading, or air drag and gravity. It then turns the
 * missile by the rotation direction, or lets it drift toward its velocity, wraps the position at
 * the edges and draws flames. Its top, center and bottom points are public so a caller can test
 * them for collisions. explodeMissile stops the flight and plays a timed flame burst that ends by
 * deactivating the object, and initMissile resets all state and reactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissileController : MonoBehaviour
{
	public FlameController flameController;
	/// <summary>
	/// Speeds are in units per second, and rotationSpeed is in degrees per second.
	/// </summary>
	private readonly float maxSpeed = 400f;
	private readonly float accelSpeed = 400f;
	private readonly float airResistSpeed = 20f;
	private readonly float gravitySpeed = 200f;
	private readonly float maxFallSpeed = 200f;
	private readonly float rotationSpeed = 200f;
	private readonly float maxPropelHeight = 400f;
	private readonly float missileLength = 30f;
	private readonly float nozzleDistance = 15f;
	private readonly float nozzlePosY = 10f;
	
	private bool isNowPropelling = false;
	private RotationDirection curRotationDirection = RotationDirection.None;
	/// <summary>
	/// 90 degrees means pointing up, 0 means right, and angles grow counterclockwise.
	/// </summary>
	private float curHeadAngle = 90f;
	private float curXSpeed = 0f;
	private float curYSpeed = 0f;

	public float curPosX = 0f;
	public float curPosY = 0f;
	public float curTopPosX = 25f;
	public float curTopPosY = 0f;
	public float curBottomPosX = -25f;
	public float curBottomPosY = 0f;

	public bool hasLaunched = false;

	void Update()
	{
		if ( !hasLaunched )
			return;
			
		// Thrust cuts off automatically once the center rises above y = 400.
		if ( isNowPropelling
			&& curPosY > maxPropelHeight )
		{
			isNowPropelling = false;
		}

		// Heading 90 means pointing up; cos feeds X and sin feeds Y.
		float radian = Mathf.Deg2Rad * curHeadAngle;
		float xFactor = Mathf.Cos( radian );
		float yFactor = Mathf.Sin( radian );
		// Each axis gets its own cap, so heading 90 allows almost no horizontal speed, and heading
		// 45 caps both axes at about 282.8.
		float maxXSpeed = Mathf.Abs( maxSpeed * xFactor );
		float maxYSpeed = Mathf.Abs( maxSpeed * yFactor );

		if ( isNowPropelling )
		{
			curXSpeed += accelSpeed * xFactor * Time.deltaTime;
			curYSpeed += accelSpeed * yFactor * Time.deltaTime;

			if ( curXSpeed < -maxXSpeed )
			{
				curXSpeed = -maxXSpeed;
			}
			else if ( curXSpeed > maxXSpeed )
			{
				curXSpeed = maxXSpeed;
			}
			else { }

			if ( curYSpeed < -maxYSpeed )
			{
				curYSpeed = -maxYSpeed;
			}
			else if ( curYSpeed > maxYSpeed )
			{
				curYSpeed = maxYSpeed;
			}
			else { }
		}
		else
		{
			// Drag pulls horizontal speed toward zero by 20 per second without crossing zero.
			if ( curXSpeed < 0 )
			{
				curXSpeed += airResistSpeed * Time.deltaTime;
				if ( curXSpeed > 0 )
				{
					curXSpeed = 0;
				}
			}
			else if ( curXSpeed > 0 )
			{
				curXSpeed -= airResistSpeed * Time.deltaTime;
				if ( curXSpeed < 0 )
				{
					curXSpeed = 0;
				}
			}
			else { }
			
			// Gravity adds downward speed only until -200. A faster downward speed left over from
			// thrust is kept as it is.
			if ( curYSpeed > -maxFallSpeed )
			{
				curYSpeed -= gravitySpeed * Time.deltaTime;
				if ( curYSpeed < -maxFallSpeed )
				{
					curYSpeed = -maxFallSpeed;
				}
			}
		}
		
		// Rotation
		switch (curRotationDirection)
		{
			case RotationDirection.None:
			{
				// While coasting with no turn requested, the heading turns toward the velocity
				// direction at up to 200 degrees per second. It stops exactly on the velocity
				// angle instead of passing it.
				if ( !isNowPropelling && curXSpeed != 0f )
				{
					float degree = rotationSpeed * Time.deltaTime;
					float targetDegree = Mathf.Rad2Deg * Mathf.Atan2( curYSpeed, curXSpeed );
					float deltaDegree = targetDegree - curHeadAngle;
					// Atan2 gives -180 to 180 and the heading is 0 to 360, so the difference is
					// folded into -180 to 180 to take the short way. For example, target -30 and
					// heading 330 give -360, which folds to 0.
					if ( deltaDegree > 180f )
					{
						deltaDegree -= 360f;
					}
					else if ( deltaDegree < -180f )
					{
						deltaDegree += 360f;
					}
					else { }
					
					if ( deltaDegree == 0f )
					{
						// Nothing to do
					}
					else if ( Mathf.Abs( deltaDegree ) < degree )
					{
						curHeadAngle += deltaDegree;
					}
					else if ( deltaDegree < 0f )
					{
						curHeadAngle -= degree;
					}
					else
					{
						curHeadAngle += degree;
					}
				}
				break;
			}
			default:
			{
				// The side flame starts 10 units ahead of the center along the heading, then 7.5
				// units to one side. Clockwise uses the left side and counterclockwise the right
				// side, each flame pointing roughly away from that side.
				float nozzlePointX = curPosX + nozzlePosY * xFactor;
				float nozzlePointY = curPosY + nozzlePosY * yFactor;
				// Missile nozzle offset from X axis
				float missileAngle90 = Mathf.Deg2Rad * (curHeadAngle + 90f);

				float nozzle1OffsetX = nozzleDistance * 0.5f * Mathf.Cos( missileAngle90 );
				float nozzle1OffsetY = nozzleDistance * 0.5f * Mathf.Sin( missileAngle90 );

				float flameSize = Random.Range( 40f, 50f );
				float flameDuration = Random.Range( 0.1f, 0.3f );
				float flameStartSize = 5f;
				float flameEndSize = 5f;

				// Show rotation flame
				switch (curRotationDirection)
				{
					case RotationDirection.Clockwise:
					{
						// Rotate
						curHeadAngle -= rotationSpeed * Time.deltaTime;

						float startX = nozzlePointX + nozzle1OffsetX;
						float startY = nozzlePointY + nozzle1OffsetY;
						float flameAngleRadian = Mathf.Deg2Rad * (curHeadAngle + 85f + Random.Range( 0f, 10f));
						Vector2 startPos = new Vector2( startX, startY );
						float endX = startX + Mathf.Cos( flameAngleRadian ) * flameSize;
						float endY = startY + Mathf.Sin( flameAngleRadian ) * flameSize;
						Vector2 endPos = new Vector2( endX, endY );

						flameController.showFlame( Color.white, startPos, endPos, flameStartSize, flameEndSize, flameDuration );
						break;
					}
					case RotationDirection.CounterClockwise:
					{
						// Rotate
						curHeadAngle += rotationSpeed * Time.deltaTime;

						float startX = nozzlePointX - nozzle1OffsetX;
						float startY = nozzlePointY - nozzle1OffsetY;
						float flameAngleRadian = Mathf.Deg2Rad * (curHeadAngle - 85f - Random.Range( 0f, 10f));
						Vector2 startPos = new Vector2( startX, startY );
						float endX = startX + Mathf.Cos( flameAngleRadian ) * flameSize;
						float endY = startY + Mathf.Sin( flameAngleRadian ) * flameSize;
						Vector2 endPos = new Vector2( endX, endY );

						flameController.showFlame( Color.white, startPos, endPos, flameStartSize, flameEndSize, flameDuration );
						break;
					}
				}
				break;
			}
		}
		
		// Keep Angle within 360 degree
		if ( curHeadAngle < 0f )
		{
			curHeadAngle += 360f;
		}
		else if ( curHeadAngle > 360f )
		{
			curHeadAngle -= 360f;
		}
		else { }

		// Stop rotation when headed toward left
		if ( curRotationDirection == RotationDirection.Clockwise
			&& curHeadAngle > 90f && curHeadAngle < 270f )
		{
			curRotationDirection = RotationDirection.None;
		}

		if ( curXSpeed != 0f || curYSpeed != 0f )
		{
			curPosX += curXSpeed * Time.deltaTime ;
			// Leaving one edge re-enters from the opposite edge. For example, x = 505 becomes
			// -495.
			if ( curPosX < -500f )
			{
				curPosX += 1000f;
			}
			else if ( curPosX > 500f )
			{
				curPosX -= 1000f;
			}
			else { }

			curPosY += curYSpeed * Time.deltaTime ;
			if ( curPosY < -500f )
			{
				curPosY += 1000f;
			}
			else if ( curPosY > 500f )
			{
				curPosY -= 1000f;
			}
			else { }

			// The top and bottom points lie 15 units ahead of and behind the center along the
			// heading. They are what MainController tests for collisions.
			float topBottomOffsetX = missileLength * 0.5f * xFactor;
			float topBottomOffsetY = missileLength * 0.5f * yFactor;
			curTopPosX = curPosX + topBottomOffsetX;
			curTopPosY = curPosY + topBottomOffsetY;
			curBottomPosX = curPosX - topBottomOffsetX;
			curBottomPosY = curPosY - topBottomOffsetY;
		}
		else
		{
			// With zero velocity the missile sinks directly, and the top and bottom points are not
			// updated on that path.
			curPosY -= Time.deltaTime * gravitySpeed;
		}
		
		setPosition( curPosX, curPosY );
		// The sprite's rest pose points up, so heading 90 maps to a Z rotation of 0.
		setZRotation( curHeadAngle - 90f );

		// Show propelling flame
		if ( isNowPropelling )
		{
			flameController.showPropellingFlame( curBottomPosX, curBottomPosY, 25f, curHeadAngle + 180f );
		}
	}

	private int flameCount = 0;

	public void explodeMissile()
	{
		hasLaunched = false;
		// The integer Random.Range excludes its upper bound, giving 20 to 29 flames. The coroutine
		// is started by name so stopFlame can stop it by the same name.
		flameCount = Random.Range( 20, 30 );
		StartCoroutine("showExplosionFlame");
	}

	public void stopFlame()
	{
		StopCoroutine("showExplosionFlame");
	}

	IEnumerator showExplosionFlame()
    {
		// One flame every 0.1 s around the frozen center, picked red, yellow or white with equal
		// odds. When the last flame is shown, the missile object is hidden until initMissile
		// reactivates it.
		while ( flameCount > 0 )
		{
			// Random select flame color among red, yellow, white
			Color flameColor = Color.white;
			switch (Random.Range(0, 3))
			{
				case 0:
				{
					flameColor = Color.red;
					break;
				}
				case 1:
				{
					flameColor = Color.yellow;
					break;
				}
			}

			Vector2 startPos = new Vector2( curPosX + Random.Range( -10f, 10 ), curPosY + Random.Range( -10f, 10 ) );
			Vector2 endPos = new Vector2( curPosX + Random.Range( -30f, 30 ), curPosY + Random.Range( -30f, 30 ) );
			float startSize = Random.Range( 30f, 50 );
			float endSize = Random.Range( 10f, 70 );
			float duration = Random.Range( 2f, 5f );

			flameController.showFlame( flameColor, startPos, endPos, startSize, endSize, duration );
			flameCount--;

			yield return new WaitForSeconds(0.1f);
		}
		gameObject.SetActive( false );
    }

	public void setRotationStatus(RotationDirection rotDir)
	{
		curRotationDirection = rotDir;
	}

	public void setUpRotation()
	{
		if ( curHeadAngle > 90f && curHeadAngle <= 270f )
		{
			curRotationDirection = RotationDirection.Clockwise;
		}
		else
		{
			curRotationDirection = RotationDirection.CounterClockwise;
		}
	}

	public void setPropellingOn()
	{
		isNowPropelling = true;
	}

	public void setPropellingOff()
	{
		isNowPropelling = false;
	}

	/// <summary>
	/// Resets to the upright launch pose and sets the top and bottom points 15 units above and
	/// below the center. This matches the heading of 90 and a missile length of 30.
	/// </summary>
	public void initMissile(float posX, float posY)
	{
		hasLaunched = false;
		isNowPropelling = false;
		curRotationDirection = RotationDirection.None;
		curXSpeed = 0f;
		curYSpeed = 0f;
		curHeadAngle = 90f;
		setZRotation(0f);
		setPosition( posX, posY );

		curTopPosX = posX;
		curTopPosY = posY + 15f;
		curBottomPosX = posX;
		curBottomPosY = posY - 15f;

		gameObject.SetActive(true);
	}

	/// <summary>
	/// Keeps the public position fields and the on-screen RectTransform in step. Collision tests
	/// read the fields.
	/// </summary>
	public void setPosition(float posX, float posY)
	{
		curPosX = posX;
		curPosY = posY;
		GetComponent< RectTransform >().anchoredPosition = new Vector2( posX, posY );
	}

	private void setZRotation(float rotZ)
	{
		transform.localRotation = Quaternion.Euler ( 0, 0, rotZ );
	}
}
