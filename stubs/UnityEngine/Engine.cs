// Stand-in for the Unity engine: the driver (not a Unity class) that runs frames, feeds input,
// presses buttons, loads the scenes the player registers and clears everything for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const int FRAME_RATE = 60;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static string next_scene;
		static int frame;

		public static bool is_quit;

		// Runs once a frame after the coroutines (the tweens hang here), and on Reset.
		public static event Action OnFrame;
		public static event Action OnReset;

		public static void AddScene( string name, Action build ){
			scenes[name] = build;
		}

		public static void Run( float seconds ){
			int count = (int)Math.Round( seconds * FRAME_RATE );
			for ( int i = 0; i < count; i++ ) {
				Step( null );
			}
		}

		// A touch at screen pixel x, y: began (with the mouse button down) this frame, ended the next.
		public static void Tap( float x, float y ){
			Touch touch = new Touch();
			touch.position = new Vector2( x, y );
			touch.phase = TouchPhase.Began;
			Step( () => {
				Input.touch_list = new Touch[] { touch };
				Input.mouse_down = true;
			} );
			touch.phase = TouchPhase.Ended;
			Step( () => Input.touch_list = new Touch[] { touch } );
		}

		// A key held one frame and let go the next.
		public static void Key( KeyCode key ){
			Step( () => Input.key_held = key );
			Step( () => Input.key_up = key );
		}

		// Calls the public method on every active behaviour that has it, as a button's click
		// would, then ends that frame; answers how many behaviours had it.
		public static int Press( string method, int? arg = null ){
			int count = 0;
			Step( () => {
				Type[] types = arg == null ? Type.EmptyTypes : new Type[] { typeof(int) };
				object[] args = arg == null ? null : new object[] { arg.Value };
				foreach ( MonoBehaviour b in behaviours.ToArray() ) {
					MethodInfo m = b.GetType().GetMethod( method, BindingFlags.Instance | BindingFlags.Public, null, types, null );
					if ( m != null && b.IsAlive() && b.gameObject.activeInHierarchy ) {
						count++;
						Invoke( m, b, args );
					}
				}
			} );
			return count;
		}

		public static void Reset(){
			foreach ( GameObject go in objects ) {
				go.is_destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroys.Clear();
			scenes.Clear();
			Resources.assets.Clear();
			Input.Clear();
			next_scene = null;
			frame = 0;
			Time.time = 0;
			is_quit = false;
			Application.loadedLevelName = string.Empty;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Random.random = new System.Random( 0 );
			if ( OnReset != null ) {
				OnReset();
			}
		}

		// Prints an exception from a behaviour, coroutine or callback; the frame goes on.
		public static void Report( Exception e ){
			if ( e is TargetInvocationException && e.InnerException != null ) {
				e = e.InnerException;
			}
			string trace = e.StackTrace == null ? string.Empty : e.StackTrace.Split( '\n' )[0].Trim();
			Console.WriteLine( "[exception] " + e.GetType().Name + ": " + e.Message + " " + trace );
		}

		/// <summary>
		/// Only Awake, Start and Update are ever called on behaviours here. Unity also sends
		/// messages such as OnEnable, OnDisable, LateUpdate and OnDestroy, which this driver never
		/// sends.
		/// </summary>
		static void Step( Action input ){
			frame++;
			Time.time = (float)frame / FRAME_RATE;
			if ( input != null ) {
				input();
			}
			foreach ( MonoBehaviour b in behaviours.ToArray() ) {
				if ( !b.IsAlive() || !b.is_awake || !b.gameObject.activeInHierarchy ) {
					continue;
				}
				if ( !b.is_started ) {
					b.is_started = true;
					Call( b, "Start", null );
				}
				if ( b.IsAlive() && b.gameObject.activeInHierarchy ) {
					Call( b, "Update", null );
				}
			}
			foreach ( Coroutine c in coroutines.ToArray() ) {
				if ( !c.owner.IsAlive() ) {
					c.is_done = true;
				}
				if ( c.is_done || c.frame == frame || Time.time < c.wake_time - 0.0001f || ( c.wait_for != null && !c.wait_for.is_done ) ) {
					continue;
				}
				Advance( c );
			}
			coroutines.RemoveAll( c => c.is_done );
			if ( OnFrame != null ) {
				OnFrame();
			}
			if ( next_scene != null ) {
				LoadScene();
			}
			foreach ( KeyValuePair<Object, float> d in destroys.ToArray() ) {
				if ( Time.time >= d.Value - 0.0001f ) {
					destroys.Remove( d );
					DestroyNow( d.Key );
				}
			}
			Input.Clear();
		}

		// Destroys every object not kept by DontDestroyOnLoad, then builds the named scene.
		static void LoadScene(){
			// A name with no registered build still clears the old objects and sets
			// loadedLevelName, leaving an empty scene. Unity reports an error instead for a scene
			// it cannot load.
			string name = next_scene;
			next_scene = null;
			foreach ( GameObject go in objects.ToArray() ) {
				if ( go.transform.parent == null && !go.keep ) {
					DestroyNow( go );
				}
			}
			Application.loadedLevelName = name;
			Console.WriteLine( "[scene] " + name );
			Action build;
			if ( scenes.TryGetValue( name, out build ) ) {
				try {
					build();
				} catch ( Exception e ) {
					Report( e );
				}
			}
		}

		internal static GameObject Clone( GameObject original, bool is_root ){
			GameObject copy = new GameObject( is_root ? original.name + "(Clone)" : original.name );
			copy.tag = original.tag;
			copy.SetActive( original.activeSelf );
			RectTransform from = (RectTransform)original.transform;
			RectTransform to = (RectTransform)copy.transform;
			to.localPosition = is_root ? from.position : from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			to.sizeDelta = from.sizeDelta;
			foreach ( Component c in original.components ) {
				if ( c is Transform ) {
					continue;
				}
				Component c2 = c.Copy();
				c2.is_destroyed = false;
				if ( c2 is MonoBehaviour ) {
					( (MonoBehaviour)c2 ).is_awake = false;
					( (MonoBehaviour)c2 ).is_started = false;
				}
				copy.Attach( c2 );
			}
			for ( int i = 0; i < from.childCount; i++ ) {
				Clone( from.GetChild( i ).gameObject, false ).transform.SetParent( to, false );
			}
			if ( is_root ) {
				AwakeTree( copy );
			}
			return copy;
		}

		internal static void Awake( MonoBehaviour b ){
			b.is_awake = true;
			Call( b, "Awake", null );
		}

		// Wakes the behaviours that were added while their object was inactive.
		internal static void AwakeTree( GameObject go ){
			if ( go.is_asset || !go.activeInHierarchy ) {
				return;
			}
			foreach ( Component c in go.components.ToArray() ) {
				MonoBehaviour b = c as MonoBehaviour;
				if ( b != null && !b.is_awake ) {
					Awake( b );
				}
			}
			for ( int i = 0; i < go.transform.childCount; i++ ) {
				AwakeTree( go.transform.GetChild( i ).gameObject );
			}
		}

		internal static void Destroy( Object obj, float t ){
			if ( (object)obj != null ) {
				destroys.Add( new KeyValuePair<Object, float>( obj, Time.time + t ) );
			}
		}

		static void DestroyNow( Object obj ){
			if ( obj.is_destroyed ) {
				return;
			}
			GameObject go = obj as GameObject;
			if ( go == null ) {
				Component c = (Component)obj;
				c.is_destroyed = true;
				c.gameObject.components.Remove( c );
				behaviours.Remove( c as MonoBehaviour );
				return;
			}
			if ( go.is_asset ) {
				return;
			}
			go.transform.Detach();
			DestroyTree( go );
		}

		static void DestroyTree( GameObject go ){
			go.is_destroyed = true;
			objects.Remove( go );
			foreach ( Component c in go.components ) {
				c.is_destroyed = true;
				if ( c is MonoBehaviour ) {
					behaviours.Remove( (MonoBehaviour)c );
				}
			}
			for ( int i = 0; i < go.transform.childCount; i++ ) {
				DestroyTree( go.transform.GetChild( i ).gameObject );
			}
		}

		internal static Coroutine StartCoroutine( MonoBehaviour owner, IEnumerator routine ){
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			Advance( c );
			if ( !c.is_done ) {
				coroutines.Add( c );
			}
			return c;
		}

		// Runs a coroutine to its next yield: null waits a frame, WaitForSeconds its time, a
		// Coroutine until that one ends.
		static void Advance( Coroutine c ){
			try {
				if ( !c.routine.MoveNext() ) {
					c.is_done = true;
					return;
				}
			} catch ( Exception e ) {
				Report( e );
				c.is_done = true;
				return;
			}
			object current = c.routine.Current;
			c.frame = frame;
			c.wake_time = 0;
			c.wait_for = current as Coroutine;
			if ( current is WaitForSeconds ) {
				c.wake_time = Time.time + ( (WaitForSeconds)current ).seconds;
			}
		}

		// Calls a behaviour's own method of that name (any access) with no argument or one.
		internal static void Call( MonoBehaviour b, string name, object arg ){
			int count = arg == null ? 0 : 1;
			string key = b.GetType().FullName + "." + name + "/" + count;
			MethodInfo m;
			if ( !methods.TryGetValue( key, out m ) ) {
				for ( Type t = b.GetType(); t != null && m == null; t = t.BaseType ) {
					foreach ( MethodInfo mi in t.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) ) {
						if ( mi.Name == name && mi.GetParameters().Length == count ) {
							m = mi;
						}
					}
				}
				methods[key] = m;
			}
			if ( m != null ) {
				Invoke( m, b, arg == null ? null : new object[] { arg } );
			}
		}

		static void Invoke( MethodInfo m, object target, object[] args ){
			try {
				m.Invoke( target, args );
			} catch ( Exception e ) {
				Report( e );
			}
		}
	}
}
