// Stand-in for the Unity engine: vectors, rotations, colours, maths, random numbers and frame time.
namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2( float x, float y ){
			this.x = x;
			this.y = y;
		}
		public static Vector2 zero { get { return new Vector2( 0, 0 ); } }
		public static Vector2 one { get { return new Vector2( 1, 1 ); } }

		public static Vector2 operator +( Vector2 a, Vector2 b ){ return new Vector2( a.x + b.x, a.y + b.y ); }
		public static implicit operator Vector3( Vector2 v ){ return new Vector3( v.x, v.y, 0 ); }
		public static implicit operator Vector2( Vector3 v ){ return new Vector2( v.x, v.y ); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3( float x, float y, float z ){
			this.x = x;
			this.y = y;
			this.z = z;
		}
		public Vector3( float x, float y ) : this( x, y, 0 ){
		}
		public static Vector3 zero { get { return new Vector3( 0, 0, 0 ); } }
		public static Vector3 one { get { return new Vector3( 1, 1, 1 ); } }

		public static Vector3 operator +( Vector3 a, Vector3 b ){ return new Vector3( a.x + b.x, a.y + b.y, a.z + b.z ); }
		public static Vector3 operator -( Vector3 a, Vector3 b ){ return new Vector3( a.x - b.x, a.y - b.y, a.z - b.z ); }
		public static Vector3 operator *( Vector3 a, float d ){ return new Vector3( a.x * d, a.y * d, a.z * d ); }
		public static Vector3 Scale( Vector3 a, Vector3 b ){ return new Vector3( a.x * b.x, a.y * b.y, a.z * b.z ); }
	}

	// Holds Euler angles only: nothing here turns positions.
	public struct Quaternion
	{
		public Vector3 eulerAngles;

		public static Quaternion identity { get { return new Quaternion(); } }
		public static Quaternion Euler( float x, float y, float z ){
			Quaternion q = new Quaternion();
			q.eulerAngles = new Vector3( x, y, z );
			return q;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color( float r, float g, float b, float a ){
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
		public Color( float r, float g, float b ) : this( r, g, b, 1 ){
		}
		public static Color white { get { return new Color( 1, 1, 1, 1 ); } }
	}

	public static class Mathf
	{
		public static float Abs( float f ){ return System.Math.Abs( f ); }
		public static float Max( float a, float b ){ return System.Math.Max( a, b ); }
		public static int Min( int a, int b ){ return System.Math.Min( a, b ); }
		public static float Pow( float f, float p ){ return (float)System.Math.Pow( f, p ); }
	}

	public static class Random
	{
		internal static System.Random random = new System.Random();

		// max is left out; an empty range answers min, as Unity does.
		public static int Range( int min, int max ){
			if ( max <= min ) {
				return min;
			}
			return random.Next( min, max );
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at one sixtieth of a second, whereas Unity reports each frame's real length.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float time { get; internal set; }
	}
}
