// Stand-in for the SimpleJSON plugin: JSON.Parse hands the text to System.Text.Json and wraps the result in JSONNode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		/// <summary>The parsed tree, or null when the text is not JSON.</summary>
		public static JSONNode Parse(string text)
		{
			if (text == null)
				return null;
			try {
				// Only strict JSON is accepted, as System.Text.Json reads it with default options,
				// and any parse error gives null. SimpleJSON's own parser accepts looser text,
				// such as unquoted tokens.
				using (JsonDocument document = JsonDocument.Parse(text))
					return JSONNode.From(document.RootElement);
			} catch (JsonException) {
				return null;
			}
		}
	}

	public class JSONNode : IEnumerable<JSONNode>
	{
		/// <summary>
		/// The indexers here are read-only, and there is no Add. SimpleJSON's nodes have setters,
		/// but in this stub a tree can only come from Parse.
		/// </summary>
		public virtual JSONNode this[int index] { get { return new JSONMissing(); } }
		public virtual JSONNode this[string key] { get { return new JSONMissing(); } }
		public virtual int Count { get { return 0; } }
		public virtual string Value { get { return ""; } }

		public int AsInt { get { return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : (int)AsDouble; } }
		public float AsFloat { get { return (float)AsDouble; } }
		public double AsDouble { get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0; } }
		/// <summary>
		/// Text that is neither a bool nor a non-zero number gives false here, so "yes" gives
		/// false. SimpleJSON gives true for any non-empty text.
		/// </summary>
		public bool AsBool { get { return bool.TryParse(Value, out bool v) ? v : AsDouble != 0; } }
		public JSONArray AsArray { get { return this as JSONArray; } }
		public JSONClass AsObject { get { return this as JSONClass; } }

		public virtual IEnumerator<JSONNode> GetEnumerator() { yield break; }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		internal static JSONNode From(JsonElement element)
		{
			switch (element.ValueKind) {
			case JsonValueKind.Object:
				JSONClass obj = new JSONClass();
				foreach (JsonProperty property in element.EnumerateObject())
					obj.items[property.Name] = From(property.Value);
				return obj;
			case JsonValueKind.Array:
				JSONArray array = new JSONArray();
				foreach (JsonElement item in element.EnumerateArray())
					array.items.Add(From(item));
				return array;
			case JsonValueKind.String:
				return new JSONData(element.GetString(), true);
			case JsonValueKind.Null:
				return new JSONMissing();
			default:
				return new JSONData(element.GetRawText(), false);
			}
		}

		public static implicit operator string(JSONNode node)
		{
			return IsNull(node) ? null : node.Value;
		}

		static bool IsNull(object node)
		{
			return node == null || node is JSONMissing;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	/// <summary>What a missing key, an index out of range or a JSON null gives: equal to null.</summary>
	public class JSONMissing : JSONNode
	{
		public override string ToString() { return "null"; }
	}

	public class JSONData : JSONNode
	{
		readonly string value;
		readonly bool isString;

		public JSONData(string value, bool isString)
		{
			this.value = value;
			this.isString = isString;
		}

		public override string Value { get { return value; } }
		public override string ToString() { return isString ? JsonSerializer.Serialize(value) : value; }
	}

	public class JSONArray : JSONNode
	{
		internal readonly List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index] { get { return index >= 0 && index < items.Count ? items[index] : new JSONMissing(); } }
		public override int Count { get { return items.Count; } }
		public override IEnumerator<JSONNode> GetEnumerator() { return items.GetEnumerator(); }
		public override string ToString() { return "[" + string.Join(",", items) + "]"; }
	}

	public class JSONClass : JSONNode
	{
		internal readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key] { get { return items.TryGetValue(key, out JSONNode node) ? node : new JSONMissing(); } }
		public override int Count { get { return items.Count; } }
		public IEnumerable<string> Keys { get { return items.Keys; } }
		public override IEnumerator<JSONNode> GetEnumerator() { return items.Values.GetEnumerator(); }

		public override string ToString()
		{
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, JSONNode> pair in items)
				pairs.Add(JsonSerializer.Serialize(pair.Key) + ":" + pair.Value);
			return "{" + string.Join(",", pairs) + "}";
		}
	}
}
