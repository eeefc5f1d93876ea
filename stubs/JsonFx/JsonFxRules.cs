// Stand-in for JsonFx: the rules of JsonFx's reader and writer, as Newtonsoft.Json settings.
// - Members: an object's public instance properties that have a getter and a setter (of any access) and are not
//   indexers, then its public instance fields. Read-only properties are neither written nor read.
// - Enums are written by name and read from a name or a number.
// - A member read from JSON is replaced by a new value, never filled into the one its class made.
// - Strings stay strings (no date guessing). A NaN or infinite number is written as the type's default.
// - A value read as object (the values of a Dictionary<string, object>, an object member, ...) is built as JsonFx
//   builds it: an object gives a Dictionary<string, object>; an array gives an array of its items' common type (e.g.
//   int[], string[], Dictionary<string, object>[]) or object[] when they differ or hold a null among value types; a
//   whole number of up to 18 digits an int, or a long when it does not fit in an int (19 digits or more: a double);
//   a number with a fraction or exponent a double; true/false a bool; null null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	internal static class JsonFxRules
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new MemberRules(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			DateParseHandling = DateParseHandling.None,
			FloatFormatHandling = FloatFormatHandling.DefaultValue,
			Converters = new List<JsonConverter> { new StringEnumConverter() }
		};

		/// <summary>Which members JsonFx writes and reads, and the reading of values typed object.</summary>
		private class MemberRules : DefaultContractResolver
		{
			private readonly UntypedValue mUntyped = new UntypedValue();

			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<MemberInfo> members = new List<MemberInfo>();
				foreach (PropertyInfo property in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
					{
						members.Add(property);
					}
				}
				foreach (FieldInfo field in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					members.Add(field);
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				if (member is PropertyInfo)
				{
					property.Readable = true;
					property.Writable = true;
				}
				return property;
			}

			protected override JsonContract CreateContract(Type objectType)
			{
				JsonContract contract = base.CreateContract(objectType);
				if (objectType == typeof(object))
				{
					contract.Converter = mUntyped;
				}
				return contract;
			}
		}

		/// <summary>Reads a value typed object into JsonFx's plain values.</summary>
		private class UntypedValue : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(object);
			}

			public override bool CanWrite
			{
				get { return false; }
			}

			public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return ReadValue(reader);
			}

			private static object ReadValue(Newtonsoft.Json.JsonReader reader)
			{
				switch (reader.TokenType)
				{
					case JsonToken.StartObject:
						return ReadObject(reader);
					case JsonToken.StartArray:
						return ReadArray(reader);
					case JsonToken.Integer:
						return WholeNumber(reader.Value);
					case JsonToken.Null:
					case JsonToken.Undefined:
						return null;
					default:
						return reader.Value;
				}
			}

			private static Dictionary<string, object> ReadObject(Newtonsoft.Json.JsonReader reader)
			{
				Dictionary<string, object> result = new Dictionary<string, object>();
				while (ReadToken(reader) && reader.TokenType != JsonToken.EndObject)
				{
					string name = (string)reader.Value;
					ReadToken(reader);
					result[name] = ReadValue(reader);
				}
				return result;
			}

			private static object ReadArray(Newtonsoft.Json.JsonReader reader)
			{
				List<object> items = new List<object>();
				Type itemType = null;
				bool hasItemType = false;
				while (ReadToken(reader) && reader.TokenType != JsonToken.EndArray)
				{
					object value = ReadValue(reader);
					items.Add(value);
					if (value == null)
					{
						if (itemType != null && itemType.IsValueType)
						{
							itemType = null;
						}
						hasItemType = true;
					}
					else if (itemType != null && !itemType.IsAssignableFrom(value.GetType()))
					{
						if (value.GetType().IsAssignableFrom(itemType))
						{
							itemType = value.GetType();
						}
						else
						{
							itemType = null;
							hasItemType = true;
						}
					}
					else if (!hasItemType)
					{
						itemType = value.GetType();
						hasItemType = true;
					}
				}
				if (itemType != null && itemType != typeof(object))
				{
					Array typed = Array.CreateInstance(itemType, items.Count);
					for (int i = 0; i < items.Count; i++)
					{
						typed.SetValue(items[i], i);
					}
					return typed;
				}
				return items.ToArray();
			}

			private static object WholeNumber(object value)
			{
				string digits = Convert.ToString(value, CultureInfo.InvariantCulture);
				if (digits.TrimStart('-').Length >= 19)
				{
					return double.Parse(digits, CultureInfo.InvariantCulture);
				}
				long number = (long)value;
				if (number >= int.MinValue && number <= int.MaxValue)
				{
					return (int)number;
				}
				return number;
			}

			/// <summary>Reads the next token that is not a comment.</summary>
			private static bool ReadToken(Newtonsoft.Json.JsonReader reader)
			{
				while (reader.Read())
				{
					if (reader.TokenType != JsonToken.Comment)
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
