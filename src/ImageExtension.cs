/*
 * Plays a grow-and-fade burst over an image. Each method makes a temporary copy with the same
 * sprite and size under the Canvas object, scales it up while fading it out, and destroys it when
 * the tween time ends. The source image is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class ImageExtension {

	//画像拡大消去
	public static void Spread( this Image img , float scale = 1.8f , float del_time = 0.5f ){
		GameObject clone = new GameObject("Spread");
		// As the newest child of Canvas, the copy draws above the Canvas's other children.
		clone.transform.SetParent( GameObject.Find("Canvas").transform , false );
		clone.AddComponent( typeof(RectTransform) );
		RectTransform rt = (RectTransform)clone.GetComponent( typeof(RectTransform) );

		RectTransform rt_img = (RectTransform)img.GetComponent( typeof(RectTransform) );
		rt.position = rt_img.position ;
		rt.sizeDelta = rt_img.sizeDelta ;

		clone.AddComponent(typeof(Image));
		clone.GetComponent<Image>().sprite = img.sprite ;

		clone.transform.DOScale( scale , del_time ) ;
		clone.GetComponent<Image>().DOFade( 0 , del_time );

		GameObject.Destroy( clone , del_time );
	}
	//画像拡大消去(中心ずれ）
	public static void SpreadPivot0( this Image img , float scale = 1.2f , float del_time = 0.3f){
		GameObject clone = new GameObject("SpreadXY");
		clone.transform.SetParent( GameObject.Find("Canvas").transform , false );
		clone.AddComponent( typeof(RectTransform) );
		RectTransform rt = (RectTransform)clone.GetComponent( typeof(RectTransform) );
		
		RectTransform rt_img = (RectTransform)img.GetComponent( typeof(RectTransform) );
		// The position comes from the image's localPosition moved up by half its height, and is
		// applied under the Canvas: (0, -100) with a height of 80 gives (0, -60).
		rt.localPosition = new Vector2( rt_img.localPosition.x , rt_img.localPosition.y + rt_img.sizeDelta.y/2 );
		rt.sizeDelta = rt_img.sizeDelta ;
		
		clone.AddComponent(typeof(Image));
		clone.GetComponent<Image>().sprite = img.sprite ;
		
		clone.transform.DOScale( scale , del_time ) ;
		clone.GetComponent<Image>().DOFade( 0 , del_time );
		
		GameObject.Destroy( clone , del_time );
	}


}
