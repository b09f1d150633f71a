/*
 * Builds the collection grid and lets the player change partner by tapping an owned character.
 * Init makes one cell per number and names each cell by its number. Update reads the number back
 * from the tapped collider's name, and finds the old partner's cell by that name. A tap must pass
 * the swipe, screen-area, tag and ownership checks. The database, CharactorManager and both
 * selection markers then change together.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CollectGUI : MonoBehaviour {
	GameObject charactor_prefab;
	GameObject content;
	GameObject image_chara;
	Vector2 tap_point ;
	Vector2 cur_tap_point ;
	Text text_comp;

	// Use this for initialization
	void Start () {
		Init();
	}
	void Init(){

		text_comp = GameObject.Find("TextComp").GetComponent<Text>();
		// Shows owned over total, for example "3/110" when GetCharaCount returns 3.
		text_comp.text = ( SingletonMonoBehaviour<CharactorManager>.Instance.GetCharaCount() ).ToString() +"/"+ CharactorManager.MAX_CHARA ;
		content = GameObject.Find("Content");

		charactor_prefab = Resources.Load<GameObject>("Prefab/Collect");

		GameObject prefab;

		for(int i=0;i<CharactorManager.MAX_CHARA;i++){
			prefab = Instantiate(charactor_prefab);
			prefab.name = (i+1).ToString();
			prefab.GetComponent<RectTransform>().SetParent( content.transform ,false );
			prefab.transform.FindChild("ImageChara").GetComponent<Image>().sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(i+1) ;
			//名前
			if( SingletonMonoBehaviour<CharactorManager>.Instance.GetNo() == i+1 ||
				SingletonMonoBehaviour<CharactorManager>.Instance.IsChara(i+1) ){
				prefab.transform.FindChild("TextName").GetComponent<Text>().text = SingletonMonoBehaviour<CharactorManager>.Instance.GetName(i+1) ;
			}else{
				prefab.transform.FindChild("ImageChara").GetComponent<Image>().color = new Color(0f,0f,0f,0.5f);
				prefab.transform.FindChild("TextName").GetComponent<Text>().text = "????" ;
				prefab.transform.FindChild("ImageShadow").gameObject.SetActive(false);
			}
			prefab.transform.FindChild("TextNo").GetComponent<Text>().text = "No." + (i+1).ToString();
			//せんたく
			if( SingletonMonoBehaviour<CharactorManager>.Instance.GetNo() == i+1 ){
			}else{
				prefab.transform.FindChild("ImageSelect").gameObject.SetActive(false);
			}

		}
		//スクロールさせて見やすく
		GameObject.Find("ScrollView").GetComponent<ScrollRect>().verticalNormalizedPosition= 1 ;
	}
	public void OnTitle(){
		// IsButton returns true while an earlier press's lock is still running; otherwise it
		// starts a 0.2 s lock and this press goes ahead.
		if( SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f) )
			return ;
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_back",0);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("title",0.2f);
	}
	public void OnTwitter(){
		SingletonMonoBehaviour<SocialManager>.Instance.Twitter( -2, -1, -1 );
	}

	// Update is called once per frame
	void Update () {

		//スワイプ出来るようにタッチを判定
		if( Input.touchCount == 0 )
			return ;

		if( Input.GetTouch(0).phase == TouchPhase.Began ){
			tap_point = Input.GetTouch(0).position;
		}
		
		if( Input.GetTouch(0).phase == TouchPhase.Ended ){
			// A touch that moved 10 pixels or more on either axis counts as a scroll: from (100,
			// 200) to (104, 215) the y change of 15 rejects it. An end point at or above 3.2/4 of
			// the screen height is also dropped, which is y ≥ 1536 on a 1920-pixel screen.
			Vector2 tap_position = Input.GetTouch(0).position;
			//タップは認めない
			if( Mathf.Abs(tap_point.x - tap_position.x )>=10f || Mathf.Abs(tap_point.y - tap_position.y )>=10f  )
				return ;

			//	スクロールバー
			if( tap_position.y >= Screen.height *3.2/4 )
				return ;

			Collider2D col = SingletonMonoBehaviour<CommonManager>.Instance.getTouchCollider2D(tap_position.x,tap_position.y);
			if( col==null ){
				Debug.Log("null");
			}else{
				// Any collider tagged Player must be named with a plain number, or int.Parse
				// throws.
				if( col.tag=="Player" ){

					int val = int.Parse(col.name) ;

					//安物の愛
					if( SingletonMonoBehaviour<CharactorManager>.Instance.GetNo()==val )
						return;
					//なかったら駄目
					if( !SingletonMonoBehaviour<CharactorManager>.Instance.IsChara(val) )
						return;

					//リセット
					SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("NO",val);
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_get",0);
					// Must run before SetNo: GetNo still returns the old partner here, and that
					// partner's cell is found by name to clear its marker.
					GameObject.Find(SingletonMonoBehaviour<CharactorManager>.Instance.GetNo().ToString()).transform.FindChild("ImageSelect").gameObject.SetActive(false);
					//おきかえ
					SingletonMonoBehaviour<CharactorManager>.Instance.SetNo(val);
					SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("NO",val);
					// Called after SetNo because GetCharaList leaves out whatever GetNo returns,
					// so the old partner rejoins chara_list and the new one drops out.
					SingletonMonoBehaviour<CharactorManager>.Instance.UpdateCharaList();
					// Moves 20 units up relative to where it is, and two yoyo loops bring it back,
					// 0.2 s each way.
					col.transform.FindChild("ImageChara").GetComponent<Image>().transform
						.DOLocalMoveY(20f,0.2f).SetRelative().SetLoops(2,LoopType.Yoyo);

					//エフェクト
					SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/2D_PickItem_02",
						 ( Vector2 )col.transform.position + new Vector2( 0f , 0.5f )					

						,3f);

					col.transform.FindChild("ImageSelect").gameObject.SetActive(true);
					return ;
				}else{
					Debug.Log("other");
				}
			}
		}

	}
}
