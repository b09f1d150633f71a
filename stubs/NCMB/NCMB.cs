// Stand-in for the NCMB mobile-backend SDK (the ranking server): each class's objects are kept in
// one plain JSON file under persistentDataPath/ncmb/, so rankings last between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace NCMB
{
	public delegate void NCMBCallback( NCMBException e );
	public delegate void NCMBQueryCallback<T>( List<T> objects, NCMBException e );
	public delegate void NCMBCountCallback( int count, NCMBException e );

	public class NCMBException : Exception
	{
		public NCMBException( string message ) : base( message ){
		}
	}

	public class NCMBObject
	{
		string class_name;
		internal Dictionary<string, object> fields = new Dictionary<string, object>();

		public NCMBObject( string className ){
			class_name = className;
		}

		public string ObjectId { get; set; }

		public object this[string key] {
			get { object value; return fields.TryGetValue( key, out value ) ? value : null; }
			set { fields[key] = value; }
		}

		// Without ObjectId it adds the object under a new id; with one it changes only the fields
		// given. Answers before it returns.
		public void SaveAsync( NCMBCallback callback ){
			NCMBException error = null;
			try {
				List<Dictionary<string, object>> rows = NCMBStore.Load( class_name );
				Dictionary<string, object> row;
				if ( string.IsNullOrEmpty( ObjectId ) ) {
					row = new Dictionary<string, object>();
					row["objectId"] = Guid.NewGuid().ToString( "N" ).Substring( 0, 16 );
					rows.Add( row );
				} else {
					row = rows.Find( r => NCMBStore.Get( r, "objectId" ) as string == ObjectId );
					if ( row == null ) {
						throw new NCMBException( "no object " + ObjectId + " in " + class_name );
					}
				}
				foreach ( KeyValuePair<string, object> pair in fields ) {
					row[pair.Key] = pair.Value;
				}
				NCMBStore.Save( class_name, rows );
				ObjectId = (string)row["objectId"];
			} catch ( NCMBException e ) {
				error = e;
			}
			callback( error );
		}
	}

	public class NCMBQuery<T> where T : NCMBObject
	{
		string class_name;
		List<Func<Dictionary<string, object>, bool>> conditions = new List<Func<Dictionary<string, object>, bool>>();
		string order_key;

		public NCMBQuery( string className ){
			class_name = className;
		}

		// 0 keeps every match.
		public int Limit { get; set; }

		public void WhereEqualTo( string key, object value ){
			conditions.Add( row => NCMBStore.Compare( NCMBStore.Get( row, key ), value ) == 0 );
		}
		public void WhereGreaterThan( string key, object value ){
			conditions.Add( row => NCMBStore.Compare( NCMBStore.Get( row, key ), value ) > 0 );
		}
		public void OrderByDescending( string key ){
			order_key = key;
		}

		/// <summary>
		/// The callback runs before FindAsync returns, and CountAsync does the same; the real SDK
		/// answers only after a server round trip.
		/// </summary>
		public void FindAsync( NCMBQueryCallback<T> callback ){
			List<Dictionary<string, object>> rows;
			try {
				rows = Match();
			} catch ( NCMBException e ) {
				callback( null, e );
				return;
			}
			IEnumerable<Dictionary<string, object>> found = rows;
			if ( order_key != null ) {
				found = found.OrderByDescending( r => NCMBStore.Get( r, order_key ), Comparer<object>.Create( NCMBStore.Compare ) );
			}
			if ( Limit > 0 ) {
				found = found.Take( Limit );
			}
			List<T> objects = new List<T>();
			foreach ( Dictionary<string, object> row in found ) {
				T obj = (T)Activator.CreateInstance( typeof(T), class_name );
				obj.ObjectId = NCMBStore.Get( row, "objectId" ) as string;
				foreach ( KeyValuePair<string, object> pair in row ) {
					if ( pair.Key != "objectId" ) {
						obj[pair.Key] = pair.Value;
					}
				}
				objects.Add( obj );
			}
			callback( objects, null );
		}

		public void CountAsync( NCMBCountCallback callback ){
			int count;
			try {
				count = Match().Count;
			} catch ( NCMBException e ) {
				callback( 0, e );
				return;
			}
			callback( count, null );
		}

		List<Dictionary<string, object>> Match(){
			return NCMBStore.Load( class_name ).FindAll( r => conditions.All( c => c( r ) ) );
		}
	}

	// One JSON array of objects a class, each with "objectId" and its fields.
	static class NCMBStore
	{
		static JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static string PathOf( string class_name ){
			return Path.Combine( UnityEngine.Application.persistentDataPath, "ncmb", class_name + ".json" );
		}

		// A missing file is an empty class; an unreadable one answers an NCMBException.
		internal static List<Dictionary<string, object>> Load( string class_name ){
			List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
			string path = PathOf( class_name );
			if ( !File.Exists( path ) ) {
				return rows;
			}
			try {
				using ( JsonDocument doc = JsonDocument.Parse( File.ReadAllText( path ) ) ) {
					foreach ( JsonElement item in doc.RootElement.EnumerateArray() ) {
						Dictionary<string, object> row = new Dictionary<string, object>();
						foreach ( JsonProperty p in item.EnumerateObject() ) {
							// A boolean, array or object field reads back as null here, while the
							// real service keeps such values.
							row[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetDouble() : p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : null;
						}
						rows.Add( row );
					}
				}
			} catch ( Exception e ) when ( e is JsonException || e is InvalidOperationException ) {
				throw new NCMBException( path + " is unreadable: " + e.Message );
			}
			return rows;
		}

		internal static void Save( string class_name, List<Dictionary<string, object>> rows ){
			Directory.CreateDirectory( Path.GetDirectoryName( PathOf( class_name ) ) );
			File.WriteAllText( PathOf( class_name ), JsonSerializer.Serialize( rows, options ) );
		}

		internal static object Get( Dictionary<string, object> row, string key ){
			object value;
			return row.TryGetValue( key, out value ) ? value : null;
		}

		// Numbers compare as numbers, anything else as text; a missing value is lowest.
		internal static int Compare( object a, object b ){
			if ( a == null || b == null ) {
				return ( a == null ? 0 : 1 ) - ( b == null ? 0 : 1 );
			}
			if ( a is string || b is string ) {
				return string.CompareOrdinal( a.ToString(), b.ToString() );
			}
			return Convert.ToDouble( a ).CompareTo( Convert.ToDouble( b ) );
		}
	}
}
