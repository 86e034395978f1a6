// Stand-in support for the plug-in JSON readers (JsonFx, MiniJSON, BestHTTP JSON): text to plain objects.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Json
{
	/// <summary>How numbers and arrays come out of <see cref="PlainJson.Read"/>.</summary>
	internal enum PlainNumbers { IntLongDouble, LongDouble, Double }

	internal static class PlainJson
	{
		/// <summary>
		/// Parses JSON text into Dictionary&lt;string, object&gt; objects, arrays (object[] when
		/// <paramref name="arraysAsObjectArray"/>, else List&lt;object&gt;), numbers, strings, bools and null.
		/// Returns null when the text is not JSON.
		/// </summary>
		public static object Read(string text, PlainNumbers numbers, bool arraysAsObjectArray)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			JToken token;
			try
			{
				token = Parse(text);
			}
			catch (JsonException)
			{
				return null;
			}
			return Convert(token, numbers, arraysAsObjectArray);
		}

		public static JToken Parse(string text)
		{
			using (var reader = new JsonTextReader(new StringReader(text)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				return JToken.ReadFrom(reader);
			}
		}

		public static JsonSerializerSettings Settings()
		{
			return new JsonSerializerSettings
			{
				DateParseHandling = DateParseHandling.None,
				FloatParseHandling = FloatParseHandling.Double,
				MissingMemberHandling = MissingMemberHandling.Ignore,
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
				Formatting = Formatting.None,
				Culture = CultureInfo.InvariantCulture
			};
		}

		private static object Convert(JToken token, PlainNumbers numbers, bool arraysAsObjectArray)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
				{
					var dict = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						dict[property.Name] = Convert(property.Value, numbers, arraysAsObjectArray);
					}
					return dict;
				}
				case JTokenType.Array:
				{
					var items = new List<object>();
					foreach (JToken item in (JArray)token)
					{
						items.Add(Convert(item, numbers, arraysAsObjectArray));
					}
					return arraysAsObjectArray ? (object)items.ToArray() : items;
				}
				case JTokenType.Integer:
				{
					object value = ((JValue)token).Value;
					if (!(value is long))
					{
						// beyond long: keep it as a double
						return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
					}
					long whole = (long)value;
					if (numbers == PlainNumbers.Double)
					{
						return (double)whole;
					}
					if (numbers == PlainNumbers.IntLongDouble && whole >= int.MinValue && whole <= int.MaxValue)
					{
						return (int)whole;
					}
					return whole;
				}
				case JTokenType.Float:
					return System.Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.Boolean:
					return (bool)((JValue)token).Value;
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return System.Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>Writes plain objects (dictionaries, lists, arrays, numbers, strings, bools, null) as JSON.</summary>
		public static string Write(object value)
		{
			return JsonConvert.SerializeObject(value, Settings());
		}
	}
}
