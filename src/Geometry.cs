/*
 * Streams floor segments ahead of the object named "Monk" and keeps three of them (last, current,
 * next) end to end, each placed one predecessor's x scale further right. Each new floor increments
 * obstacleCount and instantiates copies of every obstacle template from that index down to 0,
 * offset by the floor position, so later floors carry more obstacles. When the player passes the
 * next floor's x minus half its scale, the oldest floor is destroyed and a new one is added. When
 * no further obstacle index remains, the UI manager loads the end scene instead.
 */
using UnityEngine;

public class Geometry : MonoBehaviour {
	private GameObject player;
	private bool random = false;
	public int firstObstacle;
	public GameObject floorPrefab;
	public GameObject firstFloor;
	public GameObject[] obstacles;
	private int obstacleCount = 0;
	private GameObject lastFloor;
	private GameObject currentFloor;
	private GameObject nextFloor;
	// Use this for initialization
	public void Start () {
		player = GameObject.Find("Monk");
		for (int i = obstacles.Length - 1; i >= 0; i--) {
			// Hides the templates themselves; only the activated copies appear in play.
			obstacles [i].gameObject.SetActive (false);
		}
		// Starts one below firstObstacle so the two floors added in Start use indices
		// firstObstacle and firstObstacle+1.
		this.obstacleCount = firstObstacle-1;
		lastFloor = firstFloor;
		currentFloor = AddFloor(firstFloor.transform.position + new Vector3(firstFloor.transform.localScale.x, 0));
		nextFloor = AddFloor(currentFloor.transform.position + new Vector3(currentFloor.transform.localScale.x, 0));
	}
	
	// Update is called once per frame
	void Update () {
		if (player) {
			if (player.transform.position.x >= nextFloor.transform.position.x - (nextFloor.transform.localScale.x/2)) {
				LoadNextFloor ();
			}
		} else {
			Debug.Log ("No player");
		}
	}

	private void LoadNextFloor() {
		// Continues only while obstacleCount+1 is a valid index, since AddFloor uses it; with 5
		// templates, the floor using index 4 is the last one added.
		if ((this.obstacleCount + 1) <= (this.obstacles.Length - 1)) {
			Destroy (lastFloor);
			lastFloor = currentFloor.gameObject;
			if (nextFloor != null) {
				currentFloor = nextFloor.gameObject;
			}
			nextFloor = AddFloor ();
		} else {
			LoadFinalFloor ();
		}
	}
	private GameObject AddFloor() {
		GameObject floor = Instantiate(this.floorPrefab) as GameObject;
		floor.transform.parent = this.gameObject.transform;
		// Relies on LoadNextFloor having already advanced currentFloor, so the new floor lands
		// just past the old next floor.
		floor.transform.position = currentFloor.transform.position  + new Vector3(currentFloor.transform.localScale.x, 0);
			
		this.obstacleCount += 1;
		for (int i = this.obstacleCount; i >= 0; i--) {
			GameObject go = Instantiate (this.obstacles [i]) as GameObject;
			go.SetActive (true);
			// Copies treat their template position as an offset from the floor and are not
			// parented to it.
			go.transform.position += new Vector3 (floor.transform.position.x, floor.transform.position.y, 0);
		}
		return floor;
	}

	private GameObject AddFloor(Vector3 pos) {
		GameObject floor = Instantiate(this.floorPrefab) as GameObject;
		floor.transform.parent = this.gameObject.transform;
		floor.transform.position = pos;

		this.obstacleCount += 1;
		for (int i = this.obstacleCount; i >= 0; i--) {
			GameObject go = Instantiate (this.obstacles [i]) as GameObject;
			go.SetActive (true);
			go.transform.position += new Vector3 (floor.transform.position.x, floor.transform.position.y, 0);
		}
		return floor;
	}

	private void LoadFinalFloor() {
		UI._M.EndGame ();
	}
}
