using UnityEngine;

public class Bamboo : MonoBehaviour {
	// Update is called once per frame
	void Update () {
        // Drifts left slowly, scaled by frame time so speed is framerate independent.
        this.transform.Translate(Vector3.left * Time.deltaTime * 0.05f);
	}
}
