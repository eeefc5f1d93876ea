/*
 * Shows one level's order, id and name as a row in a list and mirrors the row's play count into
 * the autoplayer's queue. SetUp stores the id, fills the texts, resets the count to 0 (which takes
 * the id out of the queue) and places the row by its order. After that, each PlayCount assignment
 * removes the level, updates its count or adds it, depending on the value and whether the batch
 * already holds the id.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoPlayLevelModuleController : DialogController
{
    public Text LevelOrder;
    public Text LevelId;
    public Text LevelName;

    private long mId;
    private int mPlayCount;

    /// <summary>How many times the autoplayer plays this level: a count puts the level in its queue, 0 takes it out.</summary>
    public int PlayCount
    {
        get { return mPlayCount; }
        set
        {
            // The value is stored before the queue call, so the getter returns it even when it is
            // negative; any count of 0 or below is treated as removal.
            mPlayCount = value;
            if (mPlayCount <= 0)
            {
                AutoPlayerManager.Instance.RemoveLevelFromQueue(mId);
            }
            else if (AutoPlayerManager.Instance.BatchContains(mId))
            {
                AutoPlayerManager.Instance.SetCountOnLevel(mId, mPlayCount);
            }
            else
            {
                AutoPlayerManager.Instance.AddLevelToQueue(mId, mPlayCount);
            }
        }
    }
    
    public RectTransform Rect;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void SetUp(long id, int order)
    {
        mId = id;
        LevelOrder.text = order.ToString();
        LevelId.text = id.ToString();
        LevelName.text = Game.Instance.GetLevelDataByID(id).Name;

        // This goes through the setter, so any count an earlier setup queued for this id is
        // dropped.
        PlayCount = 0;

        // Rows stack 35 units apart: order 3 gives y = -105.
        Rect.anchoredPosition = new Vector2(0, order * -35);
    }
}
