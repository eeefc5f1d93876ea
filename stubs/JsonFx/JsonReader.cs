// Stand-in for JsonFx (JsonFx.Json, and the copy of it that the A* Pathfinding Project ships as
// Pathfinding.Serialization.JsonFx): JsonReader.Deserialize<T>, handing on to Newtonsoft.Json with JsonFx's rules (see
// JsonFxRules.cs): a JSON object read as object gives a Dictionary<string, object>, an array a typed array (object[]
// when its items differ), a whole number an int (a long when it does not fit).
namespace JsonFx.Json
{
	public class JsonReader
	{
		/// <summary>Reads the JSON text as a T.</summary>
		public static T Deserialize<T>(string value)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value, JsonFxRules.Settings);
		}
	}
}

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonReader : global::JsonFx.Json.JsonReader
	{
	}
}
