/*
 * Drives the program's Boot and Run through the stub engine and checks the scene index, the monk's
 * Movement flags and Animator bools, collider sizes, cloned floors and timing. Play boots into the
 * menu and presses Return once to reach the game before running the given frames. The property
 * helpers look the Monk up again on each use, so after a restart they refer to the new one. Frames
 * last 1/60 s, so 60 frames is one second of unscaled time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test plays through the start's scenes, frames and keys (example/Program.cs).
public class GameTests {
	/// <summary>
	/// Find skips destroyed and inactive objects, so this is null once the monk is gone, and
	/// Movement and Animator then throw.
	/// </summary>
	static GameObject Monk => GameObject.Find ("Monk");
	static Movement Movement => Monk.GetComponent<Movement> ();
	static Animator Animator => Monk.GetComponent<Animator> ();

	static void Run (int frames, KeyCode key = KeyCode.None) => Program.Run (frames, key);

	static void Play (int frames) {
		Program.Boot ();
		Run (1, KeyCode.Return);
		Run (frames);
	}

	/// <summary>
	/// Only clones count, so firstFloor and the prefab far below are left out; the order is the
	/// order of creation.
	/// </summary>
	static float[] Floors () =>
		Engine.objects.Where (o => o.name == "Floor(Clone)").Select (o => o.transform.position.x).ToArray ();

	static int Obstacles () =>
		Engine.objects.Count (o => o.name == "Block(Clone)" || o.name == "Bar(Clone)");

	[Fact]
	public void AnyKeyInTheMenuOrStartGameStartsTheGame () {
		Program.Boot ();
		Run (5);
		// Frames without a key leave the menu alone; a requested load applies at the end of the
		// same Step, so one frame with Return is enough.
		Assert.Equal (0, Engine.scene);
		Run (1, KeyCode.Return);
		Assert.Equal (1, Engine.scene);
		Program.Boot ();
		UI._M.StartGame ();
		Run (1);
		Assert.Equal (1, Engine.scene);
	}

	[Fact]
	public void EscapeQuitsInTheMenuAndReturnsToItFromTheGameAndTheEnd () {
		Program.Boot ();
		Run (1, KeyCode.Escape);
		Assert.True (Engine.quit);
		Play (5);
		Run (1, KeyCode.Escape);
		Assert.Equal (0, Engine.scene);
		UI._M.EndGame ();
		Run (5);
		Run (1, KeyCode.Escape);
		Assert.Equal (0, Engine.scene);
		Assert.False (Engine.quit);
	}

	[Fact]
	public void OneCameraFollowsTheMonkAndShowsTheLetterboxesInTheGameOnly () {
		Program.Boot ();
		UI camera = UI._M;
		Run (1);
		Assert.False (camera.letterBox1.activeSelf);
		Run (1, KeyCode.Return);
		Run (30);
		Assert.Equal (Monk.transform.position.x, camera.transform.position.x, 1);
		// The camera sits at z = -10 in front of the scene.
		Assert.Equal (0.74f, camera.transform.position.y);
		Assert.Equal (-10f, camera.transform.position.z);
		Assert.True (camera.letterBox1.activeSelf && camera.letterBox2.activeSelf);
		UI._M.EndGame ();
		Run (2);
		Assert.False (camera.letterBox1.activeSelf || camera.letterBox2.activeSelf);
		Assert.Equal (new Vector3 (0, 0, -10), camera.transform.position);
		Run (1, KeyCode.Escape);
		Run (1);
		// Going back through the menu leaves the same UI instance and no second object with a UI.
		Assert.Same (camera, UI._M);
		Assert.Single (Engine.objects, o => o.GetComponent<UI> () != null);
	}

	[Fact]
	public void TheMonkRunsRightFallsAndLandsOnTheFloor () {
		Play (10);
		Assert.False (Movement.grounded);
		Assert.True (Monk.transform.position.y < 0.59f);
		Run (30);
		Assert.True (Movement.grounded);
		// The floor's top is at -0.1 + 0.2 / 2 = 0, so the landed monk's feet sit at 0.
		Assert.InRange (Monk.GetComponent<BoxCollider2D> ().bounds.min.y, 0, 0.01f);
		float x = Monk.transform.position.x;
		Run (60);
		// 60 frames at 1/60 s is one second, so speed 1.2 moves him 1.2 to the right.
		Assert.Equal (x + 1.2f, Monk.transform.position.x, 2);
	}

	[Fact]
	public void JumpLiftsAGroundedMonkOnlyAndHeLandsAgain () {
		Play (30);
		float ground = Monk.transform.position.y;
		Run (1, KeyCode.Space);
		Assert.True (Movement.jumping);
		Run (35);
		Assert.True (Animator.GetBool ("IsJumping"));
		float y = Monk.transform.position.y;
		Run (1, KeyCode.Space);
		// A second Space in mid-air does not lift him again.
		Assert.True (Monk.transform.position.y < y);
		Run (30);
		Assert.True (Movement.grounded);
		Assert.False (Movement.jumping || Animator.GetBool ("IsJumping"));
		Assert.Equal (ground, Monk.transform.position.y, 2);
		// A Space one frame after a roll starts does not set jumping.
		Run (1, KeyCode.DownArrow);
		Run (1, KeyCode.Space);
		Assert.False (Movement.jumping);
	}

	[Fact]
	public void RollHalvesTheColliderForSixTenthsOfASecondOnTheGroundOnly () {
		Play (30);
		BoxCollider2D body = Monk.GetComponent<BoxCollider2D> ();
		Run (1, KeyCode.DownArrow);
		Assert.True (Movement.rolling);
		Run (32);
		Assert.True (Movement.grounded && Animator.GetBool ("IsRolling"));
		// The roll halves the height from 0.9 to 0.45. 33 frames is 0.55 s, still rolling; 39
		// frames is 0.65 s, past the 0.6 s.
		Assert.Equal (0.45f, body.size.y, 3);
		Run (6);
		Assert.False (Movement.rolling || Animator.GetBool ("IsRolling"));
		Assert.Equal (new Vector2 (0.4f, 0.9f), body.size);
		Assert.Equal (new Vector2 (0, 0), body.offset);
		Run (1, KeyCode.Space);
		// A roll is refused in the frame after a jump starts, and the collider keeps its full
		// height.
		Run (1, KeyCode.DownArrow);
		Assert.False (Movement.rolling);
		Assert.Equal (0.9f, body.size.y);
	}

	[Fact]
	public void ACrashStopsTheMonkSlowsTimeAndRestartsTheLevelOnce () {
		Play (230);
		GameObject monk = Monk;
		float x = monk.transform.position.x;
		Assert.True (Movement.colliding);
		Assert.Equal (0.1f, Time.timeScale);
		Run (30);
		Assert.Same (monk, Monk);
		Assert.Equal (x, monk.transform.position.x);
		// Steps one frame at a time, for at most 40, until the restart replaces the monk.
		for (int i = 0; i < 40 && Monk == monk; i++) Run (1);
		Assert.Equal (1f, Time.timeScale);
		Assert.NotSame (monk, Monk);
		monk = Monk;
		// The new monk is still the same after another second, so the level restarts only once.
		Run (60);
		Assert.Same (monk, Monk);
	}

	[Fact]
	public void ACrashWhileDescendingLeavesTheMonkAtTheObstacle () {
		Play (173);
		Run (1, KeyCode.Space);
		Run (46);
		Assert.True (Movement.colliding);
		// The first bar's left edge is at x = 4.4.
		Assert.Equal (4.4f, Monk.GetComponent<BoxCollider2D> ().bounds.max.x, 3);
	}

	[Fact]
	public void TheLevelAddsFloorsAheadAndEndsWhenTheObstaclesRunOut () {
		Play (199);
		Geometry level = GameObject.Find ("Level").GetComponent<Geometry> ();
		// Each floor is 4 wide and the first sits at 0, so the clones follow at 4 and 8.
		Assert.Equal (new float[] { 4, 8 }, Floors ());
		Assert.Equal (3, Obstacles ());
		Run (127, KeyCode.DownArrow);
		Assert.Equal (new float[] { 4, 8, 12 }, Floors ());
		Assert.Equal (6, Obstacles ());
		Assert.False (level.firstFloor);
		Run (74, KeyCode.Space);
		Run (100, KeyCode.DownArrow);
		// The switch to the end scene applies one frame later.
		Assert.Equal (1, Engine.scene);
		Run (1);
		Assert.Equal (2, Engine.scene);
	}

	[Fact]
	public void WithoutAMonkTheLevelLogsNoPlayer () {
		Play (5);
		StringWriter log = new StringWriter ();
		Console.SetOut (log);
		UnityEngine.Object.Destroy (Monk);
		Run (1);
		Assert.Contains ("No player", log.ToString ());
	}

	[Fact]
	public void TheBackgroundFollowsTheCameraDriftsRightAndGoesWhenNothingIsFollowed () {
		Play (2);
		Transform background = GameObject.Find ("Background").transform;
		Assert.Same (UI._M.transform, background.parent);
		float x = background.localPosition.x;
		Run (60);
		// The background drifts 0.01 per second relative to the camera.
		Assert.Equal (x + 0.01f, background.localPosition.x, 4);
		UI._M.EndGame ();
		Run (2);
		Assert.Null (GameObject.Find ("Background"));
	}

	[Fact]
	public void TheBambooDriftsLeftWithFrameTime () {
		Play (1);
		Transform bamboo = GameObject.Find ("Bamboo").transform;
		float x = bamboo.position.x;
		Run (60);
		// The bamboo drifts 0.05 per second to the left.
		Assert.Equal (x - 0.05f, bamboo.position.x, 4);
	}

	[Fact]
	public void TheCreditsLoadTheEndSceneAgainAfterSixSeconds () {
		Program.Boot ();
		UI._M.EndGame ();
		Run (1);
		GameObject credits = GameObject.Find ("Credits");
		// 356 frames is just under six seconds, so the same Credits remains; ten more frames pass
		// six, and a fresh Credits appears in scene 2.
		Run (355);
		Assert.Same (credits, GameObject.Find ("Credits"));
		Run (10);
		Assert.NotSame (credits, GameObject.Find ("Credits"));
		Assert.Equal (2, Engine.scene);
	}
}
