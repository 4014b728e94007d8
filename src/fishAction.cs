/*
 * Base for per-fish behaviours: an action keeps its fish and subclasses override update and
 * recycle. The static recycle hands back a fish's current action and clears it so a new one can be
 * assigned.
 */
using Vectrosity;
using UnityEngine;

public class fishAction {
    public fish thisFish;

    public bool initialized;

    public fishAction() { }

    public fishAction(fish f) {
        thisFish = f;
    }

    public virtual void recycle() {
        Debug.Log("F");
    }

    public static void recycle(fish f) {
        if (f.currentAction != null) {
            f.currentAction.recycle();
            f.currentAction = null;
        }
    }

    /* return true if fish is at water edge i.e. might want to run along stream bank instead of hitting edge of water */
    public static bool atWaterEdge(float currX, float currY, float targetX) {
        float cl = 0;
        return atWaterEdge(currX, currY, targetX, ref cl);
    }

    public static bool atWaterEdge(float currX, float currY, float targetX, ref float clampX) {
        float topLL = -0.9f;
        float btmLL = -0.55f;
        float topRL = 0.9f;
        float btmRL = 0.55f;
        float btmY = -1;
        float topY = -0.1f;

        //get percentage
        float rnge = topY - btmY;
        // The banks slope from x = ±0.55 at y = -1 out to ±0.9 at y = -0.1; e.g. y = -0.55 gives
        // per 0.5 and bank lines at ±0.725.
        float per = (currY - btmY) / rnge;
        float diffL = Mathf.Abs(topLL - btmLL);
        float diffR = Mathf.Abs(topRL - btmRL);

        float checkLine1 = btmLL - (diffL * per);
        float checkLine2 = btmRL + (diffR * per);

        // Counts as at the edge only when the fish is past a bank and the target lies on that same
        // side of x = 0; clampX then receives that bank's x.
        if (currX < checkLine1 && targetX < 0) {
            clampX = checkLine1;
            return true;
        } else if (currX > checkLine2 && targetX > 0) {
            clampX = checkLine2;
            return true;
        }

        return false;
    }

    public virtual void update() {

    }
}
