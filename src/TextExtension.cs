/*
 * Short DOTween effects for Text labels. MoveUp and ScaleUp first restore full alpha, including
 * the outline's, and then animate. After time seconds they clear the text and reset position or
 * scale, so the label can be used again. SetScale and SetTextScale pop a label in from a starting
 * scale.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;

public static class TextExtension {

	//アウトラインも含む
	public static void MoveUp( this Text txt , float time = 0.8f ){
		txt.transform.localScale = Vector2.one ;
		//意味なしだけど初期化たてまくり
		txt.color = new Color( txt.color.r ,txt.color.g ,txt.color.b ,1);
		
		Vector3 base_pos = txt.transform.position ;
		
		float move_val = 0.2f ;
		
		Outline o= null;
		if( txt.GetComponent<Outline>() ){
			o = txt.GetComponent<Outline>();
			//意味なしだけど初期化たてまくり
			o.effectColor = new Color( o.effectColor.r ,o.effectColor.g ,o.effectColor.b ,1);
		}
		
		// With the default of 0.8 s, the label rises 0.2 world units in 0.1 s and falls back from
		// 0.1 s to 0.5 s. At 0.8 s it is cleared and put back in place.
		txt.transform.DOMoveY( base_pos.y + move_val , 0.1f );
		txt.transform.DOMoveY( base_pos.y , time/2 ).SetDelay( 0.1f ).SetEase( Ease.InExpo );

		DOVirtual.DelayedCall( time , ()=>{
			txt.text = string.Empty ;
		} );
		
		DOVirtual.DelayedCall( time , ()=>{
			txt.transform.position = base_pos ;
		} );
		
	}
	//通り過ぎ
	public static void ScaleUp( this Text txt , float scale = 1.2f , float time = 1f ){
		//意味なしだけど初期化たてまくり
		txt.color = new Color( txt.color.r ,txt.color.g ,txt.color.b ,1);

		Vector2 base_pos = txt.transform.position ;

		Outline o= null;
		if( txt.GetComponent<Outline>() ){
			o = txt.GetComponent<Outline>();
			//意味なしだけど初期化たてまくり
			o.effectColor = new Color( o.effectColor.r ,o.effectColor.g ,o.effectColor.b ,1);
		}

		// Relative, so the value is added to the current scale: from 1 with 1.2 it grows to 2.2 in
		// the first half, then the text fades out in the second half.
		txt.transform.DOScale( scale , time/2 ).SetRelative() ;
		txt.DOFade( 0 , time/2 ).SetDelay( time/2 );
		if( o != null ){
			o.DOFade( 0 , time/2 ).SetDelay( time/2 );
		}
		DOVirtual.DelayedCall( time , ()=>{
			txt.text = string.Empty ;
		} );
		
		DOVirtual.DelayedCall( time , ()=>{
			txt.transform.localScale = Vector2.one ;
		} );

	}
	

	//もどし
	//消す方と続けるものがある
	public static void SetTextScale( this Text txt , string str=""  , float scale = 0f , float time = 0.2f ){
		txt.text = str ;

		SetScale( txt , scale , time );
	}
	public static void SetScale( this Text txt , float scale = 0f , float time = 0.2f ){
		// The default scale of 0 starts the label invisible, and it then grows to 1 over time.
		txt.transform.localScale = new Vector2( scale , scale );
		DOTween.To( ()=> txt.transform.localScale , v => txt.transform.localScale = v , Vector3.one , time );
	}
}
