// Stand-in for the NCMB mobile-backend SDK (the ranking server): each class's objects are kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace NCMB
{
	public delegate void NCMBCallback(NCMBException e);
	public delegate void NCMBQueryCallback<T>(List<T> objects, NCMBException e);
	public delegate void NCMBCountCallback(int count, NCMBException e);

	public class NCMBException : Exception
	{
		public NCMBException(string message) : base(message) { }
		public NCMBException(string message, Exception inner) : base(message, inner) { }
	}

	public class NCMBObject
	{
		private string class_name;
		private Dictionary<string, object> fields = new Dictionary<string, object>();

		public NCMBObject(string className)
		{
			class_name = className;
		}

		public string ObjectId { get; set; }

		// A field not set reads as null.
		public object this[string key]
		{
			get { return fields.TryGetValue(key, out object value) ? value : null; }
			set { fields[key] = value; }
		}

		// Without ObjectId: adds the object under a new id. With one: changes only the fields given.
		public void SaveAsync(NCMBCallback callback)
		{
			NCMBException error = null;
			try
			{
				List<Dictionary<string, object>> rows = NCMBStore.Load(class_name);
				if (string.IsNullOrEmpty(ObjectId))
				{
					string id = NCMBStore.NewId(rows);
					Dictionary<string, object> row = new Dictionary<string, object> { ["objectId"] = id };
					foreach (KeyValuePair<string, object> pair in fields)
					{
						if (pair.Key != "objectId") row[pair.Key] = pair.Value;
					}
					rows.Add(row);
					NCMBStore.Save(class_name, rows);
					ObjectId = id;
				}
				else
				{
					Dictionary<string, object> row = rows.FirstOrDefault(r => NCMBStore.IdOf(r) == ObjectId);
					if (row == null)
					{
						throw new NCMBException("No object " + ObjectId + " in class " + class_name + ".");
					}
					foreach (KeyValuePair<string, object> pair in fields)
					{
						if (pair.Key != "objectId") row[pair.Key] = pair.Value;
					}
					NCMBStore.Save(class_name, rows);
				}
			}
			catch (NCMBException e)
			{
				error = e;
			}
			if (callback != null) callback(error);
		}
	}

	public class NCMBQuery<T> where T : NCMBObject
	{
		private string class_name;
		private List<Func<Dictionary<string, object>, bool>> conditions = new List<Func<Dictionary<string, object>, bool>>();
		private List<string> order_keys = new List<string>();

		public NCMBQuery(string className)
		{
			class_name = className;
			Limit = 100;
		}

		// At most this many objects are found; 0 or less means no limit.
		public int Limit { get; set; }

		public NCMBQuery<T> WhereEqualTo(string key, object value)
		{
			conditions.Add(row => NCMBStore.AreEqual(NCMBStore.Get(row, key), value));
			return this;
		}

		public NCMBQuery<T> WhereGreaterThan(string key, object value)
		{
			conditions.Add(row => NCMBStore.IsNumber(NCMBStore.Get(row, key)) && NCMBStore.IsNumber(value)
				&& Convert.ToDouble(NCMBStore.Get(row, key)) > Convert.ToDouble(value));
			return this;
		}

		// Later keys break ties of earlier ones.
		public NCMBQuery<T> OrderByDescending(string key)
		{
			order_keys.Add(key);
			return this;
		}

		public void FindAsync(NCMBQueryCallback<T> callback)
		{
			List<Dictionary<string, object>> rows;
			try
			{
				rows = Match();
			}
			catch (NCMBException e)
			{
				if (callback != null) callback(null, e);
				return;
			}

			IEnumerable<Dictionary<string, object>> sorted = rows;
			if (order_keys.Count > 0)
			{
				IOrderedEnumerable<Dictionary<string, object>> ordered =
					rows.OrderByDescending(r => NCMBStore.Get(r, order_keys[0]), NCMBStore.ValueComparer);
				foreach (string key in order_keys.Skip(1))
				{
					ordered = ordered.ThenByDescending(r => NCMBStore.Get(r, key), NCMBStore.ValueComparer);
				}
				sorted = ordered;
			}
			if (Limit > 0) sorted = sorted.Take(Limit);

			List<T> objects = new List<T>();
			foreach (Dictionary<string, object> row in sorted)
			{
				T obj = (T)Activator.CreateInstance(typeof(T), class_name);
				obj.ObjectId = NCMBStore.IdOf(row);
				foreach (KeyValuePair<string, object> pair in row)
				{
					if (pair.Key != "objectId") obj[pair.Key] = pair.Value;
				}
				objects.Add(obj);
			}
			if (callback != null) callback(objects, null);
		}

		// Counts every match, whatever the Limit.
		public void CountAsync(NCMBCountCallback callback)
		{
			int count;
			try
			{
				count = Match().Count;
			}
			catch (NCMBException e)
			{
				if (callback != null) callback(0, e);
				return;
			}
			if (callback != null) callback(count, null);
		}

		private List<Dictionary<string, object>> Match()
		{
			return NCMBStore.Load(class_name).Where(r => conditions.All(c => c(r))).ToList();
		}
	}

	// The JSON files: one array of objects per class, each with "objectId" and its fields.
	internal static class NCMBStore
	{
		private static readonly JsonSerializerOptions write_options = new JsonSerializerOptions
		{
			WriteIndented = true,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
		};

		public static readonly IComparer<object> ValueComparer = Comparer<object>.Create(Compare);

		private static string PathOf(string className)
		{
			return Path.Combine(UnityEngine.Application.persistentDataPath, "ncmb", className + ".json");
		}

		// A missing file is an empty class; an unreadable one answers an NCMBException.
		public static List<Dictionary<string, object>> Load(string className)
		{
			string path = PathOf(className);
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			if (!File.Exists(path)) return rows;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Array)
					{
						throw new NCMBException("Class file " + path + " is not a JSON array.");
					}
					foreach (JsonElement item in doc.RootElement.EnumerateArray())
					{
						if (item.ValueKind != JsonValueKind.Object)
						{
							throw new NCMBException("Class file " + path + " holds a value that is not an object.");
						}
						Dictionary<string, object> row = new Dictionary<string, object>();
						foreach (JsonProperty prop in item.EnumerateObject())
						{
							row[prop.Name] = FromJson(prop.Value);
						}
						rows.Add(row);
					}
				}
			}
			catch (JsonException e)
			{
				throw new NCMBException("Class file " + path + " is not valid JSON.", e);
			}
			catch (IOException e)
			{
				throw new NCMBException("Class file " + path + " cannot be read.", e);
			}
			catch (UnauthorizedAccessException e)
			{
				throw new NCMBException("Class file " + path + " cannot be read.", e);
			}
			return rows;
		}

		public static void Save(string className, List<Dictionary<string, object>> rows)
		{
			string path = PathOf(className);
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, JsonSerializer.Serialize(rows, write_options));
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException)
			{
				throw new NCMBException("Class file " + path + " cannot be written.", e);
			}
		}

		// Numbers come back as long (whole) or double, strings as string.
		private static object FromJson(JsonElement value)
		{
			switch (value.ValueKind)
			{
				case JsonValueKind.Number:
					if (value.TryGetInt64(out long whole)) return whole;
					return value.GetDouble();
				case JsonValueKind.String:
					return value.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				case JsonValueKind.Null:
				case JsonValueKind.Undefined:
					return null;
				default:
					return value.Clone();
			}
		}

		public static string NewId(List<Dictionary<string, object>> rows)
		{
			string id;
			do
			{
				id = Guid.NewGuid().ToString("N").Substring(0, 16);
			} while (rows.Any(r => IdOf(r) == id));
			return id;
		}

		public static string IdOf(Dictionary<string, object> row)
		{
			object id = Get(row, "objectId");
			return id == null ? null : Convert.ToString(id, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static object Get(Dictionary<string, object> row, string key)
		{
			return row.TryGetValue(key, out object value) ? value : null;
		}

		public static bool IsNumber(object value)
		{
			return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
				|| value is long || value is ulong || value is float || value is double || value is decimal;
		}

		// Numbers are equal by value, whatever their type.
		public static bool AreEqual(object a, object b)
		{
			if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a) == Convert.ToDouble(b);
			return Equals(a, b);
		}

		// Missing values sort lowest, then false/true, numbers (by value), then strings.
		private static int Compare(object a, object b)
		{
			int rank_a = Rank(a), rank_b = Rank(b);
			if (rank_a != rank_b) return rank_a.CompareTo(rank_b);
			switch (rank_a)
			{
				case 1: return ((bool)a).CompareTo((bool)b);
				case 2: return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
				case 3: return string.CompareOrdinal((string)a, (string)b);
				default: return 0;
			}
		}

		private static int Rank(object value)
		{
			if (value == null) return 0;
			if (value is bool) return 1;
			if (IsNumber(value)) return 2;
			if (value is string) return 3;
			return 4;
		}
	}
}
