// Working replacement of the DOTween tween library: the members the scripts call, run on the
// engine stand-in's frames. Every ease follows the same straight curve; end values are exact.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>( T pNewValue );
}

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum LoopType { Restart, Yoyo }

	public enum Ease { Unset, Linear, InExpo, OutBack, InOutBack, OutBounce }

	public class Tween
	{
		internal UnityEngine.Object target;
		internal float delay;
		internal float duration;
		internal float elapsed;
		internal int loops = 1;
		internal LoopType loop_type;
		internal bool is_relative;
		internal bool is_started;
		internal bool is_killed;
		internal TweenCallback on_complete;

		// The start value is read when the delay ends.
		internal virtual void Begin(){
		}
		internal virtual void Apply( float t ){
		}

		// Moves the tween on by one frame; answers true once it is over.
		internal bool Step( float dt ){
			if ( is_killed || ( (object)target != null && target == null ) ) {
				return true;
			}
			elapsed += dt;
			if ( elapsed + 0.0001f < delay ) {
				return false;
			}
			if ( !is_started ) {
				is_started = true;
				Begin();
			}
			float run = elapsed - delay;
			int loop = duration <= 0 ? loops : (int)( ( run + 0.0001f ) / duration );
			if ( loops >= 0 && loop >= loops ) {
				Apply( loop_type == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1 );
				if ( on_complete != null ) {
					on_complete();
				}
				return true;
			}
			float t = ( run - loop * duration ) / duration;
			Apply( loop_type == LoopType.Yoyo && loop % 2 == 1 ? 1 - t : t );
			return false;
		}
	}

	public class Tweener : Tween
	{
	}

	sealed class Tweener<T> : Tweener
	{
		DOGetter<T> getter;
		DOSetter<T> setter;
		T start;
		T end;
		Func<T, T, float, T> lerp;
		Func<T, T, T> add;

		internal Tweener( UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add ){
			this.target = target;
			this.getter = getter;
			this.setter = setter;
			this.end = end;
			this.duration = duration;
			this.lerp = lerp;
			this.add = add;
		}
		internal override void Begin(){
			start = getter();
			if ( is_relative ) {
				end = add( start, end );
			}
		}
		internal override void Apply( float t ){
			setter( t >= 1 ? end : t <= 0 ? start : lerp( start, end, t ) );
		}
	}

	public static class DOTween
	{
		static List<Tween> tweens = new List<Tween>();

		static DOTween(){
			Engine.OnFrame += Update;
			Engine.OnReset += tweens.Clear;
		}

		static void Update(){
			foreach ( Tween t in tweens.ToArray() ) {
				bool is_over;
				try {
					is_over = t.Step( Time.deltaTime );
				} catch ( Exception e ) {
					Engine.Report( e );
					is_over = true;
				}
				if ( is_over ) {
					tweens.Remove( t );
				}
			}
		}

		internal static T Add<T>( T t ) where T : Tween {
			tweens.Add( t );
			return t;
		}
		internal static Tweener To( UnityEngine.Object target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration ){
			return Add( new Tweener<float>( target, getter, setter, end, duration, ( a, b, t ) => a + ( b - a ) * t, ( a, b ) => a + b ) );
		}
		internal static Tweener To( UnityEngine.Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration ){
			return Add( new Tweener<Vector3>( target, getter, setter, end, duration, ( a, b, t ) => a + ( b - a ) * t, ( a, b ) => a + b ) );
		}

		public static Tweener To( DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration ){
			return To( null, getter, setter, endValue, duration );
		}
	}

	public static class DOVirtual
	{
		/// <summary>
		/// ignoreTimeScale is not used: the delay counts the same Time.deltaTime as every other
		/// tween, while DOTween by default counts unscaled time for a delayed call.
		/// </summary>
		public static Tween DelayedCall( float delay, TweenCallback callback, bool ignoreTimeScale = true ){
			Tween t = new Tween();
			t.delay = delay;
			t.on_complete = callback;
			return DOTween.Add( t );
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T>( this T t, float delay ) where T : Tween {
			t.delay = delay;
			return t;
		}
		// loops of -1 run for ever.
		public static T SetLoops<T>( this T t, int loops, LoopType loopType = LoopType.Restart ) where T : Tween {
			t.loops = loops;
			t.loop_type = loopType;
			return t;
		}
		public static T SetEase<T>( this T t, Ease ease ) where T : Tween {
			return t;
		}
		// The end value is added to the start value.
		public static T SetRelative<T>( this T t, bool isRelative = true ) where T : Tween {
			t.is_relative = isRelative;
			return t;
		}
		public static T OnComplete<T>( this T t, TweenCallback action ) where T : Tween {
			t.on_complete = action;
			return t;
		}
	}

	public static class TweenExtensions
	{
		// Kill on a null tween does nothing.
		public static void Kill( this Tween t, bool complete = false ){
			// The complete argument is ignored: the tween stops where it is and its OnComplete
			// never runs, whereas DOTween's Kill(true) first sends it to its end and completes it.
			if ( t != null ) {
				t.is_killed = true;
			}
		}
	}

	public static class ShortcutExtensions
	{
		/// <summary>
		/// snapping is ignored in these shortcuts; DOTween rounds the values to whole numbers when
		/// it is true.
		/// </summary>
		public static Tweener DOLocalMoveX( this Transform target, float endValue, float duration, bool snapping = false ){
			return DOTween.To( target, () => target.localPosition.x, x => target.localPosition = new Vector3( x, target.localPosition.y, target.localPosition.z ), endValue, duration );
		}
		public static Tweener DOLocalMoveY( this Transform target, float endValue, float duration, bool snapping = false ){
			return DOTween.To( target, () => target.localPosition.y, y => target.localPosition = new Vector3( target.localPosition.x, y, target.localPosition.z ), endValue, duration );
		}
		public static Tweener DOLocalMove( this Transform target, Vector3 endValue, float duration, bool snapping = false ){
			return DOTween.To( target, () => target.localPosition, v => target.localPosition = v, endValue, duration );
		}
		public static Tweener DOMove( this Transform target, Vector3 endValue, float duration, bool snapping = false ){
			return DOTween.To( target, () => target.position, v => target.position = v, endValue, duration );
		}
		public static Tweener DOMoveY( this Transform target, float endValue, float duration, bool snapping = false ){
			return DOTween.To( target, () => target.position.y, y => target.position = new Vector3( target.position.x, y, target.position.z ), endValue, duration );
		}
		public static Tweener DOScale( this Transform target, float endValue, float duration ){
			return DOTween.To( target, () => target.localScale, v => target.localScale = v, new Vector3( endValue, endValue, endValue ), duration );
		}
		public static Tweener DORotate( this Transform target, Vector3 endValue, float duration ){
			return DOTween.To( target, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler( v.x, v.y, v.z ), endValue, duration );
		}
		public static Tweener DOFade( this Graphic target, float endValue, float duration ){
			return DOTween.To( target, () => target.color.a, a => target.color = new Color( target.color.r, target.color.g, target.color.b, a ), endValue, duration );
		}
		public static Tweener DOFade( this Outline target, float endValue, float duration ){
			return DOTween.To( target, () => target.effectColor.a, a => target.effectColor = new Color( target.effectColor.r, target.effectColor.g, target.effectColor.b, a ), endValue, duration );
		}
		public static Tweener DOFade( this CanvasGroup target, float endValue, float duration ){
			return DOTween.To( target, () => target.alpha, a => target.alpha = a, endValue, duration );
		}
	}
}
