/*
 * One play panel and its value: -1 an orb, 0 the partner's character panel that matches any
 * number, 1 and up a number shown on the child "Text". SetPlus raises the value at once, so the
 * combo loop can read it, and shows it after the delay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptPanel : MonoBehaviour {

	int value ;
	Text text_value ;
	Image image_panel ;
	Sprite base_sprite ;

	void Awake(){
		text_value = transform.FindChild("Text").GetComponent<Text>();
		image_panel = GetComponent<Image>();
		base_sprite = image_panel.sprite ;
	}

	public int GetValue(){
		return value ;
	}
	public void SetValue( int val ){
		value = val ;
		image_panel.color = Color.white ;
		Show( val );
	}
	void Show( int val ){
		text_value.text = val > 0 ? val.ToString() : string.Empty ;
		if( val == 0 ){
			image_panel.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite( 0 );
		}else if( val == -1 ){
			image_panel.sprite = Resources.Load<Sprite>("Image/tama");
		}else{
			image_panel.sprite = base_sprite ;
		}
	}

	//摘んだ
	public void SetCatch(){
		image_panel.color = new Color( 1f, 1f, 1f, 0.7f );
	}
	//撃った
	public void SetShot(){
		image_panel.color = Color.white ;
	}
	//数を増やす
	public void SetPlus( float delay ){
		value += 1 ;
		int val = value ;
		DOVirtual.DelayedCall( delay, () => {
			Show( val );
		} );
	}
	//ゲームオーバー
	public void SetGameOver(){
		image_panel.color = new Color( 0.4f, 0.4f, 0.4f, 1f );
	}
}
