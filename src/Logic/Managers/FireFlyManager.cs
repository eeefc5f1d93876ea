/*
 * Tracks the grid indices of firefly tiles and counts those in state 2. Level data marks this
 * state as ObstacleSettings 2, and at runtime it is obstacle Health 2. Initialize scans the level
 * and sets the objective to the number still to reach that state. Evaluate recounts on each call;
 * once every firefly counts, ObjectiveMet disarms them all and has the board collect them. mActive
 * then keeps Evaluate returning true until Initialize runs again.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireFlyManager
{
    public List<int> FireFlies = new List<int>();

    private bool mActive = true;

    public int ActiveCount {
        get; set;
    }

    public int TotalCount {
        get { return FireFlies.Count; }
    }

    public void Initialize(LevelData level) {
        FireFlies.Clear();

        int inactiveCount = 0;

        for (int i = 0; i < level.Grid.Count; ++i) {
            if (level.Grid[i].Board == BoardTileType.FireFly) {
                FireFlies.Add(i);

                if(level.Grid[i].ObstacleSettings == 2) {
                    ++inactiveCount;
                }
            }
        }

        // ActiveCount holds the preset state-2 count, so the objective is the remainder. For
        // example, 5 fireflies with 2 preset gives an objective of 3.
        ActiveCount = inactiveCount;
        Game.Instance.CurrentLevel.Goals.ForceSetObjectiveAmount(ObjectiveType.FireFly, TotalCount - ActiveCount);

        mActive = true;
    }

    public bool Evaluate() {
        if (mActive == false) {
            return true;
        }

        int inactiveCount = 0;

        for (int i = 0; i < FireFlies.Count; ++i) {
            ObstacleTile tile = Globals.Grid.GetObstacleTileAt(FireFlies[i]);

            if (tile.Health == 2) {
                ++inactiveCount;
            }
        }

        ActiveCount = inactiveCount;

        // A level with no fireflies gives 0 == 0, so the objective is met on the first Evaluate.
        if (ActiveCount == TotalCount) {
            ObjectiveMet();
            return true;
        }

        return false;
    }

    public void ObjectiveMet() {
        mActive = false;

        for (int i = 0; i < FireFlies.Count; ++i) {
            // The cast requires every tracked index to hold a FireFlyObstacle, or an
            // InvalidCastException is thrown.
            FireFlyObstacle obstacle = (FireFlyObstacle)Globals.Grid.GetObstacleTileAt(FireFlies[i]);

            obstacle.Disarm();
        }

        Game.Instance.CurrentLevel.Board.CollectFireFlies(FireFlies);
    }
}
