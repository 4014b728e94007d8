/*
 * Pins a fish onto the current hat's first collider as a stacked trophy. getNew pulls a pooled
 * instance and runs init, update then eases the fish toward a height set by its place in the
 * stack, and recycle resets the fields and returns the instance to the pool. The hat's
 * impaledFishCount orders the stack, and reaching five starts the sacrifice sequence.
 */
using UnityEngine;
using System.Collections.Generic;

public class fishAction_impale : fishAction
{
    public float fishCount;

    public float time;

    public Vector3 targetPos = Vector3.zero;

    public static List<fishAction> pool = new List<fishAction>();

    public static fishAction getNew(fish f)
    {
        recycle(f);

        // Pops the last pooled instance, so the pool must hold at least one entry once recycle(f)
        // has run.
        int inx = pool.Count - 1;
        fishAction s = pool[inx];
        pool.RemoveAt(inx);
        (s as fishAction_impale).init(f);
        return s;
    }
    public override void recycle()
    {
        thisFish = null;
        initialized = false;

        fishCount = 0;
        time = 0;
        targetPos = Vector3.zero;
        pool.Add(this);
    }
    public void init(fish f)
    {
        time = Time.time;

        thisFish = f;
        // Stands the fish upright on x with a random spin about y, so stacked fish don't all face
        // the same way.
        Vector3 rot = new Vector3(90, Random.Range(0,360), 0);
        thisFish.trans.parent = moose.currentHat.colliders[0].transform;
        thisFish.trans.position = moose.currentHat.colliders[0].position;
        thisFish.trans.localEulerAngles = rot;
        thisFish.trans.animation.Play("bite_open_dead");
        thisFish.trans.animation["bite_open_dead"].speed = 1;
        // Starts the death pose 9% into the clip, and update slows it by 5% each frame so it
        // freezes in place.
        thisFish.trans.animation["bite_open_dead"].time = thisFish.trans.animation["bite_open_dead"].length * 0.09f;
        moose.currentHat.impaledFishCount++;

        // Read after the increment, so the first impaled fish gets slot 1 and keeps it while the
        // counter grows.
        fishCount = moose.currentHat.impaledFishCount;

        thisFish.fishBody.sharedMaterial = thisFish.bloodyMat;

        moose.slice_02.transform.position = thisFish.trans.position;
        moose.slice_02.Emit();

        hats.hGeo.animation.Play("rivergod_blood");

        // Only the fifth impale triggers this, and only while swimming with the river god not yet
        // beaten; it switches to the sacrifice state, resets its timer and sub-state, and calls
        // scareAllFish.
        if (moose.currentHat.impaledFishCount == 5)
        {
            if (_setup.state == setupState.mooseSwimming || _setup.state == setupState.mooseSwimming_worried)
            {
                if (!_setup.rivergodBeaten)
                {
                    _setup.state = setupState.mooseSacrifice;
                    _setup.sacrificeState = 1;
                    _setup.time = Time.time;
                    _setup.subState = 0;

                    fish.scareAllFish();

                    playAudio.playENV(playAudio.thisScript.rivergod_distant_roar, 1, Random.Range(0.9f, 1.1f));
                }
            }
        }
    }
    public override void update()
    {
        JMProfiler.Begin("updatefish_impale");

        thisFish.flock = false;
        thisFish.trans.animation["bite_open_dead"].speed *= 0.95f;

        if (thisFish.type == fishType.fish)
        { 
            // Stacks fish 0.0185 apart upward from -0.1: slot 1 sits at -0.1, and slot 3 at -0.1 +
            // 0.037 = -0.063.
            targetPos = new Vector3(0, -0.1f + 0.0185f * (fishCount - 1), 0);
        }
        else if (thisFish.type == fishType.eyeball)
        {
            targetPos = new Vector3(0, -0.05f, 0);
        }


        thisFish.trans.localPosition = Vector3.Lerp(thisFish.trans.localPosition, targetPos, Time.deltaTime * 2.5f);


        JMProfiler.End();
    }
}
