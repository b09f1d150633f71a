// Working replacement of the SqliteDatabase wrapper class, handing on to Microsoft.Data.Sqlite.
using System;
using System.IO;
using Microsoft.Data.Sqlite;

public class SqliteDatabase
{
	private string connection_string;

	// Opens dbName in the persistent data folder; a missing file is first made from line.sql.
	public SqliteDatabase(string dbName)
	{
		string path = Path.Combine(UnityEngine.Application.persistentDataPath, dbName);
		connection_string = new SqliteConnectionStringBuilder
		{
			DataSource = path,
			Pooling = false,
		}.ToString();

		if (!File.Exists(path))
		{
			string sql = File.ReadAllText(Path.Combine(UnityEngine.Application.streamingAssetsPath, "line.sql"));
			using (SqliteConnection connection = Open())
			using (SqliteCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
		}
	}

	// Runs the statement as it is; a select fills the table, other statements leave it empty.
	public DataTable ExecuteQuery(string query)
	{
		DataTable table = new DataTable();
		using (SqliteConnection connection = Open())
		using (SqliteCommand command = connection.CreateCommand())
		{
			command.CommandText = query;
			using (SqliteDataReader reader = command.ExecuteReader())
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{
					table.Columns.Add(reader.GetName(i));
				}
				while (reader.Read())
				{
					object[] values = new object[reader.FieldCount];
					for (int i = 0; i < reader.FieldCount; i++)
					{
						values[i] = ReadValue(reader, i);
					}
					table.AddRow(values);
				}
			}
		}
		return table;
	}

	private SqliteConnection Open()
	{
		SqliteConnection connection = new SqliteConnection(connection_string);
		connection.Open();
		return connection;
	}

	// INTEGER as Int32, TEXT as String, NULL as null; REAL and BLOB as SQLite gives them.
	private static object ReadValue(SqliteDataReader reader, int i)
	{
		if (reader.IsDBNull(i))
		{
			return null;
		}
		object value = reader.GetValue(i);
		if (value is long)
		{
			return (Int32)(long)value;
		}
		return value;
	}
}
