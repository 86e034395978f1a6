// Stand-in for SimpleJSON (JSONNode tree with JSON.Parse), written from the game's calls.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		/// <summary>The node's value as text ("" for containers and missing members).</summary>
		public virtual string Value
		{
			get { return string.Empty; }
			set { }
		}

		public virtual JSONNode this[string key]
		{
			get { return new JSONNull(true); }
			set { }
		}

		public virtual void Add(JSONNode item)
		{
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal abstract void Write(StringBuilder sb);

		public static implicit operator JSONNode(string s)
		{
			return s == null ? (JSONNode)new JSONNull(false) : new JSONString(s);
		}

		public static implicit operator JSONNode(int n)
		{
			return new JSONNumber(n);
		}

		public static implicit operator JSONNode(float n)
		{
			return new JSONNumber(n);
		}

		/// <summary>
		/// A global JSONObject becomes an object node holding the same members (an empty
		/// JSONObject becomes an empty object node), so code that names JSONObject where it
		/// means a SimpleJSON object gets one.
		/// </summary>
		public static implicit operator JSONNode(global::JSONObject obj)
		{
			if (obj == null || obj.IsNull)
			{
				return new JSONClass();
			}
			return JSON.Parse(obj.ToString());
		}

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append(JsonConvert.ToString(s ?? string.Empty));
		}
	}

	public class JSONClass : JSONNode
	{
		private readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

		public override JSONNode this[string key]
		{
			get
			{
				int index = IndexOf(key);
				// A missing key gives a detached null node here. SimpleJSON's JSONClass gives a
				// lazy creator that adds the key to this object once something is assigned through
				// it. So a chained write such as node["a"]["b"] = x builds no members in this
				// stub.
				return index >= 0 ? members[index].Value : new JSONNull(true);
			}
			set
			{
				JSONNode node = value ?? new JSONNull(false);
				int index = IndexOf(key);
				if (index >= 0)
				{
					members[index] = new KeyValuePair<string, JSONNode>(key, node);
				}
				else
				{
					members.Add(new KeyValuePair<string, JSONNode>(key, node));
				}
			}
		}

		public override void Add(JSONNode item)
		{
			members.Add(new KeyValuePair<string, JSONNode>(members.Count.ToString(CultureInfo.InvariantCulture), item ?? new JSONNull(false)));
		}

		private int IndexOf(string key)
		{
			for (int k = 0; k < members.Count; k++)
			{
				if (members[k].Key == key)
				{
					return k;
				}
			}
			return -1;
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int k = 0; k < members.Count; k++)
			{
				if (k > 0)
				{
					sb.Append(',');
				}
				WriteString(sb, members[k].Key);
				sb.Append(':');
				members[k].Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				int index;
				if (int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index >= 0 && index < items.Count)
				{
					return items[index];
				}
				return new JSONNull(true);
			}
			set
			{
				Add(value);
			}
		}

		public override void Add(JSONNode item)
		{
			items.Add(item ?? new JSONNull(false));
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int k = 0; k < items.Count; k++)
			{
				if (k > 0)
				{
					sb.Append(',');
				}
				items[k].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONString : JSONNode
	{
		private string data;

		public JSONString(string value)
		{
			data = value ?? string.Empty;
		}

		public override string Value
		{
			get { return data; }
			set { data = value ?? string.Empty; }
		}

		internal override void Write(StringBuilder sb)
		{
			WriteString(sb, data);
		}
	}

	public class JSONNumber : JSONNode
	{
		private double data;

		public JSONNumber(double value)
		{
			data = value;
		}

		public override string Value
		{
			get { return data.ToString("R", CultureInfo.InvariantCulture); }
			set
			{
				double parsed;
				if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
				{
					data = parsed;
				}
			}
		}

		internal override void Write(StringBuilder sb)
		{
			if (double.IsNaN(data) || double.IsInfinity(data))
			{
				sb.Append('0');
			}
			else
			{
				sb.Append(Value);
			}
		}
	}

	internal sealed class JSONBool : JSONNode
	{
		private readonly bool data;

		public JSONBool(bool value)
		{
			data = value;
		}

		public override string Value
		{
			get { return data ? "true" : "false"; }
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append(Value);
		}
	}

	/// <summary>A JSON null, or the answer for a member that is not there (Value "").</summary>
	internal sealed class JSONNull : JSONNode
	{
		private readonly bool missing;

		public JSONNull(bool missing)
		{
			this.missing = missing;
		}

		public override string Value
		{
			get { return missing ? string.Empty : "null"; }
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append("null");
		}
	}

	public static class JSON
	{
		/// <summary>Parses JSON text into nodes; null when the text is not JSON.</summary>
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			JToken token;
			try
			{
				using (var reader = new JsonTextReader(new StringReader(text)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					token = JToken.ReadFrom(reader);
				}
			}
			catch (JsonException)
			{
				// Malformed text gives null here, where SimpleJSON's own parser can throw an
				// exception instead.
				return null;
			}
			return FromToken(token);
		}

		private static JSONNode FromToken(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
				{
					var node = new JSONClass();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						node[property.Name] = FromToken(property.Value);
					}
					return node;
				}
				case JTokenType.Array:
				{
					var node = new JSONArray();
					foreach (JToken item in (JArray)token)
					{
						node.Add(FromToken(item));
					}
					return node;
				}
				case JTokenType.Integer:
				case JTokenType.Float:
					return new JSONNumber(System.Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture));
				case JTokenType.Boolean:
					return new JSONBool((bool)((JValue)token).Value);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return new JSONNull(false);
				default:
					return new JSONString(System.Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture));
			}
		}
	}
}
