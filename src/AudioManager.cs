/*
 * Plays the game's sound on three channels kept for the whole session: BGM loops one clip, SE and
 * VOICE play named clips after a delay. Each channel has its own volume, and a muted channel plays
 * at volume 0. Clips are loaded from Resources/Sound by name.
 */
using UnityEngine;
using System.Collections;

public class AudioManager : SingletonMonoBehaviour<AudioManager> {

	AudioSource source_bgm ;
	AudioSource source_se ;
	AudioSource source_voice ;

	// Use this for initialization
	void Awake () {
		
		Init();
		//デッドコピー判定
		if( this != SingletonMonoBehaviour<AudioManager>.Instance ){
			Destroy( this ) ;
			return ;
		}
		
		// このオブジェクトは破棄しない
		DontDestroyOnLoad( this.gameObject ) ;
	}
	void Init(){
		source_bgm = gameObject.AddComponent<AudioSource>();
		source_bgm.loop = true ;
		source_se = gameObject.AddComponent<AudioSource>();
		source_voice = gameObject.AddComponent<AudioSource>();
	}

	AudioClip GetClip( string name ){
		return Resources.Load<AudioClip>( "Sound/" + name );
	}

	//BGM再生(同じBGMなら続ける) time秒後に開始
	public void PlayBGM( string name , float time ){
		AudioClip clip = GetClip( name );
		if( source_bgm.clip == clip && source_bgm.isPlaying ){
			return ;
		}
		source_bgm.Stop();
		StartCoroutine( PlayDelay( source_bgm , clip , time , false ) );
	}
	public void StopBGM(){
		source_bgm.Stop();
	}
	//効果音
	public void PlaySE( string name , float delay ){
		StartCoroutine( PlayDelay( source_se , GetClip( name ) , delay , true ) );
	}
	//ボイス(前のボイスは止める)
	public void PlayVOICE( string name , float delay ){
		StartCoroutine( PlayDelay( source_voice , GetClip( name ) , delay , false ) );
	}

	//is_shotなら重ねて鳴らす、でなければ音源のclipを置きかえて鳴らす
	IEnumerator PlayDelay( AudioSource source , AudioClip clip , float delay , bool is_shot ){
		if( delay > 0 ){
			yield return new WaitForSeconds( delay );
		}
		if( is_shot ){
			source.PlayOneShot( clip );
		}else{
			source.clip = clip ;
			source.Play();
		}
	}

	//音量
	public void ChangeVolumeSE( float volume ){
		source_se.volume = volume ;
	}
	public void ChangeVolumeBGM( float volume ){
		source_bgm.volume = volume ;
	}
	public void ChangeVolumeVOICE( float volume ){
		source_voice.volume = volume ;
	}
}
