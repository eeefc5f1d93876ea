using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pre-game star fall (PGStar): stars fall on a few plain color tiles, each turning the tiles around it to its
/// color; the matches that this makes are then played.
/// </summary>
public class PGStarPowerup : BasePregamePowerup
{
	private const int kStarCount = 3;
	private const float kStarDelay = 0.25f;

	public PGStarPowerup() : base(PowerUpType.PGStar)
	{
	}

	public override void Activate()
	{
		base.Activate();

		List<GameTile> targets = PickPlainTiles(kStarCount);
		if (targets.Count == 0)
		{
			Finish();
			return;
		}

		ActionGroup group = Game.Instance.TileActions.CreateGroup("PregameStarFall");
		for (int i = 0; i < targets.Count; i++)
		{
			ActionGetters.GetStarFallActions(targets[i], kStarDelay, group);
		}
		group.AddCallback(() =>
		{
			if (GridEvaluator.EvaluateGrid())
			{
				Game.Instance.CurrentLevel.Board.ProcessMatches();
			}
			Finish();
		});
		group.Play();
	}
}
