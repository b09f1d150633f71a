/*
 * Hands out effect and panel objects made from Resources prefabs, kept for the whole session.
 * GetPrefab reuses an inactive instance of the same path, else instantiates a new one, then places
 * and shows it. With a time over 0 it goes back to the pool (inactive) after that time. Destroyed
 * instances are dropped and never handed out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrefabPoolManager : SingletonMonoBehaviour<PrefabPoolManager> {

	Dictionary<string, List<GameObject>> pool = new Dictionary<string, List<GameObject>>();

	// Use this for initialization
	void Awake () {
		//デッドコピー判定
		if( this != SingletonMonoBehaviour<PrefabPoolManager>.Instance ){
			Destroy( this ) ;
			return ;
		}
		
		// このオブジェクトは破棄しない
		DontDestroyOnLoad( this.gameObject ) ;
	}

	public GameObject GetPrefab( string path , Vector3 position = default(Vector3) , float time = 0 ){
		List<GameObject> list ;
		if( !pool.TryGetValue( path , out list ) ){
			list = new List<GameObject>();
			pool.Add( path , list );
		}
		//壊れたのは捨てる
		list.RemoveAll( obj => obj == null );

		GameObject ins = list.Find( obj => !obj.activeSelf );
		if( ins == null ){
			ins = Instantiate( Resources.Load<GameObject>( path ) );
			list.Add( ins );
		}
		ins.transform.position = position ;
		ins.SetActive( true );

		if( time > 0 ){
			StartCoroutine( BackToPool( ins , time ) );
		}
		return ins ;
	}

	//time秒後にプールに戻す
	IEnumerator BackToPool( GameObject ins , float time ){
		yield return new WaitForSeconds( time );
		if( ins != null ){
			ins.SetActive( false );
		}
	}
}
