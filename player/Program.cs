/*
 * The start, standing for the Unity player: registers what each scene holds, loads the title and
 * hands the typed commands to the engine stand-in's driver until quit, the end of input or
 * Application.Quit.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program {

	/// <summary>
	/// Each scene is built by its callback when loaded; only title makes the Manager object,
	/// because the managers shown here call DontDestroyOnLoad in Awake and so stay through later
	/// scenes.
	/// </summary>
	public static void AddScenes(){
		Engine.AddScene( "title", () => {
			GameObject manager = new GameObject( "Manager" );
			manager.AddComponent<DataBaseManager>();
			manager.AddComponent<CharactorManager>();
			manager.AddComponent<CommonManager>();
			manager.AddComponent<AudioManager>();
			manager.AddComponent<FadeManager>();
			manager.AddComponent<PrefabPoolManager>();
			manager.AddComponent<SocialManager>();
			manager.AddComponent<AdmobManager>();
			manager.AddComponent<AdfuriManager>();
			manager.AddComponent<RankingManager>();
			new GameObject( "TitleGUI" ).AddComponent<TitleGUI>();
		} );
		Engine.AddScene( "play", () => new GameObject( "PlayGUI" ).AddComponent<PlayGUI>() );
		Engine.AddScene( "result", () => new GameObject( "ResultGUI" ).AddComponent<ResultGUI>() );
		Engine.AddScene( "collect", () => new GameObject( "CollectGUI" ).AddComponent<CollectGUI>() );
	}

	public static void Main(){
		AddScenes();
		SceneManager.LoadScene( "title" );
		// LoadScene only records the next scene, so one frame's time is run here to build the
		// title before the first command is read.
		Engine.Run( 1f / Engine.FRAME_RATE );

		string line;
		while ( !Engine.is_quit && ( line = Console.ReadLine() ) != null ) {
			int hash = line.IndexOf( '#' );
			// Text after '#' is dropped and words split on spaces and tabs, so "wait 0.5 # fade"
			// gives ["wait","0.5"]; a blank or comment-only line is skipped.
			string[] words = ( hash < 0 ? line : line.Substring( 0, hash ) ).Split( new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
			if ( words.Length == 0 ) {
				continue;
			}
			if ( words[0] == "quit" ) {
				break;
			}
			// A missing word or an unparsable number is printed as an error and reading goes on;
			// any other exception leaves Main.
			try {
				Command( words );
			} catch ( FormatException ) {
				Console.WriteLine( "[error] " + line );
			} catch ( IndexOutOfRangeException ) {
				Console.WriteLine( "[error] " + line );
			}
		}
	}

	static void Command( string[] words ){
		switch ( words[0] ) {
		case "press":
			if ( Engine.Press( words[1], words.Length > 2 ? int.Parse( words[2] ) : (int?)null ) == 0 ) {
				Console.WriteLine( "[error] nothing has " + words[1] );
			}
			break;
		case "type":
			// The words after the name are rejoined with single spaces, so runs of spaces or tabs
			// in the typed text become one space.
			GameObject.Find( words[1] ).GetComponent<InputField>().text = string.Join( " ", words, 2, words.Length - 2 );
			break;
		case "tap":
			// Invariant culture makes "0.5" parse the same whatever the machine's locale.
			Engine.Tap( float.Parse( words[1], CultureInfo.InvariantCulture ), float.Parse( words[2], CultureInfo.InvariantCulture ) );
			break;
		case "key":
			// Escape is the only key known; any other name is reported as an error through the
			// FormatException handler in Main.
			if ( words[1] != "escape" ) {
				throw new FormatException();
			}
			Engine.Key( KeyCode.Escape );
			break;
		case "wait":
			Engine.Run( float.Parse( words[1], CultureInfo.InvariantCulture ) );
			break;
		case "show":
			// Passing true includes inactive children; each Text and InputField under the object
			// is printed with its name.
			foreach ( Component c in GameObject.Find( words[1] ).GetComponentsInChildren<Component>( true ) ) {
				if ( c is Text ) {
					Console.WriteLine( c.name + ": " + ( (Text)c ).text );
				} else if ( c is InputField ) {
					Console.WriteLine( c.name + ": " + ( (InputField)c ).text );
				}
			}
			break;
		default:
			Console.WriteLine( "[error] unknown command " + words[0] );
			break;
		}
	}
}
