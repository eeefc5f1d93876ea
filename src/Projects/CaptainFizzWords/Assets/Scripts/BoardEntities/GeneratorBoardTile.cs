/*
 * Board cell that counts nearby damage and asks the board to activate it once the count reaches
 * FillTarget. Its settings travel as four comma-separated values (type, add-letter flag, fill
 * target, quantity); SetSettings reads them and GetSettingsData writes them back in the same
 * order.
 */
using UnityEngine;
using System;

public class GeneratorBoardTile : BoardTile 
{
    public GameTileType GenerateType;
    public bool AddLetter;
    public int GenerateQuantity;
    public int FillTarget;
    public int CurrentFill;

	public GeneratorBoardTile()
	{
	}
	
	public override void SetSprite()
	{
		Direction d = Game.Instance.CurrentLevel.Board.Grid.GetDirectionAt(Index);
		// The foreground is hidden when x and y leave the same remainder mod 2; C# keeps the sign,
		// so (1,-1) gives 1 and -1 and stays shown.
		if (d.y % 2 == d.x % 2)
		{
			ForegroundSprite.gameObject.SetActive(false);
		}
		
		BaseSprite.sprite = ResourceManager.GetSprite("BoardBaseWhite");
	}
	
	public override void NearDamage(int amount, GameTileType color, ActionSet set)
	{
		++CurrentFill;
		// Every near hit counts, whatever its colour; at or above FillTarget each further hit
		// activates again until ResetGenerator sets 0.
		if (CurrentFill >= FillTarget)
		{
			Game.Instance.CurrentLevel.Board.HandleActivateGenerator(this, GenerateType);
		}

		SetSprite();
	}
	
	public override void DirectDamage(ActionSet set, int amount = 1)
	{
	}
	
	public override void BoostDamage(ActionSet set, int amount = 1)
	{
	}

    public void ResetGenerator()
    {
        CurrentFill = 0;
        SetSprite();
    }

    public void SetSettings(string[] settingsArray)
    {
        if (settingsArray.Length == 4)
        {
            GenerateType = Utils.ParseEnum<GameTileType>(settingsArray[0]);
            // Only the exact string "True" enables letters, matching what bool.ToString writes in
            // GetSettingsData.
            AddLetter = settingsArray[1] == "True" ? true : false;
            FillTarget = int.Parse(settingsArray[2]);
            GenerateQuantity = int.Parse(settingsArray[3]);
        }
        else
        {
            // Any other length falls back to Blue, no letter, fill target 1 and quantity 1.
            GenerateType = GameTileType.Blue;
            AddLetter = false;
            FillTarget = 1;
            GenerateQuantity = 1;
        }

        SetSprite();
    }

    public override string GetSettingsData()
    {
		System.Text.StringBuilder pBuilder = StringUtils.GetStringBuilder();
		
        pBuilder.Append(GenerateType.ToString()+",");
        pBuilder.Append(AddLetter.ToString()+",");
        pBuilder.Append(FillTarget + ",");
        pBuilder.Append(GenerateQuantity);
		
		return pBuilder.ToString();
    }
}
