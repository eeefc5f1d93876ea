/*
 * Runs a board tile that counts consumed tiles and, each time the count reaches FillTarget, calls
 * the level's MakeGuess(false) and starts counting again. Its settings round-trip as
 * "type,target", read by SetSettings and written by GetSettingsData. The damage overrides do
 * nothing.
 */
using System;
using System.Text;
using UnityEngine;

public class ConsumerBoardTile : BoardTile
{
    public GameTileType ConsumeType;
    public int FillTarget;
    public int CurrentFill;
    public RewardType Reward;
    
    public ConsumerBoardTile()
    {
    }

    public void SetSettings(string[] settingsArray)
    {
        // Exactly two fields are parsed; any other count falls back to Water with a target of 1.
        if(settingsArray.Length == 2)
        {
            ConsumeType = Utils.ParseEnum<GameTileType>(settingsArray[0], true);
            FillTarget = int.Parse(settingsArray[1]);
        }
        else
        {
            ConsumeType = GameTileType.Water;
            FillTarget = 1;
        }
        SetSprite();
    }

    public void Consume(int amount)
    {
        // Counts one per call whatever the amount. With FillTarget 3, the third call guesses and
        // resets the count to 0.
        CurrentFill++;
        if(CurrentFill >= FillTarget)
        {
            Game.Instance.CurrentLevel.MakeGuess(false);
            CurrentFill = 0;
        }
        SetSprite();
    }

    public override void SetSprite()
    {
        Direction dir = Game.Instance.CurrentLevel.Board.Grid.GetDirectionAt(this.Index);
        // Hides the foreground where the column and row parities match, such as (2,4) or (1,3).
        if(dir.y % 2 == dir.x % 2)
        {
            ForegroundSprite.gameObject.SetActive(false);
        }
            BaseSprite.sprite = ResourceManager.GetSprite("BoardBaseWhite");
    }

    public override string GetSettingsData()
    {
        StringBuilder data = StringUtils.GetStringBuilder();
        data.Append(ConsumeType.ToString() + ",");
        data.Append(FillTarget);
        return data.ToString();
    }

    public override void NearDamage(int amount, GameTileType color, ActionSet set)
    {
    }

    public override void DirectDamage(ActionSet set, int amount = 1)
    {
    }

    public override void BoostDamage(ActionSet set, int amount = 1)
    {
    }
}
