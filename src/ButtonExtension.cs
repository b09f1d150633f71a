/*
 * Sets whether a button is enabled and shows it by setting the alpha of its "Text" child label to
 * 1 or 0.5, keeping the label's other colour channels.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class ButtonExtension {

	public static void SetEnable( this Button btn , bool enable ){
		btn.interactable = enable ;
		
		Color col = btn.transform.FindChild("Text").GetComponent<Text>().color ;

		if( enable ){
			col.a = 1;
			
		}else if(!enable){
			col.a = 0.5f;
		}
		btn.transform.FindChild("Text").GetComponent<Text>().color = col ;
	}


}
