// Stand-in for the banner and interstitial ad service: each call only prints [ad] and what it is.
using UnityEngine;

public class AdmobManager : SingletonMonoBehaviour<AdmobManager> {

	void Awake () {
		if( this != SingletonMonoBehaviour<AdmobManager>.Instance ){
			Destroy( this ) ;
			return ;
		}
		DontDestroyOnLoad( this.gameObject ) ;
	}

	public void ShowBannerAd(){
		Debug.Log( "[ad] banner shown" );
	}
	public void HideBannerAd(){
		Debug.Log( "[ad] banner hidden" );
	}
	public void ShowInterstitialAd(){
		Debug.Log( "[ad] interstitial" );
	}
}
