// The start: does the engine's part. It builds the three scenes in code from src/'s components, binds the input
// buttons, loads the menu and steps frames of 1/60 s; each line `FRAMES [KEY]` of standard input runs that many
// frames with KEY (a KeyCode name) pressed in the first, and prints a status line.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program {
	const int Ground = 8;

	public static void Main () {
		Boot ();
		string line;
		while (!Engine.quit && (line = Console.ReadLine ()) != null) {
			string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			Run (int.Parse (words [0]), words.Length > 1 ? Enum.Parse<KeyCode> (words [1]) : KeyCode.None);
			Console.WriteLine (Status ());
		}
		if (Engine.quit) Console.WriteLine ("Application.Quit: the run ends");
	}

	public static void Boot () {
		Engine.Reset ();
		Input.buttons ["Jump"] = KeyCode.Space;
		Input.buttons ["Roll"] = KeyCode.DownArrow;
		Engine.scenes = new Action[] { Menu, Game, Credits };
		Engine.Load (0);
	}

	public static void Run (int frames, KeyCode key) {
		for (int i = 0; i < frames && !Engine.quit; i++) {
			Engine.Step (1 / 60f, i == 0 ? key : KeyCode.None);
		}
	}

	static void Menu () {
		GameObject camera = new GameObject ("Camera");
		UI ui = camera.AddComponent<UI> ();
		ui.letterBox1 = new GameObject ("LetterBox1");
		ui.letterBox2 = new GameObject ("LetterBox2");
		ui.letterBox1.transform.parent = ui.letterBox2.transform.parent = camera.transform;
		new GameObject ("StartMenu").AddComponent<StartMenu> ();
	}

	static void Game () {
		GameObject monk = Box ("Monk", 0, 0.6f, 0.5f, 0.5f, 0);
		monk.GetComponent<BoxCollider2D> ().size = new Vector2 (0.4f, 0.9f);
		monk.AddComponent<Animator> ();
		Movement movement = monk.AddComponent<Movement> ();
		movement.speed = 1.2f;
		movement.gravity = 5;
		movement.collisionLayer = 1 << Ground;
		Geometry level = new GameObject ("Level").AddComponent<Geometry> ();
		level.firstFloor = Box ("Floor", 0, -0.1f, 4, 0.2f, Ground);
		// The prefab lies far below the run, where it touches nothing.
		level.floorPrefab = Box ("Floor", 0, -100, 4, 0.2f, Ground);
		// Offsets from a floor's centre: a raised bar to roll under, a low block to jump over, a last block.
		level.obstacles = new GameObject[] {
			Box ("Bar", 0.5f, 0.65f, 0.2f, 0.6f, Ground),
			Box ("Block", -1, 0.2f, 0.2f, 0.2f, Ground),
			Box ("Block", 1.5f, 0.2f, 0.2f, 0.2f, Ground)
		};
		new GameObject ("Background").AddComponent<Background> ();
		new GameObject ("Bamboo").AddComponent<Bamboo> ();
	}

	static void Credits () {
		new GameObject ("Credits").AddComponent<CreditsTimer> ();
	}

	static GameObject Box (string name, float x, float y, float width, float height, int layer) {
		GameObject box = new GameObject (name) { layer = layer };
		box.transform.position = new Vector3 (x, y);
		box.transform.localScale = new Vector3 (width, height, 1);
		box.AddComponent<BoxCollider2D> ();
		return box;
	}

	public static string Status () {
		string status = "frame " + Engine.frame + " scene " + SceneManager.GetActiveScene ().buildIndex + " camera " + UI._M.transform.position
			+ " letterboxes " + (UI._M.letterBox1.activeSelf ? "shown" : "hidden");
		GameObject monk = GameObject.Find ("Monk");
		if (monk) {
			Movement movement = monk.GetComponent<Movement> ();
			status += " | Monk " + monk.transform.position + " grounded " + movement.grounded + " jumping " + movement.jumping + " rolling " + movement.rolling;
		}
		foreach (string name in new string[] { "Background", "Bamboo" }) {
			GameObject o = GameObject.Find (name);
			if (o) status += " | " + name + " " + o.transform.position;
		}
		return status;
	}
}
