/*
 * Pooled action that turns a fish into an eyeball fixed to a parent transform: getNew takes the
 * last pooled instance and binds it, and recycle unbinds it and puts it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class fishAction_eyeball : fishAction {
    public fishAction_eyeball() { }

    public static List<fishAction> pool = new List<fishAction>();

    public static fishAction getNew(fish f, Transform parent) {
        fishAction.recycle(f);
        // The pool must already hold an instance; the fish's current action is recycled first, so
        // its own previous eyeball action returns to the pool before one is taken.
        int ind = pool.Count - 1;
        fishAction obj = pool[ind];
        pool.RemoveAt(ind);
        (obj as fishAction_eyeball).init(f, parent);
        return obj;
    }

    public override void recycle() {
        thisFish = null;
        initialized = false;
        pool.Add(this);
    }

    public void init(fish f, Transform parent) {
        thisFish = f;
        thisFish.trans.parent = parent;
        thisFish.trans.localPosition = Vector3.zero;
        thisFish.trans.localEulerAngles = Vector3.zero;
        thisFish.trans.localScale = Vector3.one;
        thisFish.eyeballParent = parent;
        thisFish.fishBody.enabled = false;
        thisFish.eyeball.enabled = true;

        // eyeballInx becomes the parent's index in hats.rivergod_eyes and keeps its old value when
        // the parent is not in that list.
        for (int i = 0; i < hats.rivergod_eyes.Count; i++) {
            if (parent == hats.rivergod_eyes[i]) {
                thisFish.eyeballInx = i;
                break;
            }
        }
    }

    public override void update() {

    }
}
