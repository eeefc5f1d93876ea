// Stand-in for JsonFx (JsonFx.Json, and the copy of it that the A* Pathfinding Project ships as
// Pathfinding.Serialization.JsonFx): JsonWriter.Serialize, handing on to Newtonsoft.Json with JsonFx's rules (see
// JsonFxRules.cs): an object's public properties (those with a getter and a setter) and then its public fields, enums
// by name.
namespace JsonFx.Json
{
	public class JsonWriter
	{
		/// <summary>The object as JSON text, on one line.</summary>
		public static string Serialize(object value)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(value, JsonFxRules.Settings);
		}
	}
}

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonWriter : global::JsonFx.Json.JsonWriter
	{
	}
}
