/*
 * Moves a fish slowly left or right, reversing at the water edge. The heading and speed are chosen
 * lazily on the first update after each recycle, and the instance is pooled in the same way as the
 * attack action.
 */
using UnityEngine;

public class fishAction_idle : fishAction {
	
	float targetX;
	float idleSpeed;
	
	public static System.Collections.Generic.List<fishAction> pool = new System.Collections.Generic.List<fishAction>();
	
	public static fishAction getNew(fish f) {
		recycle(f);
		int inx = pool.Count - 1;
		fishAction temp = pool[inx];
		pool.RemoveAt(inx);
		(temp as fishAction_idle).init(f);
		return temp;
	}
	
	public override void recycle() {
		thisFish = null;
		initialized = false;
		targetX = 0f;
		idleSpeed = 0f;
		
		pool.Add(this);
	}
	
	public void setup() {
		if (Random.Range(0, 2) == 0) {
			// Picks a side at random; the target lies at x = ±2, and update flips it whenever the
			// water edge is reached.
			targetX = -2f;
		}
		else {
			targetX = 2f;
		}
		// Per-frame speed of 0.0012 to 0.0018.
		idleSpeed = Random.Range(0.8f, 1.2f) * 0.0015f;
	}
	
	public void init(fish f) {
		thisFish = f;
		if (thisFish.trans) {
			thisFish.trans.animation.CrossFade("swim_01", 0.25f);
			thisFish.trans.parent = null;
		}
	}
	
	public override void update() {

		JMProfiler.Begin("updatefish_idle");
		//NEW:bubbles
		if (_setup.bubblesEnabled) {
			moose.bubbles.transform.position = thisFish.goreBone.position;
			moose.bubbles.Emit(Random.Range(0, 2));
		}
		
		//NEW:
		thisFish.flock = false;
		
		// initialized is false after recycle, so each reuse picks a fresh direction and speed.
		if (!initialized) {
			initialized = true;
			setup();
		}
		
        // Velocity eases toward the target very gradually, by idleSpeed × 0.0125 per frame, and is
        // capped at idleSpeed.
        thisFish.velocity = Vector3.Lerp(thisFish.velocity, new Vector3(targetX, 0f, 0f), idleSpeed * 0.0125f);
        thisFish.velocity = Vector3.ClampMagnitude(thisFish.velocity, idleSpeed);

        thisFish.trans.position =
            Vector3.MoveTowards(thisFish.trans.position,
                thisFish.trans.position + thisFish.velocity,
                idleSpeed);

        Vector2 lookDir = new Vector3(thisFish.velocity.x, 0f, -0.01f).normalized;
        if (lookDir != Vector2.zero) {
            //rotate to face the target
            thisFish.trans.rotation = Quaternion.LookRotation(lookDir, Vector3.up);
        }
		
		// Flipping targetX makes the velocity ease back the other way over the following frames.
		if (atWaterEdge(thisFish.trans.position.x, thisFish.trans.position.y, targetX)) {
			targetX *= -1f;
		}

		JMProfiler.End();
    }
}
