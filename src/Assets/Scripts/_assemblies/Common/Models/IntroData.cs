using System;

[Serializable]
	public class IntroData
	{
		public int Id;
		public string Prefab;
	}
