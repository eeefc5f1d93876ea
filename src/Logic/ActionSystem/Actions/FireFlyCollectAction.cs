/*
 * Collects a firefly obstacle. Start spawns the collection FX at the fly's position, gives it the
 * FireFly objective and EndFunction, and removes the obstacle from the board. The action ends only
 * when the FX handler calls EndFunction back.
 */
using System;
using UnityEngine;

public class FireFlyCollectAction : BaseAction
{
    private FireFlyObstacle Fly;
    private DamageType Type;

    public FireFlyCollectAction(FireFlyObstacle fly) {
        Fly = fly;
    }

    public override bool CanStart() {
        return true;
    }

    public override bool Start() {
        base.Start();

        // The fly's position is read before DestroyObstacle runs later in Start.
        GameObject fxObj = ResourceManager.Create("FX_FireFlyCollectObjective", Fly.gameObject.transform.position);
        ObjectiveCollectionHandler handler = fxObj.GetComponent<ObjectiveCollectionHandler>();
        handler.Activate(ObjectiveType.FireFly, EndFunction);

        Globals.Board.DestroyObstacle(Fly);

        return true;
    }

    public void EndFunction() {
        End();
    }
}
