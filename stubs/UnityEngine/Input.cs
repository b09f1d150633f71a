// Stand-in for the Unity engine: touches, mouse, keys, screen, camera and 2D hit tests, fed only by
// the Engine driver.
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None, Escape }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static Touch[] touch_list = new Touch[0];
		internal static bool mouse_down;
		internal static KeyCode key_held;
		internal static KeyCode key_up;

		public static int touchCount { get { return touch_list.Length; } }
		public static Touch[] touches { get { return touch_list; } }
		public static Touch GetTouch( int index ){ return touch_list[index]; }
		public static bool GetMouseButtonDown( int button ){ return button == 0 && mouse_down; }
		public static bool GetKey( KeyCode key ){ return key != KeyCode.None && key == key_held; }
		public static bool GetKeyUp( KeyCode key ){ return key != KeyCode.None && key == key_up; }

		internal static void Clear(){
			touch_list = new Touch[0];
			mouse_down = false;
			key_held = KeyCode.None;
			key_up = KeyCode.None;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1080 × 1920 here, whereas Unity reports the real screen.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	// Orthographic, 10 world units over the screen's height, centred on 0.
	public sealed class Camera
	{
		static Camera main_camera = new Camera();

		public static Camera main { get { return main_camera; } }

		/// <summary>
		/// The z given comes back unchanged; Unity reads it as a distance from the camera.
		/// </summary>
		public Vector3 ScreenToWorldPoint( Vector3 position ){
			float unit = 10f / Screen.height;
			return new Vector3( ( position.x - Screen.width / 2f ) * unit, ( position.y - Screen.height / 2f ) * unit, position.z );
		}
	}

	public class Collider2D : Component
	{
	}

	public static class Physics2D
	{
		// The first active collider whose object's rect (position ± sizeDelta × lossy scale / 2)
		// holds the point.
		public static Collider2D OverlapPoint( Vector2 point ){
			// Unity tests each collider's own shape and ignores sizeDelta.
			foreach ( GameObject go in Engine.objects ) {
				if ( !go.activeInHierarchy ) {
					continue;
				}
				foreach ( Component c in go.components ) {
					if ( c is Collider2D ) {
						RectTransform rt = (RectTransform)go.transform;
						Vector3 p = rt.position;
						Vector3 s = rt.lossyScale;
						float w = Mathf.Abs( rt.sizeDelta.x * s.x ) / 2;
						float h = Mathf.Abs( rt.sizeDelta.y * s.y ) / 2;
						if ( Mathf.Abs( point.x - p.x ) <= w && Mathf.Abs( point.y - p.y ) <= h ) {
							return (Collider2D)c;
						}
					}
				}
			}
			return null;
		}
	}
}
