using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Feeds the level's consumers (the wild flowers, ConsumerObstacle). Every water tile collected from the board sends a
/// water drop to the nearest flower that can still grow: the flower grows at once (AddGrowth) and takes the drop when
/// it lands (ConsumeTiles); a fully grown flower then gives its reward.
/// </summary>
public class ConsumerManager
{
	private const float kDropTime = 0.6f;			// How long a water drop flies to its flower.

	private List<ConsumerObstacle> mConsumers = new List<ConsumerObstacle>();
	private int mDropsInFlight;
	private int mSession;							// Drops that land after Terminate belong to an old session.

	/// <summary>
	/// True while water drops are on their way to the flowers.
	/// </summary>
	public bool Processing
	{
		get { return mDropsInFlight > 0; }
	}

	/// <summary>
	/// True while a flower gives its reward.
	/// </summary>
	public bool ConsumerProcessing
	{
		get
		{
			for (int i = 0; i < mConsumers.Count; i++)
			{
				if (mConsumers[i] != null && mConsumers[i].Processing)
				{
					return true;
				}
			}
			return false;
		}
	}

	public void RegisterConsumer(ConsumerObstacle con)
	{
		if (!mConsumers.Contains(con))
		{
			mConsumers.Add(con);
		}
	}

	public void UnregisterConsumer(ConsumerObstacle con)
	{
		mConsumers.Remove(con);
	}

	/// <summary>
	/// A tile was collected from the board: a water tile waters the nearest flower that can still grow.
	/// </summary>
	public void ConsumeTile(GameTile tile)
	{
		if (tile.Type != GameTileType.Water)
		{
			return;
		}
		ConsumerObstacle target = null;
		int best = int.MaxValue;
		for (int i = 0; i < mConsumers.Count; i++)
		{
			ConsumerObstacle con = mConsumers[i];
			if (con == null || !con.Available)
			{
				continue;
			}
			int distance = Globals.Grid.GetOrthogonalDistanceBetween(tile.Index, con.Index);
			if (distance < best)
			{
				best = distance;
				target = con;
			}
		}
		if (target == null)
		{
			return;
		}

		target.AddGrowth();
		mDropsInFlight++;
		SendDrop(tile.transform.position, target);
	}

	private void SendDrop(Vector3 from, ConsumerObstacle target)
	{
		int session = mSession;
		GameObject drop = ResourceManager.Create("WaterDropEffect", from);
		WaterDropEffect effect = drop.GetComponent<WaterDropEffect>();
		effect.Burst();

		TweenSequence seq = Tween.CreateSequence("WaterDrop", drop, () =>
		{
			effect.Splash();
			if (session != mSession)
			{
				return;
			}
			mDropsInFlight--;
			if (target != null)
			{
				target.ConsumeTiles(1);
			}
		}, 0f);
		seq.AddClip(Tween.MoveTo(Globals.Grid.GetPositionOf(target.Index), kDropTime, EaseType.EaseInQuad, 0f, false));
		seq.Play();
	}

	/// <summary>
	/// The level stopped: forget its flowers and the drops still flying.
	/// </summary>
	public void Terminate()
	{
		mConsumers.Clear();
		mDropsInFlight = 0;
		mSession++;
	}
}
