/*
 * Moves between scenes with a fade kept for the whole session: LoadLevel fades out over interval
 * seconds, loads the scene and fades back in. A call made while a fade runs is ignored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class FadeManager : SingletonMonoBehaviour<FadeManager> {

	float fade_alpha ;//0で透明、1で真っ黒
	bool is_fading ;

	// Use this for initialization
	void Awake () {
		//デッドコピー判定
		if( this != SingletonMonoBehaviour<FadeManager>.Instance ){
			Destroy( this ) ;
			return ;
		}
		
		// このオブジェクトは破棄しない
		DontDestroyOnLoad( this.gameObject ) ;
	}

	public void LoadLevel( string scene , float interval = 0.5f ){
		if( is_fading ){
			return ;
		}
		StartCoroutine( Fade( scene , interval ) );
	}

	IEnumerator Fade( string scene , float interval ){
		is_fading = true ;
		//暗くする
		yield return StartCoroutine( FadeTo( 1f , interval ) );

		SceneManager.LoadScene( scene );
		yield return null ;

		//明るくする
		yield return StartCoroutine( FadeTo( 0f , interval ) );
		is_fading = false ;
	}

	IEnumerator FadeTo( float alpha , float interval ){
		float start = fade_alpha ;
		for( float time = 0 ; time < interval ; time += Time.deltaTime ){
			fade_alpha = start + ( alpha - start ) * time / interval ;
			yield return null ;
		}
		fade_alpha = alpha ;
	}
}
