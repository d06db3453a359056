/*
 * Moves, resizes and rotates the object's RectTransform either instantly or as a linear animation.
 * Each animated setter records a start value and the change, then sets its ratio to 0; Update
 * advances each ratio by deltaTime over the duration, clamps it at 1 and applies start plus change
 * times ratio. A ratio of 1 means idle, so the stop methods freeze an animation where it stands.
 * An instant set leaves a running animation going, and that animation overwrites it on the next
 * frame. Position, size and rotation run independently.
 */
using UnityEngine;

public class TransformController : MonoBehaviour {

	// 포지션 관련
	private float positionDistance;
	/// <summary>
	/// Starting at 1 keeps every channel idle until an animated setter resets it.
	/// </summary>
	private float positionAnimationRatio = 1;
	private float positionAnimationDuration = 1;
	private Vector2 asIsPosition = new Vector2(0, 0);
	private Vector2 toBePosition = new Vector2(0, 0);

	private float widthDifference;
	private float heightDifference;
	private float asIsWidth;
	private float asIsHeight;
	// 사이즈 관련
	private float sizeAnimationRatio = 1;
	private float sizeAnimationDuration = 1;

	private float rotationAngleGap;
	private float rotationAnimationRatio = 1;
	private float rotationAnimationDuration = 1;
	private float asIsAngle;

	void Update(){
		if (positionAnimationRatio != 1) {
			updatePosition ();
		}
		
		if (sizeAnimationRatio != 1) {
			updateSize ();
		}

		if (rotationAnimationRatio != 1) {
			updateRotation ();
		}
	}

	void updatePosition(){
		// For example, a 0.5 s duration at 60 frames per second adds about 0.033 a frame,
		// finishing in roughly 30 frames.
		positionAnimationRatio += Time.deltaTime / positionAnimationDuration;
		
		if (positionAnimationRatio > 1) {
			positionAnimationRatio = 1;
		}
		
		// Moving the distance times the ratio traces a straight line: from (0,0) to (30,40) the
		// distance is 50, so ratio 0.5 gives (15,20).
		Vector2 newPos = Vector2.MoveTowards (asIsPosition, toBePosition, positionDistance * positionAnimationRatio);
		GetComponent<RectTransform> ().anchoredPosition = newPos;
	}

	void updateSize(){
		sizeAnimationRatio += Time.deltaTime / sizeAnimationDuration;
		
		if (sizeAnimationRatio > 1) {
			sizeAnimationRatio = 1;
		}
		
		// Linear: width 100 growing to 200 at ratio 0.25 gives 125.
		float newWidth = asIsWidth + widthDifference * sizeAnimationRatio;
		float newHeight = asIsHeight + heightDifference * sizeAnimationRatio;
		GetComponent<RectTransform> ().sizeDelta = new Vector2 (newWidth, newHeight);
	}

	void updateRotation(){
		rotationAnimationRatio += Time.deltaTime / rotationAnimationDuration;

		if (rotationAnimationRatio > 1) {
			rotationAnimationRatio = 1;
		}
		float newAngle = asIsAngle + rotationAngleGap * rotationAnimationRatio;
		
		GetComponent<RectTransform> ().localRotation = Quaternion.Euler(0, 0, newAngle);
	}
	
	public void stopPositionAnimation(){
		positionAnimationRatio = 1;
	}
	
	public void setPosition(Vector2 positionToSet){
		GetComponent<RectTransform>().anchoredPosition = positionToSet;
	}
	
	public void setPosition(float posX, float posY){
		setPosition(new Vector2 (posX, posY));
	}
	
	public void setPosition(Vector2 positionToSet, float animationDuration){
		setPosition (positionToSet.x, positionToSet.y, animationDuration);
	}
	
	public void setPosition(float posX, float posY, float animationDuration){
		// Only an exact zero applies at once; any other value becomes the divisor in
		// updatePosition.
		if (animationDuration == 0) {
			setPosition(posX, posY);
		}
		else {
			positionAnimationDuration = animationDuration;
			
			// Starts from the current position, so retargeting mid-flight continues from where the
			// object is.
			asIsPosition = GetComponent<RectTransform>().anchoredPosition;
			toBePosition = new Vector2 (posX, posY);
			
			positionDistance = Vector2.Distance (asIsPosition, toBePosition);
			positionAnimationRatio = 0;
		}
	}
	
	public Vector2 getPosition(){
		return GetComponent<RectTransform>().anchoredPosition;
	}
	

	public void stopSizeAnimation(){
		sizeAnimationRatio = 1;
	}
	
	public void setSize(Vector2 sizeToSet){
		GetComponent<RectTransform>().sizeDelta = sizeToSet;
	}
	
	public void setSize(float width, float height){
		setSize (new Vector2 (width, height));
	}
	
	public void setSize(float width, float height, float animationDuration){
		if (animationDuration == 0) {
			setSize(width, height);
		}
		else {
			sizeAnimationDuration = animationDuration;
			asIsWidth = GetComponent<RectTransform>().sizeDelta.x;
			asIsHeight = GetComponent<RectTransform>().sizeDelta.y;
			widthDifference = width - asIsWidth;
			heightDifference = height - asIsHeight;
			sizeAnimationRatio = 0;
		}
	}
	
	public Vector2 getSize(){
		return GetComponent<RectTransform>().sizeDelta;
	}


	public void setRotation(float angle, float animationDuration){
		if (animationDuration == 0) {
			GetComponent<RectTransform> ().localRotation = Quaternion.Euler(0, 0, angle);
		}
		else {
			rotationAnimationDuration = animationDuration;
			// eulerAngles.z reads back in the 0 to 360 range, whatever angle was set.
			asIsAngle = GetComponent<RectTransform> ().localRotation.eulerAngles.z;
			rotationAngleGap = angle - asIsAngle;
			// Picks the shorter turn: from 350 to 10 the gap of -340 becomes +20, so the object
			// turns 20 degrees instead of 340.
			if (rotationAngleGap > 180) rotationAngleGap -= 360;
			else if (rotationAngleGap < -180) rotationAngleGap += 360;
			else{
				// do nothing
			}
			// Intermediate angles may fall outside 0 to 360; Quaternion.Euler accepts them.
			rotationAnimationRatio = 0;
		}
	}

	public float getAngle(){
		return GetComponent<RectTransform> ().localRotation.eulerAngles.z;
	}
}
