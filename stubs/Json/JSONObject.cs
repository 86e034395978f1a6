// Stand-in for JSONObject (the global-namespace JSON tree class), written from the game's calls.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// A JSON value: null, string, number, bool, object (keys + list) or array (list).
/// String values are kept in their JSON source form (escape sequences as written), so
/// printing gives back what was parsed; strings given by code are escaped when added.
/// </summary>
public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public long i;
	public bool b;

	private double number;
	private bool isInteger = true;

	public JSONObject()
	{
	}

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.OBJECT)
		{
			list = new List<JSONObject>();
			keys = new List<string>();
		}
		else if (t == Type.ARRAY)
		{
			list = new List<JSONObject>();
		}
	}

	public JSONObject(string text)
		: this(text, -2, false, false)
	{
	}

	public JSONObject(string text, int maxDepth, bool storeExcessLevels, bool strict)
	{
		// maxDepth, storeExcessLevels and strict are all ignored here, so the whole text is parsed
		// in one lenient mode. In JSONObject, these arguments limit parse depth and turn on strict
		// checking.
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		var parser = new Parser(text);
		JSONObject parsed = null;
		try
		{
			parser.SkipSpace();
			parsed = parser.ReadValue();
		}
		catch (System.FormatException e)
		{
			UnityEngine.Debug.LogWarning("JSONObject: improper JSON text (" + e.Message + ")");
			return;
		}
		CopyFrom(parsed);
	}

	public int Count
	{
		get { return list == null ? -1 : list.Count; }
	}

	public bool IsNull
	{
		get { return type == Type.NULL; }
	}

	public JSONObject this[int index]
	{
		get
		{
			if (list != null && index >= 0 && index < list.Count)
			{
				return list[index];
			}
			return null;
		}
	}

	public JSONObject this[string name]
	{
		get { return GetField(name); }
	}

	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT || keys == null)
		{
			return null;
		}
		int index = keys.IndexOf(name);
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	public void Add(JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject();
		}
		if (type == Type.OBJECT)
		{
			keys.Add(list.Count.ToString(CultureInfo.InvariantCulture));
			list.Add(obj);
			return;
		}
		if (type != Type.ARRAY)
		{
			BecomeContainer(Type.ARRAY);
		}
		list.Add(obj);
	}

	public void AddField(string name, JSONObject obj)
	{
		if (obj == null)
		{
			obj = new JSONObject();
		}
		if (type != Type.OBJECT)
		{
			if (type == Type.ARRAY && list != null)
			{
				// an array takes keys from its item positions
				keys = new List<string>();
				for (int k = 0; k < list.Count; k++)
				{
					keys.Add(k.ToString(CultureInfo.InvariantCulture));
				}
				type = Type.OBJECT;
			}
			else
			{
				BecomeContainer(Type.OBJECT);
			}
		}
		keys.Add(name);
		list.Add(obj);
	}

	public void AddField(string name, string value)
	{
		var obj = new JSONObject();
		obj.type = Type.STRING;
		obj.str = Escape(value);
		AddField(name, obj);
	}

	public void AddField(string name, int value)
	{
		var obj = new JSONObject();
		obj.type = Type.NUMBER;
		obj.i = value;
		obj.number = value;
		obj.isInteger = true;
		AddField(name, obj);
	}

	public void AddField(string name, bool value)
	{
		var obj = new JSONObject();
		obj.type = Type.BOOL;
		obj.b = value;
		AddField(name, obj);
	}

	/// <summary>Empties the value: it becomes NULL (adding to it makes it a container again).</summary>
	public void Clear()
	{
		type = Type.NULL;
		if (list != null)
		{
			list.Clear();
		}
		if (keys != null)
		{
			keys.Clear();
		}
		str = null;
		i = 0;
		b = false;
		number = 0;
		isInteger = true;
	}

	/// <summary>
	/// A value read as a flag: a bool's value, a number other than 0, the string true or 1;
	/// a missing (null) value, null, objects and arrays are false.
	/// </summary>
	public static explicit operator bool(JSONObject obj)
	{
		// In the library, JSONObject has an implicit bool conversion that only tests for a
		// non-null reference. Here the conversion is explicit and reads the value as a flag. So
		// `if (obj)` does not compile, and a cast gives false for a non-null object or array.
		if (obj == null)
		{
			return false;
		}
		switch (obj.type)
		{
			case Type.BOOL:
				return obj.b;
			case Type.NUMBER:
				return obj.isInteger ? obj.i != 0 : obj.number != 0;
			case Type.STRING:
				return obj.str == "1" || string.Equals(obj.str, "true", System.StringComparison.OrdinalIgnoreCase);
			default:
				return false;
		}
	}

	public string Print(bool pretty)
	{
		var sb = new StringBuilder();
		Write(sb, pretty, 0);
		return sb.ToString();
	}

	public override string ToString()
	{
		return Print(false);
	}

	private void BecomeContainer(Type t)
	{
		type = t;
		str = null;
		list = new List<JSONObject>();
		keys = t == Type.OBJECT ? new List<string>() : null;
	}

	private void CopyFrom(JSONObject other)
	{
		type = other.type;
		list = other.list;
		keys = other.keys;
		str = other.str;
		i = other.i;
		b = other.b;
		number = other.number;
		isInteger = other.isInteger;
	}

	private void Write(StringBuilder sb, bool pretty, int depth)
	{
		switch (type)
		{
			case Type.STRING:
				sb.Append('"').Append(str ?? string.Empty).Append('"');
				break;
			case Type.NUMBER:
				if (isInteger)
				{
					sb.Append(i.ToString(CultureInfo.InvariantCulture));
				}
				else if (double.IsNaN(number) || double.IsInfinity(number))
				{
					sb.Append('0');
				}
				else
				{
					sb.Append(number.ToString("R", CultureInfo.InvariantCulture));
				}
				break;
			case Type.BOOL:
				sb.Append(b ? "true" : "false");
				break;
			case Type.OBJECT:
				sb.Append('{');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0)
					{
						sb.Append(',');
					}
					NewLine(sb, pretty, depth + 1);
					sb.Append('"').Append(keys[k]).Append("\":");
					if (pretty)
					{
						sb.Append(' ');
					}
					WriteItem(sb, list[k], pretty, depth + 1);
				}
				if (list.Count > 0)
				{
					NewLine(sb, pretty, depth);
				}
				sb.Append('}');
				break;
			case Type.ARRAY:
				sb.Append('[');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0)
					{
						sb.Append(',');
					}
					NewLine(sb, pretty, depth + 1);
					WriteItem(sb, list[k], pretty, depth + 1);
				}
				if (list.Count > 0)
				{
					NewLine(sb, pretty, depth);
				}
				sb.Append(']');
				break;
			default:
				sb.Append("null");
				break;
		}
	}

	private static void WriteItem(StringBuilder sb, JSONObject item, bool pretty, int depth)
	{
		if (item == null)
		{
			sb.Append("null");
		}
		else
		{
			item.Write(sb, pretty, depth);
		}
	}

	private static void NewLine(StringBuilder sb, bool pretty, int depth)
	{
		if (!pretty)
		{
			return;
		}
		sb.Append('\n');
		sb.Append('\t', depth);
	}

	/// <summary>Turns a plain string into its JSON source form (without the quotes).</summary>
	private static string Escape(string value)
	{
		if (value == null)
		{
			return string.Empty;
		}
		StringBuilder sb = null;
		for (int k = 0; k < value.Length; k++)
		{
			char c = value[k];
			string rep = null;
			switch (c)
			{
				case '"': rep = "\\\""; break;
				case '\\': rep = "\\\\"; break;
				case '\n': rep = "\\n"; break;
				case '\r': rep = "\\r"; break;
				case '\t': rep = "\\t"; break;
				case '\b': rep = "\\b"; break;
				case '\f': rep = "\\f"; break;
				default:
					if (c < ' ')
					{
						rep = "\\u" + ((int)c).ToString("x4", CultureInfo.InvariantCulture);
					}
					break;
			}
			if (rep != null)
			{
				if (sb == null)
				{
					sb = new StringBuilder(value.Length + 8);
					sb.Append(value, 0, k);
				}
				sb.Append(rep);
			}
			else if (sb != null)
			{
				sb.Append(c);
			}
		}
		return sb == null ? value : sb.ToString();
	}

	/// <summary>Reads JSON text; strings and keys keep their source form.</summary>
	private sealed class Parser
	{
		private readonly string text;
		private int pos;

		public Parser(string text)
		{
			this.text = text;
		}

		public void SkipSpace()
		{
			while (pos < text.Length && char.IsWhiteSpace(text[pos]))
			{
				pos++;
			}
		}

		public JSONObject ReadValue()
		{
			SkipSpace();
			if (pos >= text.Length)
			{
				throw new System.FormatException("unexpected end");
			}
			char c = text[pos];
			switch (c)
			{
				case '{':
					return ReadObject();
				case '[':
					return ReadArray();
				case '"':
				{
					var obj = new JSONObject();
					obj.type = Type.STRING;
					obj.str = ReadRawString();
					return obj;
				}
				default:
					return ReadLiteral();
			}
		}

		private JSONObject ReadObject()
		{
			var obj = new JSONObject(Type.OBJECT);
			pos++;
			SkipSpace();
			if (Peek() == '}')
			{
				pos++;
				return obj;
			}
			while (true)
			{
				SkipSpace();
				if (Peek() != '"')
				{
					throw new System.FormatException("key expected at " + pos);
				}
				string key = ReadRawString();
				SkipSpace();
				if (Peek() != ':')
				{
					throw new System.FormatException("':' expected at " + pos);
				}
				pos++;
				JSONObject value = ReadValue();
				obj.keys.Add(key);
				obj.list.Add(value);
				SkipSpace();
				char c = Peek();
				pos++;
				if (c == ',')
				{
					continue;
				}
				if (c == '}')
				{
					return obj;
				}
				throw new System.FormatException("',' or '}' expected at " + (pos - 1));
			}
		}

		private JSONObject ReadArray()
		{
			var obj = new JSONObject(Type.ARRAY);
			pos++;
			SkipSpace();
			if (Peek() == ']')
			{
				pos++;
				return obj;
			}
			while (true)
			{
				obj.list.Add(ReadValue());
				SkipSpace();
				char c = Peek();
				pos++;
				if (c == ',')
				{
					continue;
				}
				if (c == ']')
				{
					return obj;
				}
				throw new System.FormatException("',' or ']' expected at " + (pos - 1));
			}
		}

		private string ReadRawString()
		{
			int start = ++pos;
			while (pos < text.Length)
			{
				char c = text[pos];
				if (c == '\\')
				{
					pos += 2;
					continue;
				}
				if (c == '"')
				{
					string raw = text.Substring(start, pos - start);
					pos++;
					return raw;
				}
				pos++;
			}
			throw new System.FormatException("unterminated string");
		}

		private JSONObject ReadLiteral()
		{
			int start = pos;
			while (pos < text.Length)
			{
				char c = text[pos];
				if (c == ',' || c == '}' || c == ']' || c == ':' || char.IsWhiteSpace(c))
				{
					break;
				}
				pos++;
			}
			string word = text.Substring(start, pos - start);
			var obj = new JSONObject();
			if (word == "true" || word == "false")
			{
				obj.type = Type.BOOL;
				obj.b = word == "true";
				return obj;
			}
			if (word == "null")
			{
				return obj;
			}
			double value;
			if (word.Length > 0 && double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				obj.type = Type.NUMBER;
				obj.number = value;
				long whole;
				if (word.IndexOfAny(new[] { '.', 'e', 'E' }) < 0
					&& long.TryParse(word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
				{
					obj.i = whole;
					obj.isInteger = true;
				}
				else
				{
					obj.i = value >= long.MaxValue ? long.MaxValue : value <= long.MinValue ? long.MinValue : (long)value;
					obj.isInteger = false;
				}
				return obj;
			}
			throw new System.FormatException("unknown value '" + word + "' at " + start);
		}

		private char Peek()
		{
			return pos < text.Length ? text[pos] : '\0';
		}
	}
}
