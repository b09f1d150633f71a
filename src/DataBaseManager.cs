/*
 * Reads and writes saved progress through SQL strings on "line.db". Settings and scores live in
 * Main, which is treated as one row: the updates have no WHERE clause and the getters read only
 * row 0. Owned characters are rows of Charactor keyed by NO.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DataBaseManager : SingletonMonoBehaviour<DataBaseManager> {

	private SqliteDatabase sqlDB;

	// Use this for initialization
	void Awake () {
		Debug.Log("databasemanger_awake");
		//デッドコピー判定
		if( this != SingletonMonoBehaviour<DataBaseManager>.Instance ){
			Destroy( this ) ;
			return ;
		}
		// このオブジェクトは破棄しない
		DontDestroyOnLoad( this.gameObject ) ;
		
		// データベースを開く
		sqlDB = new SqliteDatabase("line.db");	
	}
	//DB更新
	public void SetData( string field , int val ){
		// field goes into the statement as a column name, so it must be a real column of Main.
		string query = "update Main set "+field+" = " + val ;
		sqlDB.ExecuteQuery(query);
	}
	//DB更新
	public void SetData( string field , string val ){
		// A null value becomes empty, and single quotes are doubled so the value stays one SQL
		// literal: it's becomes 'it''s'.
		string query = "update Main set "+field+" = '" + (val ?? string.Empty).Replace("'", "''") + "'" ;
		sqlDB.ExecuteQuery(query);
	}
	//DB更新
	public void SetData( string field , DateTime val ){
		// Written with DateTime's default ToString, so the text follows the current culture's
		// format.
		string query = "update Main set "+field+" = '" + val + "'" ;
		sqlDB.ExecuteQuery(query);
	}

	//DBから情報を取得
	public int GetData( string field ){
		// データベースからデータを取得
		string query = "select "+field+" from Main";
		DataTable dataTable = sqlDB.ExecuteQuery(query);
		// An empty result throws on Rows[0], and a missing column gives null, which throws when
		// unboxed to Int32.
		return ((Int32)dataTable.Rows[0][field]);
	}
	//戻りが文字列
	public string GetString( string field ){
		string query = "select "+field+" from Main";
		DataTable dataTable = sqlDB.ExecuteQuery(query);

		// A missing column gives null here, since casting null to String is allowed.
		return ((String)dataTable.Rows[0][field]);
	}

	//怪獣追加
	public void AddChara( int no ){
		string query = "insert into Charactor values( " + no.ToString() + ",0,0,0,0 )";
		sqlDB.ExecuteQuery(query);
	}


	//かいじゅうリスト
	public void GetCharaList( List<int> list ){
		list.Clear();
		string query = "select NO from Charactor where no !=" + SingletonMonoBehaviour<CharactorManager>.Instance.GetNo().ToString() ;
		DataTable dataTable = sqlDB.ExecuteQuery(query);

		for( int i=0;i<dataTable.Rows.Count ;i++ ){
			int no = ((Int32)dataTable.Rows[i]["NO"]) ;

			list.Add( no );
		}
	}



	//初期化
	public void Reset(){
		SetData( "SE",1 );
		SetData( "BGM",1 );
		SetData( "VOICE",1 );

		SetData( "NAME",string.Empty );
		SetData( "NO",1 );

		SetData( "BEST_ACTION",0 );
		SetData( "RANK_ACTION",0 );
		SetData( "ID_ACTION",string.Empty );
		SetData( "BEST_PUZZLE",0 );
		SetData( "RANK_PUZZLE",0 );
		SetData( "ID_PUZZLE",string.Empty );

		SetData( "PLAYCOUNT",0 );
		SetData( "REVIEW",0 );
		SetData( "PLAYDATE",20000101 );
		SetData( "TUTORIAL",0 );

		//最初の2体以外を削除
		string query = "Delete From Charactor where no != 1 and no != 2" ;
		// Only characters 1 and 2 are kept; CharactorManager's cached number and list are left as
		// they were.
		sqlDB.ExecuteQuery(query);
	}
}
