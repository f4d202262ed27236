/*
 * A persistent singleton that drives scene flow and the camera, and survives scene loads. After
 * each load it records the build index, follows the object named "Monk" if one exists, and
 * reapplies the letterbox bars. In scene 0 any key starts the game, and Escape either returns to
 * scene 0 or quits. Other scripts call Restart and EndGame through the static _M reference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI : MonoBehaviour {
	public static UI _M;
	public static GameObject instance = null;
	void Awake() {
		if (!instance) {
			instance = this.gameObject;
			_M = this.gameObject.GetComponent<UI> ();
		} else {
			Destroy (this.gameObject);
		}
		// Also runs for duplicates just before they are destroyed.
		DontDestroyOnLoad (this.gameObject);
	}

	/// <summary>
	/// Build index of the active scene, refreshed in OnLevelWasLoaded; 0 is the menu and 1 the play
	/// scene.
	/// </summary>
	private static int sceneNumber = 0;

	public GameObject letterBox1;
	public GameObject letterBox2;
	private bool letterBoxCheck = false;

	public GameObject follow;

	void LateUpdate() {
		if (!letterBoxCheck) {
			LetterBoxCheck ();
		}
		if (Input.anyKey && sceneNumber == 0) {
			SceneManager.LoadScene (1);
		}
		if (Input.GetKeyDown (KeyCode.Escape)) {
			switch (sceneNumber) {
			case 0:
				ExitGame ();
				break;
			case 1:
				SceneManager.LoadScene (0);
				break;
			case 2:
				SceneManager.LoadScene (0);
				break;
			}
		}
		if (follow) {
			// Moves onto the followed object plus 10 units back on z, then the next line pins y at
			// 0.74.
			this.transform.Translate (follow.transform.position - this.transform.position + (Vector3.back * 10.0f));
			this.transform.position = new Vector3 (this.transform.position.x, 0.74f, this.transform.position.z);
		} else {
			this.transform.position = Vector3.zero + (Vector3.back * 10.0f);
		}
	}

	private void OnLevelWasLoaded() {
		if (GameObject.Find ("Monk") != null) {
			follow = GameObject.Find ("Monk");
			this.transform.localPosition = new Vector3(3.0f, 1.0f, -20.0f);
			this.transform.position = new Vector3 (this.transform.position.x, 0.8f, this.transform.position.z);
		} else {
			follow = null;
			this.transform.parent = null;
		}
		sceneNumber = UnityEngine.SceneManagement.SceneManager.GetActiveScene ().buildIndex;
		// Clearing the flag makes the next LateUpdate reapply letterbox visibility for the new
		// scene.
		letterBoxCheck = false;
	}

	private void LetterBoxCheck()
	{
		if (sceneNumber == 1) {
			letterBox1.SetActive (true);
			letterBox2.SetActive (true);
		} else {
			letterBox1.SetActive (false);
			letterBox2.SetActive (false);
		}
		this.letterBoxCheck = true;
	}

	public void Restart() {
		StartCoroutine (WaitAndRestart());
	}

	IEnumerator WaitAndRestart() {
		// WaitForSeconds uses scaled time, so at a tenth speed the 0.1 s wait lasts about one real
		// second before scene 1 reloads.
		Time.timeScale = 0.1f;
		follow.GetComponent<Movement> ().SetSpeed (0);
		yield return new WaitForSeconds (0.1f);
		Time.timeScale = 1.0f;
		follow.GetComponent<Movement> ().SetSpeed (1.2f);
		SceneManager.LoadScene (1);
	}

	public void StartGame() {
		SceneManager.LoadScene (1);
	}

	public void EndGame() {
		SceneManager.LoadScene (2);
	}

	public void ExitGame() {
		Application.Quit ();
	}
}
