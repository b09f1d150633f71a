/*
 * Shared helpers kept for the whole session: random picks, colour conversion, touch hit-testing, a
 * press lock and wait coroutines. The press lock is one countdown in is_button. IsButton starts
 * it, NotButton clears it and Update runs it down each frame. While it runs, IsButton reports busy
 * and Escape is ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CommonManager : SingletonMonoBehaviour<CommonManager> {

	private int mode=1 ;

	private int score ;//得点のマシ
	private int present ;//取ったアイテム
	float is_button ;//ボタンを押せるか

	bool is_input_ok ;//入力だめ

	// Use this for initialization
	void Awake () {
		
		Init();
		//デッドコピー判定
		if( this != SingletonMonoBehaviour<CommonManager>.Instance ){
			Destroy( this ) ;
			return ;
		}
		
		// このオブジェクトは破棄しない
		DontDestroyOnLoad( this.gameObject ) ;
	}
	void Init(){
		score=0;
		present=0;
	}
	public void SetScore( int val ){
		score = val ;
	}
	public int GetScore(){
		return score ;
	}
	public void SetPresent( int val ){
		present = val ;
	}
	public int GetPresent(){
		return present ;
	}

	public void SetMode( int val ){
		mode = val ;
	}
	public int GetMode(){
		return mode ;
	}

	//確率
	public bool GetRandom( int num , int all ){
		// Random.Range(0, all) gives 0 to all-1, so this is true for num of all outcomes:
		// GetRandom(3, 10) wins on 0, 1 or 2, a 30% chance.
		if( Random.Range ( 0,all ) <= num-1  ){
			return true;
		}
		return false;
	}
	//範囲だけど予定外は除く
	public int GetRandomRange( int start , int end ,int not = -1 ){
		int num = start ;
		//重複判定
		if( start <= not && not <= end ){
			num = Random.Range (start, end);
			if( num >= not )
				num+=1;
		}else{
			num = Random.Range (start, end+1);
		}
		return num;
	}


	//ステージカラー
	public Color GetModeColor(int val){
		Color col = Color.white ;
		if( val == 1 ){
			col = GetColor( 255, 255, 128, 1 );
		}else if( val == 2 ){
			col = GetColor( 255, 160, 160, 1 );
		}else if( val == 0 ){
			col = GetColor( 170, 220, 255, 1 );
		}
		return col ;
	}
	//カラー取得
	public Color GetColor(int r,int g,int b,int a=1){
		// Colour channels are scaled down from 0–255, but a is used as given on the 0–1 scale.
		Color col = new Color( r/255.0f,g/255.0f,b/255.0f,a );
		return col;
	}
	//タッチした場所
	public Collider2D getTouchCollider2D(float touch_x, float touch_y)
	{
	    Vector2 touchPos = Camera.main.ScreenToWorldPoint(new Vector2(touch_x, touch_y));
	    
	    return Physics2D.OverlapPoint(touchPos);
	}


	//子ども殺す
	public void DestroyChildObject( Transform parent_trans ){
		// Destroy takes effect after the frame's update, so childCount stays the same through the
		// loop and every child is reached.
		for(int i=0;i<parent_trans.childCount;i++ ){
			Destroy( parent_trans.GetChild(i).gameObject );
		}
	}

	//ボタンを指定秒に1回に限定(タイトルに戻るは除く）
	public bool IsButton( float val=0 ){
		// True means busy and the caller should skip its action; false starts a lock of val
		// seconds, and the default of 0 starts none.
		if( is_button > 0 ){
			return true ;
		}
		is_button = val ;
		return false ;
	}
	//戻るを厳しくする
	public void NotButton(){
		is_button = 0 ;
	}

	//番号入力が終わるまで
	public IEnumerator WaitInputOk() {
		while( is_input_ok == false ){
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		// Cleared after the pause, so the next wait blocks until InputOk is called again.
		is_input_ok = false ;

		yield break;
	}
	public void InputOk(){
		is_input_ok = true ;
	}

	//タップするまで
	public IEnumerator WaitTap() {
		while( Input.GetMouseButtonDown(0) == false ){
			yield return null;
		}
		yield break;
	}



	void Update(){

		//タイトルに戻るボタン無効時間
		if( is_button > 0 ){
			is_button -= Time.deltaTime ;
			if( is_button < 0 )
				is_button = 0 ;
		}else{
			//Androidの戻るボタン
			if (Input.GetKey(KeyCode.Escape))
			{
				if( Application.loadedLevelName == "title" ){
				}else{
					// GetKey stays true while the key is held, so the one-second lock stops this
					// from loading the title scene every frame.
					is_button = 1f ;
					SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("title",0.2f);
				}
			}
		}

		//	タップのエフェクト
		for( int i=0;i<Input.touchCount;i++ ){
			if( Input.touches[i].phase == TouchPhase.Began ){
				Vector3 tap_pos = Camera.main.ScreenToWorldPoint(Input.touches[i].position) ;
				SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/SoftFightAction",
					new Vector3( tap_pos.x, tap_pos.y ,0)					
				,2f);
			}
		}
	}
}
