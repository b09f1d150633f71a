// Stand-in for the Unity engine: application, log, resources (blank placeholders) and sound.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		// PERSISTENT_DATA_PATH when set, else "save" under the current folder.
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable( "PERSISTENT_DATA_PATH" );
				path = Path.GetFullPath( string.IsNullOrEmpty( path ) ? "save" : path );
				Directory.CreateDirectory( path );
				return path;
			}
		}
		public static string streamingAssetsPath {
			get { return Path.Combine( AppContext.BaseDirectory, "StreamingAssets" ); }
		}

		public static void Quit(){
			// Only marks the run as over, so Main stops before the next command, unlike Unity,
			// which closes the player.
			Console.WriteLine( "[quit]" );
			Engine.is_quit = true;
		}
		public static void OpenURL( string url ){
			Console.WriteLine( "[url] " + url );
		}
	}

	public static class Debug
	{
		public static void Log( object message ){ Console.WriteLine( message ); }
		public static void LogWarning( object message ){ Console.WriteLine( "[warning] " + message ); }
		public static void LogError( object message ){ Console.WriteLine( "[error] " + message ); }
	}

	public sealed class Sprite : Object
	{
	}

	public sealed class AudioClip : Object
	{
	}

	// The scenes' art and sound are not here: each path answers one blank asset named after its
	// last part; a prefab lies outside the scene and is never updated.
	public static class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static T Load<T>( string path ) where T : Object {
			string key = typeof(T).Name + ":" + path;
			Object asset;
			if ( !assets.TryGetValue( key, out asset ) ) {
				string name = path.Substring( path.LastIndexOf( '/' ) + 1 );
				asset = typeof(T) == typeof(GameObject) ? new GameObject( name, true ) : (Object)Activator.CreateInstance( typeof(T) );
				asset.name = name;
				assets[key] = asset;
			}
			return asset as T;
		}
		public static T[] LoadAll<T>( string path ) where T : Object {
			// Always empty, whereas Unity returns every asset of type T under the path.
			return new T[0];
		}
	}

	public sealed class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play(){
			isPlaying = true;
			Print( clip, volume );
		}
		public void Stop(){
			isPlaying = false;
		}
		public void PlayOneShot( AudioClip clip, float volumeScale = 1 ){
			Print( clip, volume * volumeScale );
		}
		static void Print( AudioClip clip, float volume ){
			Console.WriteLine( "[sound] " + ( clip == null ? "none" : clip.name ) + " " + volume.ToString( CultureInfo.InvariantCulture ) );
		}
	}

	public sealed class CanvasGroup : Component
	{
		public float alpha = 1;
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The scene is loaded at the end of the frame.
		public static void LoadScene( string sceneName ){
			Engine.next_scene = sceneName;
		}
	}
}
