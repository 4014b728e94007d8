/*
 * Moves a thrown fish or eyeball through the air and the water until it hits the hat, is missed,
 * or sinks off screen. getNew pulls a pooled instance and init sets the launch velocity. update
 * then runs each frame: it moves by the velocity, applies gravity, splashes on water crossings,
 * bounces off water edges and tests hat colliders. Each exit path hands thisFish.currentAction to
 * an impale, attack or eyeball action, or recycles a dead fish, and returns at once.
 */
using UnityEngine;
using System.Collections.Generic;

//stuff for fish being thrown
public class fishAction_throw : fishAction
{
    public fishThrow state = fishThrow.grab;

    public Vector3 velocity;
    public bool goingUp = true;
    public bool bounce;
    public bool hasBounced;
    Vector3 lastPos;
    public bool dead;

    /// <summary>
    /// Launch time; update sets it to -1 on its first run, so the replacement-fish logic fires once
    /// per throw.
    /// </summary>
    public float time;

    public bool aboveWater;

    /// <summary>
    /// Counts collider misses across frames; -1 means the hat has already been told about the miss.
    /// </summary>
    public int missed;

    /// <summary>
    /// Slot in control.comboCheck, or -1 when there is none; init also accepts -999 to mean the
    /// given velocity is used as it is.
    /// </summary>
    public int comboInx;

    public bool returnEyeball;

