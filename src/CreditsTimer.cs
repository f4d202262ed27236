/*
 * Six seconds after it starts, asks the UI manager to load the end scene.
 */
using UnityEngine;
using System.Collections;

public class CreditsTimer : MonoBehaviour {
	void Start () {
		StartCoroutine(Close(6.0f));
	}
	IEnumerator Close(float t) {
		yield return new WaitForSeconds(t);
		UI._M.EndGame();
	}
}
