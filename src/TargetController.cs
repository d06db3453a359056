/*
 * Places a round target through a TransformController, tests whether a point lies inside it, and
 * on destruction spawns a burst of randomly coloured, sized and moving flames before hiding
 * itself. The hit test reads the size and centre cached by initTarget or the setters, not the
 * RectTransform, so those must run first. explodeTarget starts the flame coroutine by its name and
 * stopFlame halts it by the same name; a stopped burst leaves the object active.
 */
using UnityEngine;
using System.Collections;

public class TargetController : MonoBehaviour {

	public TransformController transformCtrl;
	public FlameController flameController;

	/// <summary>
	/// Treated as a diameter: the hit test compares against half of it.
	/// </summary>
	private float targetSize;
	private float curPosX;
	private float curPosY;

	private int flameCount;

	/*******************************************************
	 * 
	 * 타겟 초기화 시작
	 * 
	 * ***************************************************/
	public void initTarget(float size, float posX, float posY){
		setSize(size);
		setPosition (posX, posY);
		this.gameObject.SetActive (true);
	}

	public void setSize(float size){
		targetSize = size;
		transformCtrl.setSize (size, size);
	}

	public void setPosition(float posX, float posY){
		curPosX = posX;
		curPosY = posY;
		transformCtrl.setPosition (posX, posY);
	}

	/*******************************************************
	 * 
	 * 타겟 초기화 끝
	 * 
	 * ***************************************************/

	/*******************************************************
	 * 
	 * 좌표 체크 시작
	 * 
	 * ***************************************************/
	public bool isThisPointCollide(float posX, float posY){
		// A hit needs a distance strictly below half the size: with size 40 centred at (0,0), the
		// point (20,0) is exactly 20 away and misses.
		if (Vector2.Distance (new Vector2 (curPosX, curPosY), new Vector2(posX, posY)) < targetSize/2) {
			return true;
		}

		return false;
	}
	/*******************************************************
	 * 
	 * 좌표 체크 끝
	 * 
	 * ***************************************************/

	/*******************************************************
	 * 
	 * 타겟 파괴 시작
	 * 
	 * ***************************************************/
	public void explodeTarget(){
		// The integer Range excludes its maximum, so 20 to 29 flames, spawned 0.1 s apart, last
		// roughly 2 to 2.9 s.
		flameCount = Random.Range (20, 30);
		StartCoroutine ("showExplosionFlame");
	}

	public void stopFlame(){
		StopCoroutine ("showExplosionFlame");
	}

	IEnumerator showExplosionFlame(){
		while (flameCount > 0) {
			Color flameColor = Color.white;
			// Range(0, 3) yields 0, 1 or 2; 2 matches no case and keeps white, so each colour
			// comes up about a third of the time.
			switch (Random.Range (0, 3)) {
			case 0:
				flameColor = Color.red;
				break;
			case 1:
				flameColor = Color.yellow;
				break;
			}
			Vector2 startPos = new Vector2 (curPosX + Random.Range (-10.0f, 10.0f), curPosY + Random.Range (-10.0f, 10.0f));
			Vector2 endPos = new Vector2 (curPosX + Random.Range (-30.0f, 30.0f), curPosY + Random.Range (-30.0f, 30.0f));
			float startSize = Random.Range (30.0f, 50.0f);
			float endSize = Random.Range (10.0f, 70.0f);
			float duration = Random.Range (2.0f, 5.0f);
			flameController.showFlame (flameColor, startPos, endPos, startSize, endSize, duration);

			flameCount--;
			yield return new WaitForSeconds (0.1f);
		}
		// Reached only once every flame has been spawned.
		this.gameObject.SetActive (false);
	}
	/*******************************************************
	 * 
	 * 타겟 파괴 끝
	 * 
	 * ***************************************************/
}
