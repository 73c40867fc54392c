/*
 * Counts tagged colliders inside a trigger: the first to enter starts a coroutine sliding two door
 * panels apart, and the last to leave slides them back.
 */
using UnityEngine;
using System.Collections;

public class DoorCtrl : MonoBehaviour {

	public GameObject doorRight;
	public GameObject doorLeft;
	/// <summary>
	/// Number of tagged colliders currently inside the trigger.
	/// </summary>
	private int checkTriggerNum;

	void OnTriggerEnter(Collider coll){
		if (coll.tag == "Marine" || coll.tag == "Player"||coll.tag == "Enemy" ) {
			if (checkTriggerNum == 0) {
				StartCoroutine (DoorMove (true));
			}
			checkTriggerNum++;
		}
	}
	
	void OnTriggerExit(Collider coll)
	{
		// "Dead" is accepted here so that a collider retagged while inside still lowers the count.
		if (coll.tag == "Marine"||coll.tag == "Player"||coll.tag == "Enemy" || coll.tag == "Dead")
		{
			if (checkTriggerNum == 1) {
				StartCoroutine (DoorMove (false));
			}
			checkTriggerNum--;
		}
	}

	IEnumerator DoorMove(bool open)
	{
		float openSpeed;

		if (open) {
			openSpeed = 0.12f;
		} else {
			openSpeed = -0.12f;
		}

		// Ten steps of 0.12 move each panel 1.2 units, in opposite directions.
		for (int i = 0; i < 10; i++) {
			yield return new WaitForSeconds (Time.deltaTime);
			doorRight.transform.Translate (Vector3.left * openSpeed);
			doorLeft.transform.Translate (-Vector3.left * openSpeed);
		}

		yield return null;
	}
}
