/*
 * Attaches an empty behaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class MarineFire : MonoBehaviour {

	
	void Start () {
	
	}

	void Update () {
	
	}
}
