// Stand-in for the interstitial, native and rewarded-movie ad service: each call prints [ad]; a
// movie is always ready and ends at once, sending the screen MovieRewardCallback with the finished
// status.
using System.Collections;
using UnityEngine;

public class AdfuriManager : SingletonMonoBehaviour<AdfuriManager> {

	const string APP_ID = "stand-in" ;
	const string AD_NETWORK_KEY = "none" ;

	GameObject movie_src_object ;

	void Awake () {
		if( this != SingletonMonoBehaviour<AdfuriManager>.Instance ){
			Destroy( this ) ;
			return ;
		}
		DontDestroyOnLoad( this.gameObject ) ;
	}

	public void ShowInterstitial(){
		Debug.Log( "[ad] interstitial" );
	}
	public void ShowNativeAd(){
		Debug.Log( "[ad] native shown" );
	}
	public void HideNativeAd(){
		Debug.Log( "[ad] native hidden" );
	}
	public void setMovieRewardSrcObject( GameObject obj ){
		movie_src_object = obj ;
	}
	public bool IsMovieReady(){
		return true ;
	}
	public void playMovieReward(){
		Debug.Log( "[ad] movie played" );
		if( movie_src_object != null ){
			movie_src_object.SendMessage( "MovieRewardCallback", new ArrayList { AdfurikunMovieRewardUtility.ADF_MovieStatus.SHOW_FINISH, APP_ID, AD_NETWORK_KEY } );
		}
	}
}

public class AdfurikunMovieRewardUtility {

	// The two screens name the statuses differently: each pair of names shares one value.
	public enum ADF_MovieStatus {
		PrepareSuccess,
		PREPARE_FAILURE,
		StartPlaying,
		SHOW_SUCCESS = StartPlaying,
		FinishedPlaying,
		SHOW_FINISH = FinishedPlaying,
		FailedPlaying,
		SHOW_ERROR = FailedPlaying,
		SHOW_SKIP,
		AdClose,
	}
}
