/*
 * The present's flying character: SetData shows the sprite after the delay, flies it up while it
 * fades in, and removes the object afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScriptBonus : MonoBehaviour {

	public void SetData( Sprite sprite , float delay ){
		Image image = GetComponent<Image>();
		image.sprite = sprite ;
		image.color = new Color( 1f, 1f, 1f, 0f );

		image.DOFade( 1f, 0.2f ).SetDelay( delay );
		transform.DOLocalMoveY( 600f, 1f ).SetRelative().SetDelay( delay );

		Destroy( gameObject, delay + 1f );
	}
}
