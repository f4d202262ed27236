/*
 * Rides along under the camera manager while it follows something, drifting slowly right;
 * otherwise self-destructs.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
	void Update ()
	{
		if(UI._M.follow) {
			this.transform.parent = UI._M.gameObject.transform;
			this.transform.Translate(Vector3.right * Time.deltaTime * 0.01f, Space.Self);
        } else {
			Destroy(this.gameObject);
		}
	}
}
