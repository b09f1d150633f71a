/*
 * Opens the share and link pages, kept for the whole session. Twitter builds the tweet from its
 * caller's numbers: no -3 the title, -2 the collection (owned/MAX_CHARA), -1 a present chance
 * boost, 0 the mode's score with its rank when there is one, over 0 the character got.
 */
using UnityEngine;

public class SocialManager : SingletonMonoBehaviour<SocialManager> {

	//リンク先(仮の値)
	public const string TWEET_URL = "https://twitter.com/intent/tweet?text=";
	public const string STORE_URL = "https://example.com/store";
	public const string DEVELOPER_URL = "https://example.com/developer";
	public const string FOLLOW_URL = "https://example.com/follow";
	public const string BGM_URL = "https://example.com/bgm";

	// Use this for initialization
	void Awake () {
		//デッドコピー判定
		if( this != SingletonMonoBehaviour<SocialManager>.Instance ){
			Destroy( this ) ;
			return ;
		}
		
		// このオブジェクトは破棄しない
		DontDestroyOnLoad( this.gameObject ) ;
	}

	//つぶやく
	public void Twitter( int no , int rank , int score ){
		string text ;
		if( no == -3 ){
			text = "パズルで遊んでいます！" ;
		}else if( no == -2 ){
			text = "キャラクターを" + SingletonMonoBehaviour<CharactorManager>.Instance.GetCharaCount() + "/" + CharactorManager.MAX_CHARA + "体集めました！" ;
		}else if( no == -1 ){
			text = "プレゼントの確率アップ！" ;
		}else if( no == 0 ){
			string mode = SingletonMonoBehaviour<CommonManager>.Instance.GetMode() == 2 ? "ACTION" : "PUZZLE" ;
			text = mode + "で" + score + "点！" ;
			if( rank > 0 ){
				text += "(" + rank + "位)" ;
			}
		}else{
			text = "No." + no + " " + SingletonMonoBehaviour<CharactorManager>.Instance.GetName( no ) + "をGETしました！" ;
		}
		Application.OpenURL( TWEET_URL + System.Uri.EscapeDataString( text + " " + STORE_URL ) );
	}
	//レビュー
	public void Review(){
		Application.OpenURL( STORE_URL );
	}
	//開発責任者
	public void Developer(){
		Application.OpenURL( DEVELOPER_URL );
	}
	//フォロー
	public void Follow(){
		Application.OpenURL( FOLLOW_URL );
	}
	//BGM制作
	public void BGMTwitter(){
		Application.OpenURL( BGM_URL );
	}
}
