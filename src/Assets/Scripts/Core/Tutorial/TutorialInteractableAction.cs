/*
 * Guides one tutorial swap. Start locks every existing tile next to the interactable index except
 * the swap partner, then registers itself with the tutorial manager as the current interactables.
 * It also spawns a pointer between the two indices and, when the move would make a match, an
 * outline around that match. End reverses these steps: it unlocks the recorded tiles, clears the
 * manager's state, ends the outline and destroys the pointer. The constructor expects exactly two
 * board indices, interactable first and swap partner second.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial interactable action. Locks the tiles around an interactable tile, except for the one
/// it should be swapped with, and shows a pointer and an outline of the resulting match.
/// </summary>
public class TutorialInteractableAction : BaseAction
{
    /// <summary>
    /// Board index of the tile the player should move; stays 0 when the constructor rejects its
    /// arguments.
    /// </summary>
    private int Interactable;
    private int Swapable;

    /// <summary>
    /// Tiles locked by Start and unlocked by End; cleared at the top of each Start, so it only
    /// holds neighbours from the latest call.
    /// </summary>
    private List<GameTile> ToLock = new List<GameTile>();
    
    private GameObject mDarken;
    private TilePointer mPointer;
    private TutorialOutlineEffect mOutline;
    
    public TutorialInteractableAction(List<int> indices)
    {
        // Any count other than two leaves both indices at 0 and skips Initialize, but the action
        // object is still constructed.
        if (indices.Count != 2)
        {
            Logger.Log("Interaction Arguments are not formatted correctly.", Logger.Level.ERROR);
            return;
        }
        
        Interactable = indices[0];
        Swapable = indices[1];

        Initialize();
    }
    
    /// <summary>
    /// Initialize the action, set up initial data.
    /// </summary>
    public override void Initialize()
    {
    }

    /// <summary>
    /// Active update.
    /// </summary>
    public override void ActiveUpdate()
    {
    }

    /// <summary>
    /// Can Start.
    /// </summary>
    /// <returns>True</returns>
    public override bool CanStart()
    {
        return true;
    }

    /// <summary>
    /// Start the action.
    /// </summary>
    public override bool Start()
    {
        // Neighbours of the interactable are split: the swap partner is only noted as found, and
        // every other neighbour that has a tile is queued for locking. Example: neighbours 4, 6
        // and 10 with partner 6 queue the tiles at 4 and 10.
        List<int> adjacentIndices = Globals.Grid.GetIndicesAdjacent(Interactable);
        ToLock.Clear();

        bool found = false;
        for (int i = 0; i < adjacentIndices.Count; ++i)
        {
            if (adjacentIndices[i] == Swapable)
            {
                found = true;
            }
            else
            {
                GameTile tile = Globals.Grid.GetGameTileAt(adjacentIndices[i]);
                if (tile == null)
                {
                    continue;
                }

                ToLock.Add(tile);
            }
        }

        // If the partner is not adjacent, Start fails before base.Start and before any tile is
        // locked, though ToLock keeps the gathered tiles.
        if (!found)
        {
            return false;
        }

        base.Start();

        Logger.Log("Starting Tutorial interactable Action", Logger.Level.INFO, LogTag.Tutorials);
        
        DialogManager.Instance.DisableDialogs(string.Empty);

        Game.Instance.Tutorials.InteractablesActive = true;
        Game.Instance.Tutorials.CurrentInteractables = this;

        for (int i = 0; i < ToLock.Count; ++i)
        {
            ToLock[i].Lock();
        }

        GameObject obj = ResourceManager.Create("TilePointer");
        mPointer = obj.GetComponent<TilePointer>();

        mPointer.Initialize(Interactable, Swapable);

        // The outline is only created when the move yields a potential match, so mOutline can stay
        // null.
        PotentialMatch match = GridEvaluator.GetPotentialMatchFromMove(Interactable, Swapable);
        if (match != null)
        {
        
            List<Line> outline = GameUtils.GetOutlineOfOrthogonalGroup(match.Indices);

            GameObject outlineObj = ResourceManager.Create("TutorialOutline");
            mOutline = outlineObj.GetComponent<TutorialOutlineEffect>();
            
            mOutline.Initialize(outline, 0.0f);
        }

        return true;
    }

    /// <summary>
    /// End the action.
    /// </summary>
    public override void End()
    {
        DialogManager.Instance.EnableDialogs();
        
        Game.Instance.Tutorials.InteractablesActive = false;
        Game.Instance.Tutorials.CurrentInteractables = null;
        
        for (int i = 0; i < ToLock.Count; ++i)
        {
            // Entries that compare as null are skipped rather than unlocked.
            if (ToLock[i] == null)
            {
                continue;
            }
            ToLock[i].Unlock();
        }

        // Both checks cover a Start that returned early or a move with no match.
        if (mOutline != null)
        {
            mOutline.End();
        }

        if (mPointer != null)
        {
            Object.Destroy(mPointer.gameObject);    
        }

        base.End();
    }

    /// <summary>
    /// Contains the specified index
    /// </summary>
    /// <param name="index">The index to evaluate.</param>
    /// <returns>True or false</returns>
    public bool Contains(int index)
    {
        // Only the interactable index matches; the swap partner's index returns false.
        if (Interactable == index)
        {
            return true;
        }

        return false;
    }
}
