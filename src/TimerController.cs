/*
 * Runs a frame-driven timeout registry. setTimeout stores a callback under an increasing integer
 * key in a static dictionary shared by every instance, and Update counts each entry down by the
 * frame time and fires those that reach zero. Repeating entries restart from their interval;
 * one-shot entries are removed after the loop. Timers advance only while a TimerController
 * component is updating.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void TimeoutDelegate();
public class TimeoutInfo{
	public float timeLeft;
	public float timeoutInterval;
	public bool isRepeat;
	public TimeoutDelegate timeoutDelegate;

	public TimeoutInfo(float pInterval, bool pIsRepeat, TimeoutDelegate pDelegate){
		timeLeft = pInterval;
		timeoutInterval = pInterval;
		isRepeat = pIsRepeat;
		timeoutDelegate = pDelegate;
	}
}

public class TimerController : MonoBehaviour {

	private static int timerCount = -1;
	private static Dictionary<int, TimeoutInfo> timeoutDic = new Dictionary<int, TimeoutInfo>();

	void Update(){
		List<int> removeList = new List<int> ();

		// Iterates a copy of the keys so callbacks may add or clear timeouts mid-loop; ContainsKey
		// skips entries cleared by an earlier callback, and new entries first tick next frame.
		List<int> keyList = new List<int> (timeoutDic.Keys);
		foreach (int key in keyList) {
			if (timeoutDic.ContainsKey (key)) {
				TimeoutInfo curTimeoutInfo = timeoutDic [key];
				curTimeoutInfo.timeLeft -= Time.deltaTime;
				if (curTimeoutInfo.timeLeft <= 0) {
					if (curTimeoutInfo.timeoutDelegate != null) {
						curTimeoutInfo.timeoutDelegate ();
					}
					if (curTimeoutInfo.isRepeat) {
						// Restarts from the full interval; any overshoot past zero is dropped.
						curTimeoutInfo.timeLeft = curTimeoutInfo.timeoutInterval;
					} else {
						removeList.Add (key);
					}
				}
			}
		}
			
		foreach (int key in removeList) {
			timeoutDic.Remove (key);
		}
	}

	public static int setTimeout(float pInterval, bool isRepeat, TimeoutDelegate pTimerDelegate){
		// A non-positive interval runs the callback at once and returns -1, a key clearTimeout
		// finds nothing under.
		if (pInterval <= 0) {
			pTimerDelegate ();
			return -1;
		}

		TimeoutInfo timeoutInfo = new TimeoutInfo (pInterval, isRepeat, pTimerDelegate);
		
		// After int.MaxValue the counter wraps so the next key is 0.
		if (timerCount == int.MaxValue) timerCount = -1;
		timerCount++;
		timeoutDic.Add (timerCount, timeoutInfo);
		
		return timerCount;
	}

	public static void clearTimeout(int timerKey){
		if (timeoutDic.ContainsKey (timerKey)) {
			timeoutDic.Remove (timerKey);
		}
	}
}
