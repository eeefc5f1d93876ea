/*
 * Records a power-up used at a game time on a list of indices.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class BoostsData
	{
		public float GameTime;
		public PowerUpType Type;
		public List<int> Indices;
	}