    public static List<fishAction> pool = new List<fishAction>();
    public static fishAction getNew(fish f, Vector3 v, int cInx)
    {
        recycle(f);

        // Pops the last pooled instance, so the pool must not be empty here.
        int inx = pool.Count - 1;
        fishAction s = pool[inx];
        pool.RemoveAt(inx);
        (s as fishAction_throw).init(f,v,cInx);
        return s;
    }
    public override void recycle()
    {
        thisFish = null;
        initialized = false;
        state = fishThrow.grab;
        velocity = Vector3.zero;
        goingUp = true;
        bounce = false;
        hasBounced = false;
        lastPos = Vector3.zero;
        dead = false;
        time = 0;
        aboveWater = false;
        missed = 0;
        comboInx = -1;
        returnEyeball = false;
        pool.Add(this);
    }
    public void init(fish f, Vector3 v, int cInx)
    {
        thisFish = f;

        thisFish.trans.parent = null;
        // Flattens the throw to the XY plane and mirrors its horizontal direction.
        v[2] = 0;
        v[0] *= -1;

        if (cInx != -999)
        {
            // Scales speed by distance from the hat. For example, distance 0.6 at y -0.5 gives dis
            // 0.35, then Lerp(0, 0.35, 0.5) = 0.175, a factor of 1.0875 and a speed of 0.054375.
            // Lerp clamps |y| to 0–1.
            float dis = Vector3.Distance(moose.currentHat.geo.transform.position, f.trans.position);
            dis = Mathf.Max(0, dis - 0.25f);
            dis = Mathf.Min(dis, 0.5f);
            dis = Mathf.Lerp(0, dis, Mathf.Abs(f.trans.position.y));

            float velocityFactor = 1 + dis * 0.5f;

            velocity = v.normalized * 0.05f * velocityFactor;
        }
        else
        {
            // With -999 the incoming vector is kept at its length instead of being normalised.
            velocity = v;
        }

        if (_setup.state == setupState.mooseSacrifice)
        {
            velocity *= 1.15f;
        }

        comboInx = cInx;

        Vector3 pos = thisFish.trans.position;
        if (thisFish.type == fishType.fish)
        { 
            // Only fish, not eyeballs, are moved to a fixed depth.
            pos.z = -0.1f;
        }
       
        thisFish.trans.position = pos;

        thisFish.fishGore1.enabled = false;
        thisFish.fishGore2.enabled = false;
        thisFish.fishGore3.enabled = false;
        thisFish.fishGore4.enabled = false;

        time = Time.time;
        aboveWater = false;
    }
    public override void update()
    {
        JMProfiler.Begin("updatefish_throw");

        if (time >= 0)
        {
            time = -1;

            if (thisFish.type == fishType.fish && _setup.state != setupState.mooseSacrifice && _setup.state != setupState.mooseSwimmingPracticeStart)
            {
                bool replaceFish = false;

                // While combo fish remain, one is used up per throw. A replacement is spawned
                // unless the first attacking fish in activeFish has heliHitCount at or below zero;
                // the break means only that first attacker is checked.
                if (scoreCounter.comboFishCounter > 0)
                {
                    bool aboutToHit = false;

                    for (int i = 0; i < fish.activeFish.Count; i++)
                    {
                        if (fish.activeFish[i].currentAction is fishAction_attack)
                        {
                            if (fish.activeFish[i].heliHitCount <= 0)
                            {
                                aboutToHit = true;
                            }
                            break;
                        }
                    }

                    scoreCounter.comboFishCounter--;
                    if (!aboutToHit)
                    {
                        replaceFish = true;
                    }
                }
                else
                {
                    replaceFish = true;
                }

                // The thrown fish itself must also have heliHitCount at or below zero for a
                // replacement to spawn.
                if (replaceFish && thisFish.heliHitCount <= 0)
                {
                    fish.addNewFish();
                }
            }
        }

        float speedFactor = 1;

        Vector3 collSpeed = Vector3.zero;

        // Velocity is a per-frame displacement with no deltaTime, while the gravity applied below
        // does use deltaTime.
        thisFish.trans.position += velocity * speedFactor;

        if (thisFish.type == fishType.eyeball)
        {
            Vector3 pos = thisFish.trans.position;
            
            float eyeTargZ = -0.35f;

            if (!goingUp)
            {
                if (pos.y > -0.2f)
                {
                    eyeTargZ = -0.2f;
                }
                pos.z = Mathf.Lerp(pos.z, eyeTargZ, Time.deltaTime * 5f);
            }
            else
            {
                pos.z = -0.15f;
            }

            thisFish.trans.position = pos;
        }

        // Gravity stops once the fish falls below -0.05, so the underwater damping further down
        // can bring it to rest.
        if (goingUp || thisFish.trans.position.y >= -0.05f)
        {
            velocity += new Vector3(0, -0.115f * Time.deltaTime, 0) * speedFactor;
        }

        // The water line follows the moose's buoyancy at this x; the aboveWater flag makes each
        // crossing splash and play audio once.
        float waterHeight = -0.1f + (_setup.getMooseBouyancy(thisFish.trans.position.x)-1);

        if (!aboveWater && waterHeight < thisFish.trans.position.y)
        {
            aboveWater = true;
            _setup.mooseSplash(thisFish.trans.position.x, 1.5f, true);
            playAudio.thisScript.splashes_out.playClip();
        }
        else if (aboveWater && waterHeight > thisFish.trans.position.y)
        {
            aboveWater = false;
            _setup.mooseSplash(thisFish.trans.position.x, -1.5f, true);
            playAudio.thisScript.splashes_in.playClip();
        }


        // goingUp is never set back to true during a throw.
        if (velocity.y <= 0)
        {
            goingUp = false;
        }

        float above = 0;


        float bounceEdge = 0.015f;
        float waterEdge = 0.025f;


        collSpeed = velocity;

        // While bouncing, the fish is held at waterEdge and its downward speed is reflected and
        // damped by 1 - deltaTime*10 (about 0.83 at 60 fps). The -1000 check pushes it right and
        // the 1000 check pushes it left, up to 0.05. Zeroing collSpeed's y keeps it facing
        // horizontally.
        if (bounce)
        {
            collSpeed[1] = 0;

            if (thisFish.trans.position.y <= waterEdge)
            {
                Vector3 pos = thisFish.trans.position;
                pos.y = waterEdge;
                thisFish.trans.position = pos;

                thisFish.trans.animation.Play("bounce");

                if (velocity.y < 0)
                {
                    playAudio.thisScript.fish_bounces.playClip(Random.Range(0.45f, 0.6f));

                    velocity.y *= -1;

                    velocity *= 1 - Time.deltaTime * 10;
                }

                if (atWaterEdge(thisFish.trans.position.x, waterEdge, -1000, ref above))
                {
                    if (velocity.x < 0.05f)
                    {
                        velocity.x += 0.1f * Time.deltaTime;
                    }
                }
                else if (atWaterEdge(thisFish.trans.position.x, waterEdge, 1000, ref above))
                {
                    if (velocity.x > -0.05f)
                    {
                        velocity.x -= 0.1f * Time.deltaTime;
                    }
                }
            }
            else 
            {
                if (atWaterEdge(thisFish.trans.position.x, waterEdge, -1000, ref above))
                {
                    //hit water edge!
                }
                else if (atWaterEdge(thisFish.trans.position.x, waterEdge, 1000, ref above))
                {
                    //hit water edge!
                }
                else
                {
                    // Leaving both edge zones above waterEdge ends the bounce.
                    bounce = false;
                }
            }
        }
        

        //bubbles...
        if (thisFish.trans.position.y <= -0.05f)
        {
            moose.bubbles.transform.position = thisFish.trans.position;
            // The integer Random.Range excludes its maximum, so 0 to 3 bubbles are emitted per
            // frame.
            moose.bubbles.Emit(Random.Range(0, 4));
        }

        //collisions

        if (thisFish.trans.position.y < -0.05f && velocity[1] < 0)
        {
            // A fish sinking underwater turns to face level.
            collSpeed[1] = 0;
        }

        bool hitable = true;

        if (moose.currentHat.type == hatType.heli)
        {
            if (thisFish.ignoreHeli)
            {
                hitable = false;
            }
        }


        // Once hasBounced is set, no hat hit is tested for the rest of the throw. For hats hit
        // from below, colliders above the fish are skipped.
        if (velocity[1] < 0 || moose.currentHat.canHitFromBelow())
        {
            //we only want to handle collisions if going down!
            if (!dead && !hasBounced && hitable)
            {
                Vector3 fishPos = thisFish.trans.position;
                Vector3 lastFishPos = lastPos;

                lastFishPos[2] = 0;
                fishPos[2] = 0;

                for (int i = 0; i < moose.currentHat.colliders.Count; i++)
                {
                    bool canHitCollider = true;
                    if (moose.currentHat.canHitFromBelow())
                    {
                        if (moose.currentHat.colliders[i].position.y > fishPos.y)
                        {
                            canHitCollider = false;
                        }

                    }

                    //don't collide with hats underwater.
                    if ((moose.currentHat.colliders[i].position.y > -0.1f) && canHitCollider)
                    {
                        Vector3 collPos = moose.currentHat.colliders[i].position;
                        collPos[2] = 0;

                        Vector3 collDir = moose.currentHat.colliders[i].up * 0.0175f;
                        collDir[2] = 0;

                        // The hit test is in the XY plane only, since z was zeroed on both points.
                        if (Vector3.Distance(collPos, fishPos) < moose.currentHat.collDist)
                        {
                            // Layer 10 at full weight plays the hat bounce over the moose's
                            // lower-layer animations, and Rewind restarts it if it is already
                            // running.
                            _setup.mooseTrans.animation["hat_bounce"].layer = 10;
                            _setup.mooseTrans.animation["hat_bounce"].weight = 1;
                            _setup.mooseTrans.animation.Rewind("hat_bounce");
                            _setup.mooseTrans.animation.Play("hat_bounce");

                            scoreCounter.addBonk();

                            // Counts this hit toward the throw's combo slot; out-of-range slots,
                            // including -1 and -999, are skipped.
                            if (comboInx >= 0 && comboInx < control.comboCheck.Length)
                            {
                                control.comboCheck[comboInx]++;
                                if (control.comboCheck[comboInx] >= 1)
                                {
                                    fish.combo();
                                }
                            }

                            bool healOnly = false;
                            // A false result from bonk makes the sound word heal-only.
                            if (!thisFish.bonk())
                            {
                                healOnly = true;
                            }

                            moose.currentHat.addSoundWord(thisFish.trans.position, thisFish.type, healOnly);

                            if (moose.currentHat.type == hatType.rivergod)
                            {
                                // The river god hat impales fish instead of the normal hit until
                                // five are stacked. Returning at once stops this update from
                                // running on after currentAction is replaced.
                                if (moose.currentHat.impaledFishCount < 5)
                                {
                                    thisFish.trans.animation.Play("dead");

                                    // In sub-state 51 this clears the eye state at
                                    // thisFish.eyeballInx and moves to sub-state 70.
                                    if (_setup.subState == 51)
                                    {
                                        hats.rivergod_eyeStates[thisFish.eyeballInx] = false;

                                        _setup.subState = 70;
                                    }

                                    thisFish.currentAction = fishAction_impale.getNew(thisFish);
                                    JMProfiler.End();
                                    return;
                                }
                            }

                            moose.currentHat.fishHit(i);

                            // A hit during practice start hides the tutorial finger, spawns a fish
                            // and starts normal swimming.
                            if (_setup.state == setupState.mooseSwimmingPracticeStart)
                            {
                                _setup.tutorial_finger.SetActive(false);
                                fish.addNewFish();
                                _setup.state = setupState.mooseSwimming;
                            }

                            JMProfiler.End();
                            return;
                        }
                        else
                        {
                            // Adds one for each collider above the fish on every frame, so the
                            // total builds up over time. With 3 colliders, one collider staying
                            // above the fish for 3 frames is enough.
                            if (missed >= 0)
                            {

                                if (moose.currentHat.colliders[i].position.y > thisFish.trans.position.y)
                                {
                                    missed++;
                                }
                            }
                        }

                    }
                }

                // Setting -1 stops the counting, so missed() is called once per throw.
                if (missed >= moose.currentHat.colliders.Count)
                {
                    moose.currentHat.missed();
                    missed = -1;
                }
            }
        }

        
        // Below waterEdge, probes bounceEdge to each side; moving into an edge reverses x and
        // halves the whole velocity.
        if (thisFish.trans.position.y <= waterEdge)
        {
            if (atWaterEdge(thisFish.trans.position.x + bounceEdge, thisFish.trans.position.y, -1000, ref above))
            {
                if (velocity.x < 0)
                {
                    velocity.x *= -1;
                    velocity *= 0.5f;
                }

            }
            else if (atWaterEdge(thisFish.trans.position.x - bounceEdge, thisFish.trans.position.y, 1000, ref above))
            {
                if (velocity.x > 0)
                {
                    velocity.x *= -1;
                    velocity *= 0.5f;
                }
            }
        }

        // Above waterEdge, touching an edge starts bounce mode, and hasBounced disables hat hits
        // for this throw.
        if (thisFish.trans.position.y > waterEdge && !dead)
        {
            if (atWaterEdge(thisFish.trans.position.x, 0, -1000, ref above))
            {
                //bounce! (hit left edge)

                bounce = true;
                hasBounced = true;
            }
            else if (atWaterEdge(thisFish.trans.position.x, 0, 1000, ref above))
            {
                //bounce! (hit right edge)

                bounce = true;
                hasBounced = true;
            }
        }


        if (!goingUp && thisFish.trans.position.y < -0.05f)
        {
            // Once sinking underwater, the fish can be hit by a heli hat again.
            thisFish.ignoreHeli = false;

            float speed = velocity.magnitude;

            if (thisFish.type == fishType.fish)
            {
                if (!dead)
                {
                    thisFish.trans.animation.CrossFade("swim_fast", 0.35f);
                    // Damping is 0.9 per frame with no gravity underwater: a fish entering at 0.05
                    // drops below 0.005 after 22 frames (0.05 × 0.9^22 ≈ 0.0049), then becomes an
                    // attacker and counts as a miss.
                    velocity *= 0.9f;
                }
                else if (speed > 0.01f)
                {
                    // Dead fish stop being damped at 0.01, so they keep drifting until they leave
                    // the view.
                    velocity *= 0.9f;
                }

                if (velocity.magnitude < 0.005f && !dead)
                {
                    thisFish.addMiss();
                    thisFish.currentAction = fishAction_attack.getNew(thisFish);
                    scoreCounter.addMiss();
                    JMProfiler.End();
                    return;
                }

            }
            else if (thisFish.type == fishType.eyeball)
            {
                returnEyeball = true;

                // Eyeballs steer back toward their parent at 0.0175 per frame, blended in at
                // deltaTime*5.
                Vector3 dir =(thisFish.eyeballParent.position - thisFish.trans.position).normalized * 0.0175f;

                velocity = Vector3.Lerp(velocity, dir, Time.deltaTime * 5);

                Vector2 v1 = new Vector2(thisFish.trans.position.x, thisFish.trans.position.y);
                Vector2 v2 = new Vector2(thisFish.eyeballParent.position.x, thisFish.eyeballParent.position.y);

                float dist = Vector2.Distance(v1, v2);

                // Within 0.01 in XY the eyeball docks, becomes an eyeball action and counts as a
                // miss. In sub-state 51 it also uses up one eye jab, moves to sub-state 60,
                // splatters 10–14 particles at the eye root and sets the eye state true.
                if (dist < 0.01f)
                {
                    if (_setup.subState == 51)
                    {
                        _setup.eyeJabCount--;

                        _setup.subState = 60;

                        moose.splat_02.pe.minEnergy = 1.5f;
                        moose.splat_02.pe.maxEnergy = 3.5f;
                        Vector3 emPos = hats.rivergod_eyeRoots[thisFish.eyeballInx].position + new Vector3(0, 0, 0.05f);

                        moose.splat_02.transform.position = emPos;
                        moose.splat_02.pe.minSize = 0.15f;
                        moose.splat_02.pe.maxSize = 0.225f;
                        moose.splat_02.Emit(Random.Range(10, 15));

                        hats.rivergod_eyeStates[thisFish.eyeballInx] = true;

                        playAudio.thisScript.rivergod_suction.playClip();
                    }

                    thisFish.setType(fishType.eyeball);
                    thisFish.currentAction = fishAction_eyeball.getNew(thisFish, thisFish.eyeballParent);
                    scoreCounter.addMiss();
                    JMProfiler.End();
                    return;
                }
            }
        }


        if (dead)
        {
            Material m = thisFish.fishBody.sharedMaterial;

            // Fades the body material toward grey; because this edits sharedMaterial, the tint
            // reaches every renderer that uses that material.
            m.color = Color.Lerp(m.color, new Color(0.6f, 0.6f, 0.6f, 1), Time.deltaTime * 1.5f);

            thisFish.fishBody.sharedMaterial = m;

            Vector3 fPos = _setup.cam.WorldToViewportPoint(thisFish.trans.position);
            // Removed and recycled once it is 10% below the bottom of the camera view.
            if (fPos.y < -0.1f)
            {
                fish.activeFish.Remove(thisFish);
                fishAction.recycle(thisFish);
                JMProfiler.End();
                return;
            }
        }
        //rotation
        else if (collSpeed != Vector3.zero)
        {
            Quaternion targetRot = Quaternion.LookRotation(collSpeed, Vector3.up);

            // Blends 15% of the way toward the travel direction each frame.
            thisFish.trans.rotation = Quaternion.Lerp(thisFish.trans.rotation, targetRot, 0.15f);
        }


        lastPos = thisFish.trans.position;

        JMProfiler.End();
    }
}
