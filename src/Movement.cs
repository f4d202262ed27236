/*
 * Moves the player with a raycast controller instead of physics. Each LateUpdate sets a constant
 * rightward step and accumulates a downward step. It then casts short rays from the box collider
 * to clip that step against collisionLayer before translating. Ground rays end a jump, and forward
 * rays end the run by asking the UI manager to restart. Jump and Roll input act only while
 * grounded and not rolling. Update mirrors the jumping and rolling flags into the Animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Movement : MonoBehaviour {
    // Components
    private BoxCollider2D body;
	private Vector3 scale;
	private Vector2 toMove;
	public LayerMask collisionLayer;

    // Fields
    public float speed;
	public float height;
	public float gravity;
	[HideInInspector]
	public bool grounded;
	[HideInInspector]
	public bool colliding;
	[HideInInspector]
	public bool rolling;
	[HideInInspector]
	public bool jumping;
	private bool hasCollided = false;
	private Vector2 colPos;
	private Rect colRect;
	private Animator anim;

	void Start () {
		this.body = transform.GetComponent<BoxCollider2D>();
		this.scale = body.transform.localScale;
		this.anim = this.gameObject.GetComponent<Animator> ();
	}

	void Update() {
		if (jumping) {
			anim.SetBool ("IsJumping", true);
		} else {
			anim.SetBool ("IsJumping", false);
		}
		if (rolling) {
			anim.SetBool ("IsRolling", true);
		} else {
			anim.SetBool ("IsRolling", false);
		}
	}

	void LateUpdate () {
		toMove.x = speed * Time.deltaTime;
		// toMove.y is a per-frame displacement that keeps growing, so gravity changes it by
		// deltaTime squared; isGrounded clips it on landing.
		toMove.y -= gravity * Time.deltaTime * Time.deltaTime;

		// Ground rays run before jump input, so the upward toMove.y set below is not clipped this
		// frame.
		grounded = isGrounded ();
		// Once a wall hit is recorded the forward rays stop firing, so Restart is requested only
		// once.
		if (!hasCollided) {
			colliding = isColliding ();
		}

		if (Input.GetButtonDown("Jump") && grounded && !rolling) {
			grounded = false;
			jumping = true;
			toMove.y = 0.032f;
		}
		if (Input.GetButtonDown ("Roll") && grounded && !rolling) {
			StartCoroutine (Roll());
		}
		transform.Translate (toMove);
	}

	private bool isColliding() {
		float skinWidth = 0.005f;
		Vector2 RaycastOrigin = new Vector2 (body.bounds.max.x, body.bounds.min.y);
		float deltaY = body.size.y/2.2f * transform.localScale.y;
		// Three rays spaced deltaY apart, offset so they sit roughly evenly across the collider
		// height.
		float originY = (body.size.y/2 * transform.localScale.y - deltaY)/2;
		for (int i = 0; i < 3; i++) {
			RaycastHit2D hit = Physics2D.Raycast (RaycastOrigin + new Vector2 (0, originY + deltaY * i), Vector2.right, Mathf.Abs(toMove.x) + skinWidth, collisionLayer);
			Debug.DrawRay (RaycastOrigin + new Vector2 (0, originY + deltaY * i), Vector2.right * (Mathf.Abs(toMove.x) + skinWidth));

			if (hit.collider) {
				// A hit within the skin width stops horizontal motion, and a farther hit shortens
				// the step to the hit distance; both count as a crash and restart the level.
				if (hit.distance < skinWidth) {
					toMove.x = 0;
					colliding = true;
					hasCollided = true;
					UI._M.Restart ();
				} else {
					toMove.x = Mathf.Sign (toMove.x) * hit.distance;
					colliding = true;
					hasCollided = true;
					UI._M.Restart ();
				}
				return true;
			}
		}
		return false;
	}

	private bool isGrounded() {
		float skinWidth = 0.005f;
		// Origin is the collider's bottom-left corner raised by the skin width, plus half the
		// collider offset.
		Vector2 RaycastOrigin = new Vector2(transform.position.x, transform.position.y) + body.offset/2 +
			new Vector2(transform.localScale.x * -(body.size.x/2), transform.localScale.y * -(body.size.y/2 - skinWidth));
		float deltaX = body.size.x/2.2f * transform.localScale.x;
		float originX = (body.size.x/2 - deltaX)/2;
		for (int i = 0; i < 3; i++) {
			RaycastHit2D hit = Physics2D.Raycast (RaycastOrigin + new Vector2 (originX + deltaX * i, 0), Vector2.down, Mathf.Abs(toMove.y) + skinWidth, collisionLayer);
			Debug.DrawRay (RaycastOrigin + new Vector2 (originX + deltaX * i, 0), Vector2.down * (toMove.y + skinWidth));

			if (hit.collider) {
				if (hit.distance < skinWidth) {
					toMove.y = 0;
					grounded = true;
					jumping = false;
				} else {
					// Shortens the fall so the feet stop a skin width above the surface: a hit at
					// 0.02 with toMove.y -0.05 gives -0.015.
					toMove.y = Mathf.Sign (toMove.y) * (hit.distance - skinWidth);
					grounded = true;
					jumping = false;
				}
				return true;
			}
		}
		return false;
	}

	private IEnumerator Roll() {
		// Halves the collider height and shifts its offset for 0.6 s; the later lines undo both
		// changes exactly, restoring the standing shape.
		body.size = new Vector2(body.size.x, body.size.y/2);
		body.offset = body.offset - new Vector2(-transform.localScale.x, 0.1f + scale.y * transform.localScale.y/2);
		rolling = true;
		yield return new WaitForSeconds (0.6f);
		body.size = new Vector2(body.size.x, body.size.y*2);
		body.offset = body.offset + new Vector2(-transform.localScale.x, 0.1f + scale.y * transform.localScale.y/2);
		rolling = false;
		yield return null;
	}

	/// <summary>
	/// Used by the UI manager to freeze and resume the run around a restart.
	/// </summary>
	public void SetSpeed(float f) {
		speed = f;
	}
}
