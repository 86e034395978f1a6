// Stand-in for Facebook.MiniJSON (Json.Deserialize / Json.Serialize), written from the game's calls.
using StandIn.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// JSON text to objects: Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string,
		/// bool or null; null when the text is not JSON.
		/// </summary>
		public static object Deserialize(string json)
		{
			return PlainJson.Read(json, PlainNumbers.LongDouble, false);
		}

		/// <summary>Dictionaries, lists, numbers, strings and bools as JSON text.</summary>
		public static string Serialize(object obj)
		{
			// Unlike MiniJSON, which writes other objects as their ToString() text, Newtonsoft
			// writes their public members.
			return PlainJson.Write(obj);
		}
	}
}
