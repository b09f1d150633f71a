// Test helper: each test gets its own save folder, a cleared engine with the player's scenes, and
// the printed lines.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine stand-in is static: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string save_path;
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	protected GameTest()
	{
		save_path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", save_path);
		Engine.Reset();
		Program.AddScenes();
		Console.SetOut(output);
	}

	public void Dispose()
	{
		Console.SetOut(console);
		Engine.Reset();
		Directory.Delete(save_path, true);
	}

	// The printed lines so far.
	protected string Output { get { return output.ToString(); } }

	protected void ClearOutput()
	{
		output.GetStringBuilder().Clear();
	}

	// Runs SQL on the save (made from line.sql when missing) before or while the game runs.
	protected DataTable Sql(string query)
	{
		return new SqliteDatabase("line.db").ExecuteQuery(query);
	}

	protected int Main(string field)
	{
		return (int)Sql("select " + field + " from Main").Rows[0][field];
	}

	// Loads a scene the way the game does and lets it start.
	protected void Load(string scene, float seconds = 2f)
	{
		SceneManager.LoadScene(scene);
		Engine.Run(seconds);
	}

	// A screen's private field, for what its scene object would show.
	protected static T Field<T>(object screen, string name)
	{
		return (T)screen.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
	}

	protected static string Text(string name)
	{
		return GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;
	}
}
