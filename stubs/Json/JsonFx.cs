// Stand-in for JsonFx.Json (JsonReader / JsonWriter), written from the game's calls.
using Newtonsoft.Json;
using StandIn.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		/// <summary>
		/// JSON text to objects: Dictionary&lt;string, object&gt; for objects, object[] for arrays,
		/// int / long / double for numbers; null when the text is not JSON.
		/// </summary>
		public static object Deserialize(string value)
		{
			return PlainJson.Read(value, PlainNumbers.IntLongDouble, true);
		}

		/// <summary>JSON text to an instance of T, filling its public fields and properties.</summary>
		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return default(T);
			}
			return JsonConvert.DeserializeObject<T>(value, PlainJson.Settings());
		}
	}

	public class JsonWriter
	{
		/// <summary>An object's public fields and properties (or plain collections) as JSON text.</summary>
		public static string Serialize(object value)
		{
			return PlainJson.Write(value);
		}
	}
}
