// Stand-in for the Unity engine: transforms. World position = parent's position + parent's lossy
// scale × local position; rotations are kept as Euler angles and do not turn positions.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform parent_transform;
		List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return parent_transform; } }
		public int childCount { get { return children.Count; } }

		public Vector3 position {
			get {
				if ( parent_transform == null ) {
					return localPosition;
				}
				return parent_transform.position + Vector3.Scale( parent_transform.lossyScale, localPosition );
			}
			set {
				if ( parent_transform == null ) {
					localPosition = value;
					return;
				}
				Vector3 d = value - parent_transform.position;
				Vector3 s = parent_transform.lossyScale;
				localPosition = new Vector3( Divide( d.x, s.x ), Divide( d.y, s.y ), Divide( d.z, s.z ) );
			}
		}
		public Vector3 lossyScale {
			get { return parent_transform == null ? localScale : Vector3.Scale( parent_transform.lossyScale, localScale ); }
		}
		public Quaternion rotation {
			get {
				if ( parent_transform == null ) {
					return localRotation;
				}
				Vector3 e = parent_transform.rotation.eulerAngles + localRotation.eulerAngles;
				return Quaternion.Euler( e.x, e.y, e.z );
			}
			set {
				Vector3 e = value.eulerAngles;
				if ( parent_transform != null ) {
					e = e - parent_transform.rotation.eulerAngles;
				}
				localRotation = Quaternion.Euler( e.x, e.y, e.z );
			}
		}

		static float Divide( float d, float s ){
			return s == 0 ? 0 : d / s;
		}

		/// <summary>
		/// Only the world position is kept here; Unity also keeps world rotation and scale.
		/// </summary>
		public void SetParent( Transform p, bool worldPositionStays = true ){
			Vector3 world = position;
			if ( parent_transform != null ) {
				parent_transform.children.Remove( this );
			}
			parent_transform = p;
			if ( p != null ) {
				p.children.Add( this );
			}
			if ( worldPositionStays ) {
				position = world;
			}
		}
		internal void Detach(){
			if ( parent_transform != null ) {
				parent_transform.children.Remove( this );
			}
		}
		public Transform GetChild( int index ){
			return children[index];
		}
		// Finds a direct child by name, inactive ones too; a name that no child has makes a blank
		// child, standing for the prefab's own.
		public Transform FindChild( string name ){
			foreach ( Transform t in children ) {
				if ( t.name == name ) {
					return t;
				}
			}
			// Unity returns null when no child has the name.
			GameObject child = new GameObject( name, gameObject.is_asset );
			child.transform.SetParent( this, false );
			return child.transform;
		}
		public void SetAsLastSibling(){
			if ( parent_transform != null ) {
				parent_transform.children.Remove( this );
				parent_transform.children.Add( this );
			}
		}
		/// <summary>
		/// The angles are simply added here. Unity composes a real rotation, which gives a
		/// different result once more than one axis is turned.
		/// </summary>
		public void Rotate( Vector3 eulers ){
			Vector3 e = localRotation.eulerAngles + eulers;
			localRotation = Quaternion.Euler( e.x, e.y, e.z );
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
	}
}
