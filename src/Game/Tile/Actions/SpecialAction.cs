/*
 * Runs one non-tile step chosen by mType: a timed pause, a resent boost signal, or a star-fall
 * score bonus. Wait uses mValue from the float constructor, while Boost and StarFall read mBoost
 * from the Boost constructor. Wait ends the action after mValue seconds; the other two end it at
 * once.
 */
using UnityEngine;

public class SpecialAction : BaseAction
{
    public enum Type
    {
        Wait,
        Boost,
        StarFall
    }

    public Type mType;
    public float mValue;
    public int mCount;
    public Boost mBoost;

    public SpecialAction(Type type, float f)
    {
        mType = type;
        mValue = f;
    }

    public SpecialAction(Type type, Boost b)
    {
        mType = type;
        mBoost = b;
    }

    public override bool Start()
    {
        base.Start();
        if (mType == Type.Wait)
        {
            WaitForSeconds();
        }
        else if (mType == Type.Boost)
        {
            SendBoostSignal();
        }
        else if (mType == Type.StarFall)
        {
            SendStarFallBoostSignal();
        }
        return true;
    }

    public override void End()
    {
        base.End();
    }

    public override void ActiveUpdate()
    {
        
    }

    public override bool CanStart()
    {
        return true;
    }

    private void WaitForSeconds()
    {
        Wait.For(mValue, End);
    }

    private void SendBoostSignal()
    {
        // Sends a new Boost copied field by field from mBoost, rather than mBoost itself.
        Signal.Send(SigType.Boost, new Boost(mBoost.Indices, mBoost.SourceIndex, mBoost.Type, mBoost.StarDustCount));
        End();
    }

    private void SendStarFallBoostSignal()
    {
        // The bonus is scored from the number of boosted indices and the on-screen position of the
        // boost's source cell.
        int count = mBoost.Indices.Count;
        Vector3 source = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(mBoost.SourceIndex);
        
        Game.Instance.CurrentLevel.LevelScore.ScoreStarFallBonus(count, source);
        
        End();
    }
}
