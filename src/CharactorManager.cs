/*
 * Holds the character catalogue and the player's roster for the whole session. Init loads every
 * sprite and the fixed name table, SetNo and GetNo keep the current partner's number, and
 * UpdateCharaList refreshes the owned numbers from DataBaseManager. Numbers run from 1 to
 * MAX_CHARA. The partner is kept out of chara_list, so the count and ownership checks add it back.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharactorManager : SingletonMonoBehaviour<CharactorManager> {

	Sprite[] sprites ;
	private int sel_no=1 ;//怪獣No

	public const int MAX_CHARA = 110;//怪獣数

	List<string> name_list = new List<string>();

	/// <summary>
	/// Filled only by UpdateCharaList, which leaves out the number GetNo returned at that call; the
	/// list stays as it is until the next call.
	/// </summary>
	List<int> chara_list = new List<int>();//所持リスト

	// Use this for initialization
	void Awake () {
		
		Init();
		//デッドコピー判定
		if( this != SingletonMonoBehaviour<CharactorManager>.Instance ){
			Destroy( this ) ;
			return ;
		}
		
		// このオブジェクトは破棄しない
		DontDestroyOnLoad( this.gameObject ) ;
	}
	void Init(){

		sprites = Resources.LoadAll<Sprite>("Image/tohodot");
		
		// One name per number, in number order: index 0 is number 1, and the 110 entries match
		// MAX_CHARA.
		string[] names = new string[]{ 
			"霊夢", "魔理沙", "ルーミア", "大妖精", "チルノ", 
			"美鈴", "小悪魔", "パチュリー", "咲夜", "レミリア", 
			"フラン", "レティ", "橙", "アリス", "リリー", 
			"ルナサ", "メルラン", "リリカ", "妖夢", "幽々子", 
			"藍", "紫", "リグル", "ミスティア", "慧音", 
			"てゐ", "優曇華院", "永琳", "輝夜", "慧音(EX)",
			"妹紅", "妖忌", "萃香", "紫", "文", 
			"メディスン", "幽香", "小町", "映姫", "リリー", 
			"衣玖", "天子", "静葉", "穣子", "雛",
			"にとり", "椛", "文2", "早苗", "神奈子", 
			"諏訪子", "キスメ", "ヤマメ", "パルスィ", "勇儀", 
			"さとり", "燐", "空", "こいし", "ナズーリン", 
			"小傘", "一輪", "村紗", "星", "白蓮", 
			"ぬえ", "阿求", "蓮子", "メリー", "レイセン", 
			"豊姫", "依姫", "霖之助", "朱鷺子", "サニー",
			"ルナ", "スター", "霊夢2", "魔理沙2", "魅魔", 
			"幽香2", "サラ", "ルイズ", "アリス2", "ユキ", 
			"マイ", "夢子", "神綺", "オレンジ", "くるみ",
			"エリー", "幽香3", "夢月", "幻月", "エレン",
			"小兎姫", "カナ", "理香子", "ちゆり", "夢美",
			"る～こと", "イビルアイΣ", "里香", "明羅", "魔梨沙",
			"ギョク", "シン", "エリス", "コンガラ", "サリエル"
			
		};
		name_list.Clear();
		for( int i=0;i<names.Length;i++){
			name_list.Add(names[i]);
		}
	}
	//保存no
	public void SetNo( int val ){
		sel_no = val ;
	}
	public int GetNo(){
		return sel_no ;
	}

	//画像取得
	public Sprite GetSprite( int no=0 ){
		if( no == 0 ){
			no = sel_no ;
		}
		// Sprite names use a zero-based suffix, so number 1 looks up "tohodot_0"; Array.Find
		// returns null when no sprite matches.
		return System.Array.Find(sprites, (sprite) => sprite.name.Equals("tohodot_" + (no-1).ToString()));
	}
	//名前取得
	public string GetName( int no ){
		return name_list[no-1] ;
	}


	public void UpdateCharaList(){
		SingletonMonoBehaviour<DataBaseManager>.Instance.GetCharaList( chara_list );
	}
	public int GetRandomCharaNo(){
		return chara_list[Random.Range(0,chara_list.Count)] ;
	}

	public int GetCharaCount(){
		// The partner is left out of chara_list, so one is added back: owning 1, 2 and 5 with
		// partner 2 gives the list {1, 5} and a count of 3.
		return chara_list.Count + 1;//自分を足す
	}
	//図鑑用
	public bool IsChara(int val){
		if( val == sel_no )
			return true ;
		return chara_list.Contains(val);
	}
}
