/*
 * Changes the game tile at each target index to the award type. It queues one
 * GeneralChangeTileAction per target into a single action set of a new group, plays the group, and
 * ends when the group reports completion.
 */
using System.Collections.Generic;
using UnityEngine;

public class GeneratorAwardAction : BaseAction 
{
	public List<int> Targets;
	public GameTileType AwardType;
	public GeneratorObstacle Generator;
	public bool UseLetter;

	public GeneratorAwardAction(GeneratorObstacle egg, List<int> targets, GameTileType type, bool letter)
	{
		Targets = targets;
		Generator = egg;
		AwardType = type;
		UseLetter = letter;
	}

	public override bool Start()
	{
		base.Start();

		ActionGroup group = Game.Instance.TileActions.CreateGroup("GeneratorTileChanges");

		ActionSet changeSet = group.AddActionSetToBack();

		for (int i = 0; i < Targets.Count; i++)
		{
			// When AwardType is NA, every target must hold a game tile, because that tile's Type
			// is read below.
			GameTile tile = Globals.Grid.GetGameTileAt(Targets[i]);
			GameTileType type = AwardType;

			// An award type of NA means each tile keeps its current type, which is passed through
			// to the change action.
			if(AwardType == GameTileType.NA)
			{
				type = tile.Type;
			}

			GeneralChangeTileAction changer = new GeneralChangeTileAction(tile, type, UseLetter);

			changeSet.AddAction(changer);
		}

		// The callback is attached before Play, so finishing every change in the set is what ends
		// this action.
		group.AddCallback(End);
		group.Play();

		return true;
	}

	public override void End()
	{
		base.End();
	}

	public override void ActiveUpdate()
	{
		
	}

	public override bool CanStart() {return true;}

}
