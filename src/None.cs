/*
 * An empty behaviour whose Start and Update callbacks do nothing.
 */
using UnityEngine;

public class None : MonoBehaviour {

	void Start () {
	

	}
	
	void Update () {
	

	}
}
