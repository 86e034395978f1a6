// Stand-in for BestHTTP.JSON (Json.Decode), written from the game's calls.
using StandIn.Json;

namespace BestHTTP.JSON
{
	public class Json
	{
		/// <summary>
		/// JSON text to objects: Dictionary&lt;string, object&gt;, List&lt;object&gt;, double, string,
		/// bool or null; null when the text is not JSON.
		/// </summary>
		public static object Decode(string json)
		{
			return PlainJson.Read(json, PlainNumbers.Double, false);
		}
	}
}
