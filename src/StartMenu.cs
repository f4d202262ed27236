/*
 * Menu behaviour with empty Start and Update hooks that do nothing.
 */
using UnityEngine;

public class StartMenu : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
