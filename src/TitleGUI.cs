/*
 * Runs the title screen. Init finds the UI objects by name, restores the sound settings and the
 * player name from DataBaseManager, starts the ads and the music, then runs TitleCoroutine for the
 * intro tweens. The public On* methods are button handlers, and most of them return early when
 * CommonManager.IsButton reports true. OnStart and OnCollect play exit tweens through
 * PlayCoroutine and then load another scene. At most once per calendar day a present button
 * appears: Present draws a random character, and MovieRewardCallback can rerun Present for one
 * extra draw. Every handler relies on the fields that Init fills in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TitleGUI: MonoBehaviour {
	#region member
	const bool debug = false;

	// group
	GameObject group_title;

	// button
	Button button_puzzle;
	Button button_action;
	Button button_present;
	Button button_collect;
	// image
	Image image_shadow;

	// group
	GameObject group_chara1;
	GameObject group_chara2;

	// image
	Image image_title;
	Image image_chara1;
	Image image_chara2;
	Image image_line;

	// image
	Image image_option_chara1;
	Image image_option_chara2;
	Image image_option_chara3;

	// button
	Button button_option;
	Button button_review;
	Button button_tutorial;
	Button button_twitter;

	// button
	Button button_se_on;
	Button button_se_off;
	Button button_bgm_on;
	Button button_bgm_off;
	Button button_voice_on;
	Button button_voice_off;

	// tween
	Tween tween_puzzle;
	/// <summary>
	/// Looping yoyo pulses are kept in these fields so PlayCoroutine and OnStart can kill them
	/// before shrinking the same buttons. Otherwise the endless loop would keep driving the scale
	/// the exit tween is changing.
	/// </summary>
	Tween tween_action;
	Tween tween_bonus;

	// image
	Image image_present;
	Image image_present_chara;
	Text text_present_no;
	Text text_present_name;
	Text text_present_new;
	Text text_present_movie;
	Button button_present_movie;
	InputField text_name;

	GameObject effect_bonus;

	// image
	Image image_alpha;
	#endregion

	#region private
	// プレゼントしたキャラNo.
	int get_no;

	// getBonus
	bool is_get;
	// double getBonus
	bool is_double;

	// オプション入力待ち
	bool is_option;

	// ランキング表示待ち
	bool is_ranking;
	#endregion

	#region method
	// キャンバス
	GameObject canvas;
	#endregion

	#region Start
	void Start () {
		Init();
	}

	/// <summary>
	/// Order matters within Init. Objects that are deactivated here (effect_bonus,
	/// button_present_movie, image_present) are found while still active, because GameObject.Find
	/// does not return inactive objects. They are later re-shown only through these stored
	/// references.
	/// </summary>
	void Init() {
		// 広告
		SingletonMonoBehaviour<AdmobManager>.Instance.ShowBannerAd();
		// Passes this GameObject to the ad manager. MovieRewardCallback below takes an ArrayList
		// that begins with a movie status.
		SingletonMonoBehaviour<AdfuriManager>.Instance.HideNativeAd();
		SingletonMonoBehaviour<AdfuriManager>.Instance.setMovieRewardSrcObject( this.gameObject );

		// キャラデータ
		SingletonMonoBehaviour<CharactorManager>.Instance.SetNo( SingletonMonoBehaviour<DataBaseManager>.Instance.GetData( "NO" ) );
		SingletonMonoBehaviour<CharactorManager>.Instance.UpdateCharaList();

		// 変数初期化
		get_no = -1;
		is_get = false;
		// is_double stays true for the rest of the scene once a movie offer has been made, so
		// Present offers the extra draw at most once.
		is_double = false;
		// is_option tells Update whether Escape should close the option panel or quit the app.
		is_option = false;
		is_ranking = false;

		// group
		group_title = GameObject.Find("GroupTitle");

		// etc
		effect_bonus = GameObject.Find( "UI_Light_06_Loop" );
		// Hidden until Present draws a character the player does not own yet.
		effect_bonus.SetActive( false );

		// オプション
		image_option_chara1 = GameObject.Find("ImageOptionChara1").GetComponent<Image>();
		image_option_chara2 = GameObject.Find("ImageOptionChara2").GetComponent<Image>();
		image_option_chara3 = GameObject.Find("ImageOptionChara3").GetComponent<Image>();
		// All three option images get the same rotate loop, even though they stay unseen until
		// OnOption scales them in.
		image_option_chara1.transform.DoRotateLoop( 1f, 2f );
		image_option_chara2.transform.DoRotateLoop( 1f, 2f );
		image_option_chara3.transform.DoRotateLoop( 1f, 2f );

		// button
		button_se_on = GameObject.Find( "ButtonSeOn" ).GetComponent<Button>();
		button_se_off = GameObject.Find( "ButtonSeOff" ).GetComponent<Button>();
		button_bgm_on = GameObject.Find( "ButtonBgmOn" ).GetComponent<Button>();
		button_bgm_off = GameObject.Find( "ButtonBgmOff" ).GetComponent<Button>();
		button_voice_on = GameObject.Find( "ButtonVoiceOn" ).GetComponent<Button>();
		button_voice_off = GameObject.Find( "ButtonVoiceOff" ).GetComponent<Button>();

		// sound init
		if ( SingletonMonoBehaviour<DataBaseManager>.Instance.GetData( "SE" ) == 0 ) {
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeSE( 0f );
			button_se_on.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
		} else {
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeSE( 1f );
			button_se_off.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
		}
		if ( SingletonMonoBehaviour<DataBaseManager>.Instance.GetData( "BGM" ) == 0 ) {
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeBGM( 0f );
			button_bgm_on.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
		} else {
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeBGM( 1f );
			button_bgm_off.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
		}
		if ( SingletonMonoBehaviour<DataBaseManager>.Instance.GetData( "VOICE" ) == 0 ) {
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeVOICE( 0f );
			button_voice_on.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
		} else {
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeVOICE( 1f );
			button_voice_off.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
		}

		// text
		text_name = GameObject.Find( "InputFieldName" ).GetComponent<InputField>();
		// The input field starts with the saved name; OnName writes edits back.
		text_name.text = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString( "NAME" );

		// button
		button_puzzle = GameObject.Find("ButtonPuzzle").GetComponent<Button>();
		button_action = GameObject.Find("ButtonAction").GetComponent<Button>();
		button_present = GameObject.Find("ButtonPresent").GetComponent<Button>();
		button_collect = GameObject.Find("ButtonCollect").GetComponent<Button>();

		// image
		image_shadow = GameObject.Find("ImageShadow").GetComponent<Image>();
		// The shadow starts at zero scale and only grows in TitleCoroutine when the present button
		// is shown for the day.
		image_shadow.transform.localScale = Vector2.zero;

		// group
		group_chara1 = GameObject.Find("GroupChara1");
		group_chara2 = GameObject.Find("GroupChara2");

		// image
		image_title = GameObject.Find("ImageTitle").GetComponent<Image>();
		image_chara1 = GameObject.Find("ImageChara1").GetComponent<Image>();
		image_chara1.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite( 0 );
		image_chara2 = GameObject.Find("ImageChara2").GetComponent<Image>();
		image_chara2.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite( SingletonMonoBehaviour<CharactorManager>.Instance.GetRandomCharaNo() );
		image_line = GameObject.Find("ImageLine").GetComponent<Image>();

		// button
		button_option = GameObject.Find("ButtonOption").GetComponent<Button>();
		button_review = GameObject.Find("ButtonReview").GetComponent<Button>();
		button_tutorial = GameObject.Find("ButtonTutorial").GetComponent<Button>();
		button_twitter = GameObject.Find("ButtonTwitter").GetComponent<Button>();

		canvas = GameObject.Find("FWCanvas");

		image_present_chara = GameObject.Find( "ImagePresentChara" ).GetComponent<Image>();

		text_present_no = GameObject.Find( "TextPresentNo" ).GetComponent<Text>();
		text_present_name = GameObject.Find( "TextPresentName" ).GetComponent<Text>();
		text_present_new = GameObject.Find( "TextPresentNew" ).GetComponent<Text>();

		text_present_movie = GameObject.Find( "TextPresentMovie" ).GetComponent<Text>();

		button_present_movie = GameObject.Find("ButtonPresentMovie").GetComponent<Button>();
		// Hidden until Present decides to offer a movie reward.
		button_present_movie.gameObject.SetActive( false );
		image_present = GameObject.Find("ImagePresent").GetComponent<Image>();
		// The present result panel stays hidden until Present activates it.
		image_present.gameObject.SetActive( false );

		// image
		image_alpha =  GameObject.Find("ImageAlpha").GetComponent<Image>();

		// bgm
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM( "bgm_title", 0.5f );
		// The number from GetRandomRange(1, 4, -1) is appended to "voice_title" to form the name
		// of the voice clip.
		int no = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange( 1, 4, -1 );
		SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE( "voice_title" + no.ToString(), 0f );

		// The return value is not used here, unlike in the handlers, where a true result cancels
		// the press.
		SingletonMonoBehaviour<CommonManager>.Instance.IsButton( 1f );

		// Init does not wait for this coroutine; the intro tweens run on their own schedules set
		// by their delays.
		StartCoroutine(TitleCoroutine());
	}

	/// <summary>
	/// Starts all intro tweens at once and staggers them with SetDelay. The final 0.2 s wait is the
	/// coroutine's only yield, and nothing runs after it.
	/// </summary>
	IEnumerator TitleCoroutine(
	) {
		image_title.transform.DOScaleFromTo( 0f, 1f, 0.4f, 0f ).SetEase(Ease.OutBack).SetDelay( 0.6f );

		// The two character groups use mirrored values (-1400 and 1400) and opposite rotation
		// directions (-2 and 2), so they enter from opposite sides.
		group_chara1.transform.DOLocalMoveFromX( -1400f, 0.3f, 0.6f );
		image_chara1.transform.DoRotateLoop( -2f, 2f );

		group_chara2.transform.DOLocalMoveFromX( 1400f, 0.3f, 0.6f );
		image_chara2.transform.DoRotateLoop( 2f, 2f );

		button_collect.transform.DOScaleFromTo( 0f, 1f, 0.2f, 1f ).SetEase(Ease.OutBack);

		// プレゼントボタン
		int today = int.Parse( System.DateTime.Now.ToString("yyyyMMdd") );
		// PLAYDATE is written only in Present. So the present button shows until a present is
		// opened, and then not again until the date moves on.
		if ( SingletonMonoBehaviour<DataBaseManager>.Instance.GetData( "PLAYDATE" ) < today ) {
			// Keeps the button's layout position, moves it off-screen to y 1200, then tweens it
			// back down to that position.
			float py = button_present.transform.localPosition.y;
			button_present.transform.SetLocalPosY(1200f);

			button_present.transform.DOLocalMoveY( py, 1f, false).SetEase(Ease.OutBounce).SetDelay( 0.6f );
			image_shadow.transform.DOScale( 1f, 0.2f).SetDelay( 0.6f );
			// ボーナスボタンアニメ
			tween_bonus = button_present.transform.DOScale( 0.9f, 0.5f ).SetDelay(1.6f).SetLoops( -1, LoopType.Yoyo ); 
		} else {
			// If the present was already opened today, the button is simply deactivated.
			// tween_bonus is then never assigned.
			button_present.gameObject.SetActive( false );
		}

		button_puzzle.transform.localScale = Vector2.zero;
		button_puzzle.transform.DOScale( 1f, 0.3f).SetDelay( 0.2f );
		// ボタンアニメ
		tween_puzzle= button_puzzle.transform.DOScale( 0.96f, 0.8f ).SetDelay(0.5f).SetLoops( -1, LoopType.Yoyo );

		button_action.transform.localScale = Vector2.zero;
		button_action.transform.DOScale( 1f, 0.3f).SetDelay( 0.6f );
		// ボタンアニメ
		tween_action= button_action.transform.DOScale( 0.96f, 0.8f ).SetDelay(1.3f).SetLoops( -1, LoopType.Yoyo );

		image_line.transform.DOLocalMoveFromX( 1400f, 0.4f, 0f );

		button_twitter.transform.localScale = Vector2.zero;
		button_twitter.transform.DOScale( 1f, 0.4f).SetDelay( 0.4f );

		button_tutorial.transform.localScale = Vector2.zero;
		button_tutorial.transform.DOScale( 1f, 0.4f).SetDelay( 0.5f );

		button_review.transform.localScale = Vector2.zero;
		button_review.transform.DOScale( 1f, 0.4f).SetDelay( 0.6f );

		button_option.transform.localScale = Vector2.zero;
		button_option.transform.DOScale( 1f, 0.4f).SetDelay( 0.7f );

		yield return new WaitForSeconds( 0.2f );
	}

	/// <summary>
	/// val picks the target mode: 0 tutorial, 1 puzzle, 2 action. OnCollect reuses the same exit
	/// path with 3.
	/// </summary>
	public void OnStart(
		int val
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.4f)) {
			return;
		}
		// On the very first start, the mode is forced to 0 and the tutorial flag is saved,
		// whatever button was pressed. The switch and PlayCoroutine below still use val. For
		// example, if val is 2 on the first launch, the mode is set to 0 but the action button
		// pulses and the action exit animation plays.
		if ( SingletonMonoBehaviour<DataBaseManager>.Instance.GetData( "TUTORIAL" ) == 0 ) {
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData( "TUTORIAL", 1 );
			SingletonMonoBehaviour<CommonManager>.Instance.SetMode( 0 );
		} else {
			SingletonMonoBehaviour<CommonManager>.Instance.SetMode( val );
		}
		switch( val ) {
		case 0:
			tween_action.Kill();
			// Two yoyo loops scale up to 1.1 and back once, as a press feedback.
			button_tutorial.transform.DOScale( 1.1f, 0.15f ).SetLoops( 2, LoopType.Yoyo );
			break;
		case 1:
			tween_puzzle.Kill();
			button_puzzle.transform.DOScale( 1.1f, 0.15f ).SetLoops( 2, LoopType.Yoyo );
			break;
		case 2:
			tween_action.Kill();
			button_action.transform.DOScale( 1.1f, 0.15f ).SetLoops( 2, LoopType.Yoyo );
			break;
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_start", 0f );
		StartCoroutine(PlayCoroutine(val));
	}

	// ボタンアニメ用コルーチン
	IEnumerator PlayCoroutine(
		int val
	) {
		// Steps shared by every exit: the side buttons, title, characters, present button, shadow
		// and line all leave together.
		button_option.transform.DOScale( 0f, 0.4f );
		button_review.transform.DOScale( 0f, 0.4f );
		button_tutorial.transform.DOScale( 0f, 0.4f );
		button_twitter.transform.DOScale( 0f, 0.4f );

		image_title.transform.DOLocalMoveY( 1400f, 0.2f, false );

		group_chara1.transform.DOLocalMoveX( -1400f, 0.3f, false );
		group_chara2.transform.DOLocalMoveX( 1400f, 0.3f, false );

		tween_bonus.Kill();
		button_present.transform.DOScale( 0f, 0.2f );
		image_shadow.transform.DOScale( 0f, 0.2f );

		image_line.transform.DOLocalMoveX( 1400f, 0.3f, false );

		// Each branch shrinks the other mode buttons and delays the pressed button's shrink by 0.3
		// s, so its press pulse (0.15 s × 2) finishes first. Each branch waits 0.5 s before
		// loading the scene.
		if ( val == 0 ) {
			button_tutorial.transform.DOScale( 0f, 0.15f).SetDelay( 0.3f );
			tween_action.Kill();
			tween_puzzle.Kill();
			button_action.transform.DOScale( 0f, 0.2f );
			button_puzzle.transform.DOScale( 0f, 0.2f );
			button_collect.transform.DOScale( 0f, 0.2f );

			yield return new WaitForSeconds( 0.5f );
			SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel( "play" );
		} else if ( val == 1 ) {
			button_puzzle.transform.DOScale( 0f, 0.15f).SetDelay( 0.3f );
			tween_action.Kill();
			button_action.transform.DOScale( 0f, 0.2f );
			button_collect.transform.DOScale( 0f, 0.2f );

			yield return new WaitForSeconds( 0.5f );
			SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel( "play" );
		} else if ( val == 2 ) {
			button_action.transform.DOScale( 0f, 0.15f).SetDelay( 0.3f );
			tween_puzzle.Kill();
			button_puzzle.transform.DOScale( 0f, 0.2f );
			button_collect.transform.DOScale( 0f, 0.2f );

			yield return new WaitForSeconds( 0.5f );
			SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel( "play" );
		} else if ( val == 3 ) {
			button_collect.transform.DOScale( 0f, 0.15f).SetDelay( 0.3f );
			tween_puzzle.Kill();
			button_puzzle.transform.DOScale( 0f, 0.2f );
			tween_action.Kill();
			button_action.transform.DOScale( 0f, 0.2f );

			yield return new WaitForSeconds( 0.5f );
			// Only the collect branch loads a different scene and passes an extra 0.2f argument to
			// LoadLevel.
			SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel( "collect", 0.2f );
		}
	}

	public void OnCollect(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.4f)) {
			return;
		}
		button_collect.transform.DOScale( 1.1f, 0.15f ).SetLoops( 2, LoopType.Yoyo );

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_start", 0f );
		StartCoroutine(PlayCoroutine(3));
	}

	public void OnPresent(
	) {
		// This handler uses a longer 3f gate than the others, and MovieRewardCallback calls
		// IsButton(3f) before rerunning Present.
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(3f)) {
			return;
		}

		StartCoroutine(Present());
	}

	/// <summary>
	/// Plays the opening animation and then draws get_no. It records today's PLAYDATE, then fills
	/// and shows the result panel. The waits between steps keep the sound effects, particle prefabs
	/// and panel appearance in order.
	/// </summary>
	IEnumerator Present(
	) {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_fon", 0f );

		button_present.transform.DOLocalMoveY( -80f, 0.2f, false ).SetEase(Ease.InOutBack);
		yield return new WaitForSeconds( 0.2f );

		button_present.GetComponent<Image>().SpreadPivot0( 3f, 0.3f );
		yield return new WaitForSeconds( 0.3f );

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_bonus", 0f );

		// get_no starts at 1, and Init's title image uses sprite 0, which is never a present
		// result.
		get_no = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange( 1, CharactorManager.MAX_CHARA, -1 );
		Sprite sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite( get_no );

		// Four Bonus prefabs are instantiated under the canvas with the same sprite. The second
		// SetData argument is staggered 0, 0.4, 0.8, 1.2 across the four.
		GameObject ins = Resources.Load<GameObject>( "prefab/Bonus" );
		ins = Instantiate<GameObject>( ins );
		ins.GetComponent<ScriptBonus>().SetData( sprite, 0f );
		ins.transform.SetParent( canvas.transform, false );

		ins = Resources.Load<GameObject>( "prefab/Bonus" );
		ins = Instantiate<GameObject>( ins );
		ins.transform.SetParent( canvas.transform, false );
		ins.GetComponent<ScriptBonus>().SetData( sprite, 0.4f );

		ins = Resources.Load<GameObject>( "prefab/Bonus" );
		ins = Instantiate<GameObject>( ins );
		ins.transform.SetParent( canvas.transform, false );
		ins.GetComponent<ScriptBonus>().SetData( sprite, 0.8f );

		ins = Resources.Load<GameObject>( "prefab/Bonus" );
		ins = Instantiate<GameObject>( ins );
		ins.transform.SetParent( canvas.transform, false );
		ins.GetComponent<ScriptBonus>().SetData( sprite, 1.2f );

		int today = int.Parse( System.DateTime.Now.ToString("yyyyMMdd") );
		// Saving today here is what hides the present button on later title visits until the date
		// changes.
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData( "PLAYDATE", today );

		GameObject obj = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/FloorZoneBlue", Vector2.zero, 2f );
		obj.transform.DOScaleFromTo( 2f, 0f, 1.6f, 0f );

		yield return new WaitForSeconds( 0.6f);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_charge", 0f );
		SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/2D_Charge_01", Vector2.zero, 3f );
		yield return new WaitForSeconds( 0.8f);

		button_present.transform.DOScale( 0f, 0.2f );

		yield return new WaitForSeconds( 0.2f );

		button_present.gameObject.SetActive( false );
		image_shadow.gameObject.SetActive( false );

		yield return new WaitForSeconds( 0.2f );

		// Already owned: no NEW label. Half the time (GetRandom(1, 2)), and only if no movie was
		// offered yet in this scene and an ad is ready, the movie button is shown to allow a
		// second draw.
		if ( SingletonMonoBehaviour<CharactorManager>.Instance.IsChara(get_no) ) {
			text_present_new.text = string.Empty;

			if ( !is_double && SingletonMonoBehaviour<CommonManager>.Instance.GetRandom( 1, 2 ) ) {
				// 動画リワード
				if ( SingletonMonoBehaviour<AdfuriManager>.Instance.IsMovieReady() ) {
					is_double = true;
					text_present_movie.transform.DOScale( 0.9f, 0.5f ).SetLoops( -1, LoopType.Yoyo );
					button_present_movie.gameObject.SetActive( true );
				}
			}
		} else {
			// New character: it is added to the saved collection and the list is refreshed, so
			// later IsChara calls count it as owned.
			SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE( "voice_chara_get", 0f );
			text_present_new.text = "NEW!";
			SingletonMonoBehaviour<DataBaseManager>.Instance.AddChara(get_no);
			SingletonMonoBehaviour<CharactorManager>.Instance.UpdateCharaList();

			// The bonus light effect is switched on 0.2 s later; OnPresentClose turns it off.
			DOVirtual.DelayedCall( 0.2f, delegate {
				effect_bonus.SetActive( true );
			});
		}

		yield return new WaitForSeconds( 0.2f );

		image_present.gameObject.SetActive( true );
		// The y position is reset because OnPresentClose and the movie callback move the panel to
		// y 1920 without deactivating it. A second draw needs the panel back at 0.
		image_present.transform.SetLocalPosY( 0f );

		image_present.transform.DOScaleFromTo( 0f, 1f, 0.4f, 0f ).SetEase(Ease.OutBack);
		image_present_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite( get_no );
		image_present_chara.transform.DOLocalMoveY( 30f, 0.3f, false ).SetRelative().SetLoops( 2, LoopType.Yoyo );
		image_present_chara.transform.DoRotateLoop( 2f, 2f );

		text_present_no.text = "No." + get_no.ToString();
		text_present_name.text = SingletonMonoBehaviour<CharactorManager>.Instance.GetName( get_no );
		text_present_new.transform.DOScale( 0.9f, 0.5f ).SetLoops( -1, LoopType.Yoyo );

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_get", 0f );
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_get_new", 0f );

		yield return new WaitForSeconds( 0.1f );

		SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/2D_Sing_01", new Vector2( image_present_chara.transform.position.x, image_present_chara.transform.position.y ), 3f );

		// Set only here, at the very end of the sequence.
		is_get = true;
	}

	public void OnPresentClose(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		effect_bonus.SetActive( false );
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_back", 0f );
		// The panel is only slid out of view (y 1920), not deactivated; Present brings it back by
		// resetting the y position.
		image_present.transform.DOLocalMoveY( 1920f, 0.3f, false ).SetEase(Ease.InOutBack);
	}

	public void OnPresentMovie(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		SingletonMonoBehaviour<AdfuriManager>.Instance.playMovieReward();
	}

	/// <summary>
	/// The items are read by position: [0] the status, [1] the app ID and [2] the ad network key.
	/// Every listed status breaks out of the switch and reaches the final log. Any other status
	/// returns before it.
	/// </summary>
	void MovieRewardCallback( ArrayList vars ) {
		AdfurikunMovieRewardUtility.ADF_MovieStatus status = (AdfurikunMovieRewardUtility.ADF_MovieStatus)vars [ 0 ];
		string appID = (string)vars [ 1 ];
		string adnetworkKey = (string)vars [ 2 ];

		switch ( status ) {
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.PREPARE_FAILURE: {
				// 動画の再生準備未完了
				break;
			}
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.SHOW_SUCCESS: {
				/* そのまま放っておけば再生される */
				// 動画広告の再生が開始された
				break;
			}
		// After a full view, the panel is slid away and Present runs again for a second draw.
		// is_double is already true, so this second draw never offers another movie.
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.SHOW_FINISH: {
				// 動画広告の再生が最後まで行われた
				button_present_movie.gameObject.SetActive( false );

				image_present.transform.DOLocalMoveY( 1920f, 0.3f, false ).SetEase(Ease.InOutBack);

				SingletonMonoBehaviour<CommonManager>.Instance.IsButton( 3f );

				StartCoroutine(Present());

				break;
			}
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.SHOW_ERROR: {
				// 動画再生失敗
				break;
			}
		case AdfurikunMovieRewardUtility.ADF_MovieStatus.SHOW_SKIP: {
				// 動画再生スキップ(もしくは、解析用タグ発行失敗)
				break;
			}
		default:
			return;
		}
		Debug.Log("MovieRewardCallback");
	}

	public void OnChara(
		int val
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.4f)) {
			return;
		}
		// val 0 bounces the left character; any other value bounces the right one. The effect
		// spawns 0.5 world units above the character.
		if ( val == 0 ) {
			image_chara1.transform.DOLocalMoveY( 20f, 0.2f, false ).SetRelative().SetLoops( 2, LoopType.Yoyo );
			SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/2D_PickItem_02", new Vector2( image_chara1.transform.position.x, image_chara1.transform.position.y + 0.5f ), 3f );
		} else {
			image_chara2.transform.DOLocalMoveY( 20f, 0.2f, false ).SetRelative().SetLoops( 2, LoopType.Yoyo );
			SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab( "Prefab/2D_PickItem_02", new Vector2( image_chara2.transform.position.x, image_chara2.transform.position.y + 0.5f ), 3f );
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_get", 0f );
	}

	public void OnOption(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		// The background is dimmed to 0.4 alpha and the title group slides off to x 1400 to reveal
		// the options. OnTitle reverses both steps.
		image_alpha.DOFade( 0.4f, 0.2f );

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_button", 0f );

		group_title.transform.DOLocalMoveX( 1400f, 0.3f, false );

		// Each option image gets its own random character and pops in at 0.5, 1.0 and 1.5 s.
		image_option_chara1.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite( SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange( 1, CharactorManager.MAX_CHARA, -1 ) );
		image_option_chara1.transform.DOScaleFromTo( 0f, 1f, 0.2f, 0f ).SetDelay( 0.5f );
		image_option_chara2.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite( SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange( 1, CharactorManager.MAX_CHARA, -1 ) );
		image_option_chara2.transform.DOScaleFromTo( 0f, 1f, 0.2f, 0f ).SetDelay( 1.0f );
		image_option_chara3.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite( SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange( 1, CharactorManager.MAX_CHARA, -1 ) );
		image_option_chara3.transform.DOScaleFromTo( 0f, 1f, 0.2f, 0f ).SetDelay( 1.5f );

		// Escape in Update now returns to the title instead of quitting.
		is_option = true;
	}

	public void OnTitle(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		image_alpha.DOFade( 0f, 0.2f );
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_back", 0f );
		group_title.transform.DOLocalMoveX( 0f, 0.3f, false );
		is_option = false;
	}

	public void OnSe(
		int val
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		// val 0 is the "on" button: it saves 1, restores volume, and only then plays the click so
		// it can be heard. The "off" path saves 0 and plays no click.
		if ( val == 0 ) {
			button_se_on.GetComponent<Image>().color = new Color( 1f, 1f, 1f, 1f );
			button_se_off.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData( "SE", 1 );
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeSE( 1f );
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_button", 0f );
		} else {
			button_se_off.GetComponent<Image>().color = new Color( 1f, 1f, 1f, 1f );
			button_se_on.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData( "SE", 0 );
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeSE( 0f );
		}
	}
	public void OnBgm(
		int val
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		// Turning BGM on here restarts the title track, because the "off" path stops it rather
		// than only muting it.
		if ( val == 0 ) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_button", 0f );
			button_bgm_on.GetComponent<Image>().color = new Color( 1f, 1f, 1f, 1f );
			button_bgm_off.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData( "BGM", 1 );
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeBGM( 1f );
			SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM( "bgm_title", 0.5f );
		} else {
			button_bgm_off.GetComponent<Image>().color = new Color( 1f, 1f, 1f, 1f );
			button_bgm_on.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData( "BGM", 0 );
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeBGM( 0f );
			SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();
		}
	}

	public void OnVoice(
		int val
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		if ( val == 0 ) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_button", 0f );
			button_voice_on.GetComponent<Image>().color = new Color( 1f, 1f, 1f, 1f );
			button_voice_off.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData( "VOICE", 1 );
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeVOICE( 1f );
		} else {
			button_voice_off.GetComponent<Image>().color = new Color( 1f, 1f, 1f, 1f );
			button_voice_on.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData( "VOICE", 0 );
			SingletonMonoBehaviour<AudioManager>.Instance.ChangeVolumeVOICE( 0f );
		}
	}

	// twitter
	public void OnTwitter(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_button", 0f );
		// -3 is passed where OnTwitterGet passes get_no; the two calls differ only in that first
		// argument.
		SingletonMonoBehaviour<SocialManager>.Instance.Twitter(-3,-1,-1);
	}
	// twitter item get
	public void OnTwitterGet(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_button", 0f );
		// get_no is still -1 if no present has been drawn in this scene.
		SingletonMonoBehaviour<SocialManager>.Instance.Twitter(get_no,-1,-1);
	}
	// レビュー
	public void OnReview(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_button", 0f );
		SingletonMonoBehaviour<SocialManager>.Instance.Review();
	}
	// 開発責任者
	public void OnDeveloper(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		SingletonMonoBehaviour<SocialManager>.Instance.Developer();
	}
	// フォロー
	public void OnFollow(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		SingletonMonoBehaviour<SocialManager>.Instance.Follow();
	}
	// BGM制作
	public void OnHp(
	) {
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
			return;
		}
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_button", 0f );
		SingletonMonoBehaviour<SocialManager>.Instance.BGMTwitter();
	}
	// ネーム変更
	public void OnName(
	) {
		// This handler is not gated by IsButton. An empty field is replaced by a fixed default
		// name, shown in the field as well, before it is saved and sent to RankingManager.
		string name = text_name.text;
		if ( name == string.Empty ){
			name = "名無し";
			text_name.text = "名無し";
		}
		SingletonMonoBehaviour<DataBaseManager>.Instance.SetData( "NAME", name );
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( "se_score", 0f );
		RankingManager.Instance.ChangeName( name );
	}

	void Update () {
		// IsButton(0f) also gates Escape, so while it reports true, the back key is ignored.
		if(SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0f)) {
			return;
		}
		// Escape closes the option panel through OnTitle when it is open; from the plain title
		// screen it quits the app.
		if (Input.GetKeyUp (KeyCode.Escape)) {
			if ( is_option ) {
				OnTitle();
			} else {
				Application.Quit ();
			}
		}
	}
	#endregion
}
