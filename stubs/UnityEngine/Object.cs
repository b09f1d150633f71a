// Stand-in for the Unity engine: objects, game objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string object_name = string.Empty;
		internal bool is_destroyed;

		public virtual string name { get { return object_name; } set { object_name = value; } }

		internal virtual bool IsAlive(){ return !is_destroyed; }

		// A destroyed object equals null, as in Unity.
		public static bool operator ==( Object a, Object b ){
			bool a_null = (object)a == null;
			bool b_null = (object)b == null;
			if ( a_null && b_null ) {
				return true;
			}
			if ( b_null ) {
				return !a.IsAlive();
			}
			if ( a_null ) {
				return !b.IsAlive();
			}
			return ReferenceEquals( a, b );
		}
		public static bool operator !=( Object a, Object b ){ return !( a == b ); }
		public static implicit operator bool( Object o ){ return o != null; }

		/// <summary>
		/// Only game objects can be copied here, because a component gives Clone a null object.
		/// Unity copies the component's object and returns the copy's matching component.
		/// </summary>
		public static T Instantiate<T>( T original ) where T : Object {
			GameObject go = original as GameObject;
			GameObject copy = Engine.Clone( go, true );
			return copy as T;
		}
		public static T Instantiate<T>( T original, Vector3 position, Quaternion rotation ) where T : Object {
			T copy = Instantiate( original );
			GameObject go = copy as GameObject;
			go.transform.position = position;
			go.transform.rotation = rotation;
			return copy;
		}
		public static void Destroy( Object obj, float t = 0 ){
			Engine.Destroy( obj, t );
		}
		/// <summary>
		/// A child passed in keeps its whole root tree here. Unity applies this only to root
		/// objects and warns for others.
		/// </summary>
		public static void DontDestroyOnLoad( Object target ){
			GameObject go = target as GameObject ?? ( (Component)target ).gameObject;
			Transform root = go.transform;
			while ( root.parent != null ) {
				root = root.parent;
			}
			root.gameObject.keep = true;
		}
		public static Object FindObjectOfType( Type type ){
			foreach ( GameObject go in Engine.objects ) {
				if ( !go.activeInHierarchy ) {
					continue;
				}
				foreach ( Component c in go.components ) {
					if ( type.IsInstanceOfType( c ) ) {
						return c;
					}
				}
			}
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object {
			return FindObjectOfType( typeof(T) ) as T;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool is_asset;
		internal bool keep;
		bool active = true;
		RectTransform rect_transform;

		public string tag = "Untagged";

		public GameObject( string name ) : this( name, false ){
		}
		internal GameObject( string name, bool is_asset ){
			this.name = name;
			this.is_asset = is_asset;
			rect_transform = new RectTransform();
			rect_transform.game_object = this;
			components.Add( rect_transform );
			if ( !is_asset ) {
				Engine.objects.Add( this );
			}
		}

		public Transform transform { get { return rect_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && ( rect_transform.parent == null || rect_transform.parent.gameObject.activeInHierarchy ); }
		}

		/// <summary>
		/// Turning an object on only wakes its behaviours, and turning it off sends nothing. Unity
		/// also sends OnEnable and OnDisable.
		/// </summary>
		public void SetActive( bool value ){
			active = value;
			if ( value ) {
				Engine.AwakeTree( this );
			}
		}

		public T GetComponent<T>() where T : Component {
			return (T)GetComponent( typeof(T) );
		}
		// A placeholder object has none of its scene's components, so a missing one is added.
		public Component GetComponent( Type type ){
			if ( typeof(Transform).IsAssignableFrom( type ) ) {
				return rect_transform;
			}
			foreach ( Component c in components ) {
				if ( type.IsInstanceOfType( c ) ) {
					return c;
				}
			}
			// Unity returns null for a missing component instead of adding one.
			return type.IsAbstract ? null : AddComponent( type );
		}
		public T[] GetComponentsInChildren<T>( bool includeInactive = false ) where T : Component {
			List<T> list = new List<T>();
			if ( includeInactive || activeInHierarchy ) {
				foreach ( Component c in components ) {
					if ( c is T ) {
						list.Add( (T)c );
					}
				}
				for ( int i = 0; i < rect_transform.childCount; i++ ) {
					list.AddRange( rect_transform.GetChild( i ).gameObject.GetComponentsInChildren<T>( includeInactive ) );
				}
			}
			return list.ToArray();
		}
		public T AddComponent<T>() where T : Component {
			return (T)AddComponent( typeof(T) );
		}
		public Component AddComponent( Type type ){
			if ( typeof(Transform).IsAssignableFrom( type ) ) {
				return rect_transform;
			}
			Component c = (Component)Activator.CreateInstance( type, true );
			Attach( c );
			if ( c is MonoBehaviour && activeInHierarchy ) {
				Engine.Awake( (MonoBehaviour)c );
			}
			return c;
		}
		internal void Attach( Component c ){
			c.game_object = this;
			components.Add( c );
			if ( c is MonoBehaviour && !is_asset ) {
				Engine.behaviours.Add( (MonoBehaviour)c );
			}
		}

		/// <summary>
		/// A method that no component has is silently skipped here. By default, Unity logs an error
		/// when nothing receives the message.
		/// </summary>
		public void SendMessage( string methodName, object value ){
			foreach ( Component c in components.ToArray() ) {
				if ( c is MonoBehaviour ) {
					Engine.Call( (MonoBehaviour)c, methodName, value );
				}
			}
		}

		// Searches every active object, children too; a name that no object has makes a blank
		// root object of that name, standing for the scene's own.
		public static GameObject Find( string name ){
			foreach ( GameObject go in Engine.objects ) {
				if ( go.name == name && go.activeInHierarchy ) {
					return go;
				}
			}
			// Unity returns null here instead of making an object.
			return new GameObject( name );
		}
		/// <summary>
		/// A tag that was never defined just matches nothing here, whereas Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag( string tag ){
			return Engine.objects.FindAll( go => go.tag == tag && go.activeInHierarchy ).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject game_object;

		public GameObject gameObject { get { return game_object; } }
		public Transform transform { get { return game_object.transform; } }
		public override string name { get { return game_object.name; } set { game_object.name = value; } }
		public string tag { get { return game_object.tag; } set { game_object.tag = value; } }

		internal override bool IsAlive(){ return !is_destroyed && game_object.IsAlive(); }
		internal Component Copy(){ return (Component)MemberwiseClone(); }

		public T GetComponent<T>() where T : Component {
			return game_object.GetComponent<T>();
		}
		public Component GetComponent( Type type ){
			return game_object.GetComponent( type );
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool is_awake;
		internal bool is_started;

		public Coroutine StartCoroutine( IEnumerator routine ){
			return Engine.StartCoroutine( this, routine );
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds( float seconds ){
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool is_done;
		internal int frame;
		internal float wake_time;
		internal Coroutine wait_for;
	}
}
