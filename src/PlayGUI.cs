/*
 * Runs the play screen of a column-stacking number game: five columns of panels are fed from the
 * top, and the player catches the bottom panel of a column and shoots it back into any column,
 * where matching values merge in chains. Init looks up the scene objects and starts
 * ReadyCoroutine, which animates the board in, seeds two panels per column and only then sets the
 * state to TYPE_PLAY so that Update starts reading touches. Each tap moves the player to a column
 * and alternates between catchBlock and shotBlock; shotBlock starts comboBlock, which keeps
 * merging while run_line still points at the shot panel. readyBlock and addBlock prepare and drop
 * new panels: after every shot in PUZZLE mode, and on a timer in ACTION mode. A column holding
 * more than MAX_ROW panels triggers GameOver, which scores the leftover panels, saves the result
 * and loads the result scene, while TUTORIAL mode scripts the same calls through
 * TutorialCoroutine, stepped by tutorial_no.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// プレイ画面管理スクリプト.
/// </summary>
public class PlayGUI : MonoBehaviour
{
	// 最大行
	private const int MAX_ROW = 5;
	// 最大列
	private const int MAX_COL = 5;
	// モードタイプ
	public const int TYPE_TUTORIAL = 0;
	/// <summary>
	/// Compared against the value returned by CommonManager.GetMode in Init and at every
	/// mode-dependent branch below.
	/// </summary>
	public const int TYPE_PUZZLE = 1;
	public const int TYPE_ACTION = 2;
	// 行動しないとき
	private const float ACTION_NONE = 1.2f;

	// ゲームタイプ
	private enum eGameType
	{
		/// <summary>
		/// READY lasts until ReadyCoroutine ends; Update does nothing unless the state is PLAY;
		/// STOP is set while the pause group is shown; GAMEOVER stops GameOver from running twice
		/// and ends the tutorial's automatic loop.
		/// </summary>
		TYPE_NONE,
		TYPE_READY,
		TYPE_PLAY,
		TYPE_STOP,
		TYPE_GAMEOVER,
	}

	// ゲームタイプ
	private eGameType type = eGameType.TYPE_READY;
	// モードタイプ
	private int mode_type;
	// パネル一時領域
	private int cur_line;
	/// <summary>
	/// Column that next_block will drop into when addBlock runs; set only by readyBlock.
	/// </summary>
	private int next_line;
	/// <summary>
	/// Panel currently held under the player after catchBlock; shotBlock sets it back to null.
	/// </summary>
	private GameObject cur_block;
	/// <summary>
	/// Panel waiting above the grid at 0.8 scale until addBlock inserts it; null right after
	/// insertion.
	/// </summary>
	private GameObject next_block;
	// プレイヤー
	private Image image_player;
	private Image image_stop_player;
	private Image group_player;

	/// <summary>
	/// World y of the player sprite, taken in Init; JumpPlayer resets to it before every hop so
	/// relative jump tweens never drift.
	/// </summary>
	private float player_default_y;


	// 項目
	private GameObject canvas;
	private GameObject group_stop;
	private GameObject group_tutorial;
	private Text text_score;
	private Text text_mode;
	private Text text_get;
	private Text text_move;
	private Image image_mode;
	private Image image_tama;
	private Image image_score;
	private Image image_cutin;
	private Image image_cutin_chara;

	// 摘んでいるかどうか
	private Tween tween_catch;
	private Tween tween_player_jump;
	private Tween tween_line;
	private Tween tween_block;
	/// <summary>
	/// True while a panel is held, so the next tap shoots instead of catching.
	/// </summary>
	private bool is_catch;
	/// <summary>
	/// While true, Update skips all touch handling, including the Tutorial call at the end.
	/// </summary>
	private bool is_tutorial;

	// パネル
	private GameObject[] run_line = new GameObject[MAX_ROW];
	/// <summary>
	/// run_line (above) holds, per column, the panel just shot that is still chaining, or null when
	/// the column is idle. action_line holds the seconds left before ACTION mode may drop a new
	/// panel into that column.
	/// </summary>
	private float[] action_line = new float[MAX_ROW];
	/// <summary>
	/// Index 0 of each list is the top row, and the last index is the panel nearest the player.
	/// Eight lists are allocated, but Init creates and every loop uses only the first MAX_ROW.
	/// </summary>
	private List<GameObject>[] block_list = new List<GameObject>[8];
	/// <summary>
	/// Panels hidden by OnStop, so that OnPlay can show the same objects again.
	/// </summary>
	private List<GameObject> panel_list = new List<GameObject>();

	private int score;
	/// <summary>
	/// True while an orb panel (value -1) has been generated and not yet caught, which keeps
	/// readyBlock from making a second one.
	/// </summary>
	private bool is_tama;
	/// <summary>
	/// Orb count shown as a percentage; AddTama adds 5 per orb, and readyBlock stops making orbs
	/// once it reaches 100.
	/// </summary>
	private int tama;
	/// <summary>
	/// Highest panel value seen so far; it limits the values readyBlock can roll and shortens the
	/// ACTION drop interval.
	/// </summary>
	private int max_value;
	/// <summary>
	/// Last computed interval between ACTION-mode drops; Update recomputes it every time add_time
	/// runs out.
	/// </summary>
	private float add_limit_time;
	/// <summary>
	/// Countdown in seconds to the next ACTION-mode drop.
	/// </summary>
	private float add_time;

	/// <summary>
	/// Tutorial step. TutorialCoroutine handles steps 0-3, 7 and 8; comboBlock handles steps 4, 5
	/// and 6 during the scripted chain.
	/// </summary>
	private int tutorial_no;
	private Image image_tutorial;
	private Image image_tutorial_player;
	private Image image_tutorial_skip;

	/// <summary>
	/// 名前.
	/// </summary>	
	private Image image_name;

	/// <summary>
	/// スコア加算.
	/// </summary>
	private GameObject text_score_up;

	// ラインとグループ
	private Image[] image_line = new Image[MAX_ROW];
	/// <summary>
	/// X boundaries between neighbouring columns; Update compares a touch's world x against them to
	/// pick a column.
	/// </summary>
	private float[] line_x = new float[MAX_ROW];


	private Text text_tutorial;

	/// <summary>
	/// 開始.
	/// </summary>
	private void Start()
	{
		// Init must run before the first Update reads mode_type and the scene references.
		Init();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Init()
	{
		// バナー広告を非表示
		SingletonMonoBehaviour<AdmobManager>.Instance.HideBannerAd();

		// Hides the banner, resets tween handles, looks up every scene object by name and fills
		// the per-column arrays. It ends by starting ReadyCoroutine; play input stays disabled
		// until that coroutine sets TYPE_PLAY.
		tween_catch = null;
		tween_player_jump = null;

		max_value = 1;
		add_limit_time = 1.5f;
		add_time = add_limit_time;

		canvas = GameObject.Find("Canvas");

		text_score = GameObject.Find("TextScore").GetComponent<Text>();
		text_score.text = "0";
		text_mode = GameObject.Find("TextMode").GetComponent<Text>();
		text_get = GameObject.Find("TextGet").GetComponent<Text>();
		text_get.text = "0%";
		text_move = GameObject.Find("TextMove").GetComponent<Text> ();

		image_mode = GameObject.Find("ImageMode").GetComponent<Image>();
		// The three top bars are parked at local y 1400, off screen, and ReadyCoroutine later
		// slides them down to 930.
		image_mode.transform.SetLocalPosY(1400);

		image_tama = GameObject.Find("ImageTama").GetComponent<Image>();
		image_tama.transform.SetLocalPosY(1400);

		image_score = GameObject.Find("ImageScore").GetComponent<Image>();
		image_score.transform.SetLocalPosY(1400);

		// Any value other than the three mode constants leaves the mode text and colour unchanged.
		mode_type = SingletonMonoBehaviour<CommonManager>.Instance.GetMode();

		switch (mode_type)
		{
		case TYPE_PUZZLE:
			text_mode.text = "PUZZLE";
			image_mode.color = SingletonMonoBehaviour<CommonManager>.Instance.GetModeColor(mode_type);
			break;
		case TYPE_ACTION:
			text_mode.text = "ACTION";
			image_mode.color = SingletonMonoBehaviour<CommonManager>.Instance.GetModeColor(mode_type);
			break;
		case TYPE_TUTORIAL:
			text_mode.text = "TUTORIAL";
			image_mode.color = SingletonMonoBehaviour<CommonManager>.Instance.GetModeColor(mode_type);
			break;
		}

		// Spawns the player above the middle column: getX(2) = 0, and getY(6) + 70 = -1296 + 570 +
		// 70 = -656, one row below the catch position getY(5).
		group_player = Instantiate(Resources.Load<GameObject>("Prefab/Player"),
			new Vector3(getX(2), getY(MAX_ROW + 1) + 70, 0)
			, Quaternion.identity)
			.GetComponent<Image>();
		
		image_player = group_player.transform.FindChild("ImagePlayer").GetComponent<Image>();
		image_player.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(0);

		image_stop_player = GameObject.Find("ImageStopPlayer").GetComponent<Image>();
		image_stop_player.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(0);

		image_stop_player.transform.DoRotateLoop(2, 2);

		group_player.transform.SetParent(canvas.transform, false);

		// Read after reparenting to the canvas, so the stored value is the final world y.
		player_default_y = image_player.transform.position.y;

		group_stop = GameObject.Find("GroupStop");
		group_stop.SetActive(false);

		image_tutorial = GameObject.Find("ImageTutorial").GetComponent<Image>();
		image_tutorial_player = GameObject.Find("ImageTutorialPlayer").GetComponent<Image>();
		image_tutorial_player.transform.DoRotateLoop(2, 2);
		image_tutorial_skip = GameObject.Find("ImageTutorialSkip").GetComponent<Image>();

		image_tutorial_skip.transform
			.DOLocalMoveY(15, 0.4f)
			.SetRelative(true)
			.SetLoops(-1, LoopType.Yoyo);

		// The skip arrow starts transparent; WaitTapText fades it in and out around each caption.
		image_tutorial_skip.color = new Color(1, 1, 1, 0);


		text_tutorial = GameObject.Find("TextTutorial").GetComponent<Text>();
		text_tutorial.text = string.Empty;

		group_tutorial = GameObject.Find("GroupTutorial");
		group_tutorial.SetActive(false);

		image_name = GameObject.Find("ImageName").GetComponent<Image>();
		image_name.gameObject.SetActive(false);

		image_cutin = GameObject.Find("ImageCutin").GetComponent<Image>();
		image_cutin_chara = GameObject.Find("ImageCutinChara").GetComponent<Image>();
		image_cutin_chara.sprite = SingletonMonoBehaviour<CharactorManager>.Instance.GetSprite(0);
		image_cutin.gameObject.SetActive(false);

		text_score_up = GameObject.Find("TextScoreUp");
		text_score_up.SetActive(false);

		// ラインとグループ
		for (int line = 0; line < MAX_ROW; ++line)
		{
			image_line[line] = GameObject.Find("ImageLine" + (line + 1)).GetComponent<Image>();
		}
		float size = (image_line[1].transform.position.x - image_line[0].transform.position.x) / 2;

		for (int line = 0; line < MAX_ROW - 1; ++line)
		{
			// With evenly spaced lines at x 0, 2, 4, 6, 8, the boundaries become 1, 3, 5, 7: the
			// midpoints between neighbouring columns.
			line_x[line] = image_line[line + 1].transform.position.x - size;
		}

		for (int i = 0; i < MAX_ROW; ++i)
		{
			// Only the first MAX_ROW entries get lists; the rest of the array stays null.
			block_list[i] = new List<GameObject>();
		}

		for (int i = 0; i < run_line.Length; ++i)
		{
			run_line[i] = null;
		}

		for (int i = 0; i < action_line.Length; ++i)
		{
			action_line[i] = 0;
		}

		is_catch = false;
		is_tutorial = false;


		// BGMを再生
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("bgm_play", 0.5f);

		// Play input waits for this coroutine to finish.
		StartCoroutine(ReadyCoroutine());
	}

	/// <summary>
	/// 準備コルーチン.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator ReadyCoroutine()
	{
		// Outside the tutorial, a cut-in slides in from x 1800, drifts left, then fades and leaves
		// to -1800, and destroys itself when the last move completes.
		if (mode_type != TYPE_TUTORIAL)
		{
			// READY再生
			SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_ready", 0);

			image_cutin.gameObject.SetActive(true);

			image_cutin.GetComponent<CanvasGroup>().alpha = 0;
			image_cutin.GetComponent<CanvasGroup>().DOFade(1, 0.8f);
			
			image_cutin.transform.SetLocalPosX(1800);
			image_cutin.transform.DOLocalMoveX(80, 0.2f);
			image_cutin.GetComponent<CanvasGroup>().DOFade(0, 0.2f).SetDelay(1.5f);
			image_cutin.transform.DOLocalMoveX(-30, 1.5f).SetDelay(0.2f).SetEase(Ease.Linear);
			image_cutin.transform.DOLocalMoveX(-1800, 0.2f).SetDelay(1.5f).OnComplete(()=> { 
				Destroy(image_cutin.gameObject);
			});
		}

		// 全シャドーを縮小
		for (int i = 0; i < MAX_ROW * MAX_COL; ++i)
		{
			// Expects 25 scene objects named "Shadow (0)" to "Shadow (24)", one per cell; a
			// missing one throws here.
			GameObject shadow = GameObject.Find("Shadow ("+i+")");

			shadow.transform.localScale = Vector2.zero;
		}

		// プレイヤーを退場
		group_player.transform.SetLocalPosX(-1400);

		// 全シャドーを展開
		for (int i = 0; i < MAX_ROW * MAX_COL; ++i)
		{
			GameObject shadow = GameObject.Find("Shadow ("+i+")");

			// i / MAX_ROW is integer division, so cells 0-4 start at once, 5-9 after 0.1 s, and so
			// on up to 20-24 after 0.4 s, revealing the grid row by row.
			shadow.transform
				.DOScale(1, 0.3f)
				.SetDelay(0.1f * (i / MAX_ROW));
		}

		// バー登場
		int base_y = 930;
		// Bars arrive one after another, 0.1 s apart.
		image_mode.transform.DOLocalMoveY(base_y, 0.2f);

		image_tama = GameObject.Find("ImageTama").GetComponent<Image>();
		image_tama.transform.DOLocalMoveY(base_y, 0.2f).SetDelay(0.1f);

		image_score = GameObject.Find("ImageScore").GetComponent<Image>();
		image_score.transform.DOLocalMoveY(base_y, 0.2f).SetDelay(0.2f);


		// プレイヤー登場
		group_player.transform.DOMove(new Vector2(0, player_default_y), 0.2f);
		image_player.transform
			.DOLocalMoveY(60, 0.1f)
			.SetRelative(true).SetLoops(2, LoopType.Yoyo);

		// The tutorial skips the 1.5 s READY pause.
		if (mode_type != TYPE_TUTORIAL)
		{
			// 次へ
			yield return new WaitForSeconds(1.5f);
		}

		// Two passes of addLine give every column two panels before play starts.
		addLine();
		addLine();

		if (mode_type != TYPE_TUTORIAL)
		{
			// GO再生
			SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_go", 0);

			SingletonMonoBehaviour<PrefabPoolManager>.Instance.
			GetPrefab("Prefab/StarBurst", Vector2.zero, 3);

		} else
		{
			// チュートリアル
			Tutorial();
		}

		// ゲーム開始待ち
		yield return new WaitForSeconds(0.2f);

		// 最大値チェック
		for (int col = 0;col < MAX_ROW; ++col)
		{
			// Seeds max_value from the opening panels so readyBlock's value rolls and the ACTION
			// interval take them into account.
			for (int row = 0; row < block_list[col].Count; ++row)
			{
				if (max_value < block_list[col][row].GetComponent<ScriptPanel>().GetValue())
				{
					max_value = block_list[col][row].GetComponent<ScriptPanel>().GetValue();
				}
			}
		}

		// 次のブロックを準備
		if (mode_type != TYPE_TUTORIAL)
		{
			// Outside the tutorial, prepares the first next_block; the tutorial prepares its own
			// panels in its steps.
			readyBlock();
		}


		// プレイ中に変更
		type = eGameType.TYPE_PLAY;
	}

	/// <summary>
	/// スコアを加算.
	/// </summary>
	/// <param name="val">Score.</param>
	void AddScore(int val, bool fast = false)
	{
		// Runs as a coroutine so the "+N" popup and the total update land 0.6 s later, after the
		// merge animation.
		StartCoroutine(AddScoreCoroutine(val, fast));
	}

	/// <summary>
	/// AddScoreCoroutine.
	/// </summary>
	/// <returns>The score coroutine.</returns>
	/// <param name="val">Score.</param>
	IEnumerator AddScoreCoroutine(int val, bool fast)
	{
		// With fast set, the field score changes at once, before the delay; GameOver relies on
		// this to compare the final total right away.
		if (fast)
		{
			score += val;
		}

		yield return new WaitForSeconds(0.6f);

		// スコア更新
		GameObject ins = Instantiate(text_score_up, text_score.transform.localPosition, Quaternion.identity);
		ins.transform.SetParent(canvas.transform, false);
		ins.transform.position = new Vector2(text_score.transform.position.x - 0.3f, text_score.transform.position.y);
		ins.SetActive(true);

		Text txt = ins.GetComponent<Text>();
		txt.text = "+" + val;
		txt.MoveUp(1);

		Destroy(ins, 1f);

		// Without fast, the points are added only when the popup appears.
		if (!fast)
		{
			score += val;
		}

		text_score.text = score.ToString();

		image_score.Spread(1.5f, 0.5f);

		// 加算SE
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_score", 0);
	}

	/// <summary>
	/// ブロックの追加.
	/// </summary>
	private void addLine()
	{
		// Drops one panel into every column that still has room; full columns are skipped.
		for (int col = 0; col < MAX_ROW; ++col)
		{
			if (block_list[col].Count < MAX_ROW)
			{
				readyBlock(col);
				addBlock();
			}
		}
	}

	private void addBlock()
	{
		// Inserts next_block at the top of next_line, pushing the column toward the player.
		// readyBlock must have set next_block before this call.
		next_block.transform.DOScale(1, 0.2f);
		next_block.transform.localPosition = new Vector3(getX(next_line), getY(-1), 0);
		// Index 0 is the top, so the panels already in the column shift one index toward the
		// player.
		block_list[next_line].Insert(0, next_block);

		next_block = null;

		// 移動が発生する場所
		for (int row = 0; row < block_list[next_line].Count; ++row)
		{
			// Every panel in the column tweens to the y of its new index; row r sits at getY(r).
			block_list[next_line][row].transform.DOLocalMove(new Vector3(getX(next_line), getY(row)), 0.2f);
		}


		// 打ち出し中でないならゲームオーバーチェック
		if (run_line[next_line] == null)
		{
			// ブロックが五段目に達しているかどうか
			CheckGameOver(next_line);
		}

	}

	/// <summary>
	/// ブロックの場所を準備.
	/// </summary>
	private void readyBlock(int line = -1)
	{
		// 新規ブロック行決定
		int next_line = -1;

		// Chooses a column and a value for the next panel. When every column other than cur_line
		// is full, it falls back to cur_line. With line = -1 it tries random columns; otherwise it
		// uses the given column.
		int loop = 0;

		// Stays true only when every column except cur_line already holds MAX_ROW panels.
		bool is_selected_line = true;
		bool is_full = true;

		// 現在行以外にブロックがあるかどうか
		for (int i = 0; i < MAX_ROW; ++i)
		{
			// The player's own column is left out of this check.
			if (i == cur_line)
			{
				continue;
			}

			if (block_list[i].Count < MAX_ROW)
			{
				is_selected_line = false;
				break;
			}
		}

		// ACTION時
		if (mode_type == TYPE_ACTION)
		{
			// 空きがあるかどうか
			for (int i = 0; i < MAX_ROW; ++i)
			{
				// In ACTION mode, is_full stays true when no column is both below MAX_ROW and past
				// its cooldown; in other modes it is never cleared or read.
				if (block_list[i].Count < MAX_ROW && action_line[i] <= 0)
				{
					is_full = false;
					break;
				}
			}
		}

		if (is_selected_line)
		{
			// cur_line is used even when it is full itself.
			next_line = cur_line;
		} else if (line == -1)
		{
			while (true)
			{
				// Gives up after 1000 random tries and keeps the last rolled column even if it
				// failed the filter.
				++loop;
				if (loop > 1000)
				{
					Debug.Log("add_block_loop");
					break;
				}

				// ランダムで行を選定
				next_line = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, 4);

				// PUZZLE and TUTORIAL accept a column that is not mid-chain and not full. ACTION
				// accepts a column whose cooldown has expired and that is not full, or, when
				// is_full says every open column is cooling down, any column that is not full.
				if (mode_type == TYPE_PUZZLE || mode_type == TYPE_TUTORIAL)
				{
					// ランダムで現在行以外の場合
					if (run_line [next_line] == null && block_list [next_line].Count < MAX_ROW)
					{
						break;
					}
				} else if (mode_type == TYPE_ACTION)
				{
					// 打ち出し待機時間を経過していて、それが最大行数でない場合
					if (action_line [next_line] <= 0 && block_list [next_line].Count < MAX_ROW)
					{
						break;
					}

					// 空いた行がある場合、滑らかにするためにそこから選出
					if (is_full && block_list [next_line].Count < MAX_ROW)
					{
						break;
					}
				}
			}
		} else
		{
			next_line = line;
		}

		// Stores the choice in the field that addBlock reads; the local of the same name only
		// shadows it inside this method.
		this.next_line = next_line;

		// ブロックを更新
		next_block = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Panel");
		next_block.transform.SetParent(canvas.transform, false);
		// The panel waits 20 units above the top slot getY(-1), at 0.8 scale, until addBlock
		// places it.
		next_block.transform.localPosition = new Vector3(getX(next_line), getY(-1) - 20, 0);
		next_block.transform.DOScale(0.8f, 0.2f);

		// 最大値の決定
		int val = 1;

		// Value priority: the tutorial always uses 1; otherwise an orb (-1), then a wildcard (0),
		// then a higher value up to max_value - 1, then 1 or 2. Each tier depends on its own
		// CommonManager.GetRandom roll.
		if (mode_type == TYPE_TUTORIAL)
		{
			val = 1;
		} else if (tama < 100 && !is_tama && SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, 5 + (tama / 2)))
		{
			// The orb roll's second argument grows with tama: 5 at tama 0, 15 at tama 20. The
			// wildcard roll's second argument runs from 20, when GetCharaCount equals MAX_CHARA,
			// up to 40, when it is 0.
			val = -1;
			is_tama = true;
		} else if (SingletonMonoBehaviour<CommonManager> .Instance.GetRandom (1, (int)(20f + (CharactorManager.MAX_CHARA - SingletonMonoBehaviour<CharactorManager>.Instance.GetCharaCount()) * 20f / CharactorManager.MAX_CHARA)))
		{
			// 便利
			val = 0;
		} else if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, 4))
		{
			// Tries values from max_value - 1 down to 2, each with its own roll; if none passes,
			// or max_value is 2 or less, val stays 1.
			for (int i = max_value - 1; i >= 2; i--)
			{
				if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (1, i * 2))
				{
					val = i;
					break;
				}
			}
		} else if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom (2, 3))
		{
			val = 1;
		} else
		{
			val = 2;
		}

		next_block.GetComponent<ScriptPanel>().SetValue(val);
	}

	/// <summary>
	/// プレイヤーをジャンプさせる
	/// </summary>
	void JumpPlayer()
	{
		// Kills the running hop and resets y first; otherwise repeated taps would stack relative
		// 20-unit moves.
		if (tween_player_jump != null)
		{
			tween_player_jump.Kill();
		}

		image_player.transform.SetPosY(player_default_y);
		tween_player_jump = image_player.transform
			.DOLocalMoveY(20, 0.1f)
			.SetRelative(true).SetLoops(2, LoopType.Yoyo);
	}


	/// <summary>
	/// ブロックを撃つ
	/// </summary>
	void shotBlock()
	{
		// Drops the held panel into cur_line. It requires cur_block to be set (is_catch true) and
		// leaves is_catch false and cur_block null.
		int line = cur_line;

		// Marks the column as chaining; comboBlock keeps merging only while this still points at
		// the shot panel, and addBlock skips its game-over check meanwhile.
		run_line[line] = cur_block;

		// 行動時間を更新
		if (mode_type == TYPE_ACTION)
		{
			// In ACTION mode, blocks new drops into this column for ACTION_NONE (1.2) seconds;
			// Update counts it down.
			action_line[line] = ACTION_NONE;
		}

		// 撃った時
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot", 0);

		// 掴む動作に移行
		if (tween_catch != null)
		{
			tween_catch.Kill();
		}

		Vector3 move;

		// Both branches give getY(Count), the slot just below the current bottom panel; with 3
		// panels the target is getY(3) = -78.
		if (block_list[line].Count == 0)
		{
			move = new Vector3(getX(line), getY(0), 0);
		} else
		{
			move = new Vector3(getX(line), getY(block_list[line].Count), 0);
		}

		// The panel starts from the catch slot under the player's column before tweening up.
		cur_block.transform.localPosition = new Vector2(getX(cur_line), getY(MAX_ROW));

		cur_block.GetComponent<ScriptPanel>().SetShot();
		cur_block.transform.DOLocalMove(move, 0.2f);

		if (tween_block != null)
		{
			tween_block.Kill();
		}

		cur_block.transform.localScale = Vector2.one;
		// Squashes the panel to 0.7 and back, then restores scale 1 after 0.2 s.
		tween_block = cur_block
			.transform
			.DOScale(0.7f, 0.1f)
			.SetLoops(2, LoopType.Yoyo);

		cur_block.transform.DOScale(1, 0.1f).SetDelay(0.2f);
		// Appended last, so it is the bottom panel that comboBlock compares first.
		block_list[line].Add(cur_block);

		// 連鎖アニメーション
		StartCoroutine(comboBlock(line));

		// The next tap in Update catches again.
		is_catch = false;

		cur_block = null;
	}

	/// <summary>
	/// ブロックを連鎖する.
	/// </summary>
	private IEnumerator comboBlock(int x)
	{
		// Waits one frame, so the caller's remaining work in that frame (in PUZZLE, addBlock and
		// readyBlock) runs before the first comparison.
		yield return null;

		// Chain multiplier; it doubles after every merge: 1, 2, 4, 8, 16, 32.
		int count = 1;
		// Chain points for this shot; this local shadows the score field and is passed to AddScore
		// at the end.
		int score = 0;

		int default_count = block_list[x].Count;

		string effect = "StunExplosion1";

		while (block_list[x].Count > 1)
		{
			SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f);

			// Compares the bottom panel with the one above it. A catch (which clears run_line) or
			// a newer shot into this column makes last differ from run_line and ends the chain.
			GameObject last = block_list[x][block_list[x].Count - 1];

			// 移動中でない場合
			if (last != run_line[x])
			{
				break;
			}

			GameObject prev = block_list[x][block_list[x].Count - 2];


			// どちらかがなければ大丈夫
			if (last == null || prev == null)
			{
				// Unity treats destroyed objects as null, so a panel destroyed mid-chain ends the
				// coroutine here, before the game-over check and before run_line is reset.
				yield break;
			}

			ScriptPanel panel_last = last.GetComponent<ScriptPanel>();
			ScriptPanel panel_prev = prev.GetComponent<ScriptPanel>();

			// 同じ値もしくは片方がゼロの場合
			if ((panel_last.GetValue() == 0 && panel_prev.GetValue() > 0)
			    || (panel_prev.GetValue() == 0 && panel_last.GetValue() > 0)
			    || (panel_last.GetValue() != 0 && panel_last.GetValue() == panel_prev.GetValue()))
			{
				// 初回以外
				if (score != 0)
				{
					// The first merge plays at once; every later one waits 0.2 s, and the run_line
					// test is repeated after the wait because a catch may have happened during it.
					yield return new WaitForSeconds(0.2f);
				}

				// 移動中でない場合
				if (last != run_line[x])
				{
					break;
				}

				// 0変換
				if (panel_last.GetValue() == 0 && panel_prev.GetValue() != -1)
				{
					// A wildcard (0) on the shot panel takes the upper panel's value unless that
					// panel is an orb (-1).
					panel_last.SetValue(panel_prev.GetValue());
				}

				// A wildcard above copies the shot panel's value. The step then scores value³ ×
				// count: merging two 2s as the second link adds 8 × 2 = 16.
				if (panel_prev.GetValue() == 0)
				{
					panel_prev.SetValue(panel_last.GetValue());
				}

				// スコア計算
				score += (int)Mathf.Pow(panel_last.GetValue(), 3) * count;

				// 数を増やす動作
				last.GetComponent<ScriptPanel>().SetPlus(0.2f);

				// 元のを破棄する動作
				Destroy(prev, 0.2f);

				// 移動
				last.transform.DOLocalMoveY(getY(block_list[x].Count - 2), 0.2f);

				// 縮小
				prev.transform.DOScale(1.2f, 0.2f);

				// 手前に表示
				prev.transform.SetAsLastSibling();

				// 弾ける
				prev.GetComponent<Image>().Spread(2, 0.5f);

				// 効果
				switch (count)
				{
				// Only the listed multipliers change the sound and effect; a multiplier of 64 or
				// more keeps the previous effect and plays only the impact sound.
				case 1:
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_combo1", 0);
					effect = "MagicPillarBlastBlue";
					break;

				case 2:
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_combo2", 0);
					effect = "MagicPillarBlastYellow";
					break;

				case 4:
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_combo3", 0);
					effect = "MagicPillarBlastYellow";
					break;

				case 8:
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_combo4", 0);
					effect = "MagicPillarBlastYellow";
					break;

				case 16:
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_combo5", 0);
					effect = "MagicPillarBlastYellow";

					SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_5combo", 0);

					break;

				case 32:
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_combo5", 0);
					effect = "MagicPillarBlastYellow";
					break;
				}

				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_impact", 0);


				// The pooled effect is spawned at the absorbed panel and rotated by -90° on x.
				GameObject ins_comboLast = SingletonMonoBehaviour<PrefabPoolManager>.Instance.
					GetPrefab(effect, prev.transform.position, 2);

				ins_comboLast.transform.rotation =
					Quaternion.Euler(-90, 0, 0);

				// 派手に
				if (16 <= count)
				{

					SingletonMonoBehaviour<PrefabPoolManager>.Instance.
						GetPrefab("MagicNovaYellow", prev.transform.position, 2);
				}


				// The "×count" text appears only from the second link on.
				if (count > 1)
				{
					ShowText("<size=80>×</size>" + count, new Vector2(prev.transform.localPosition.x + 30, prev.transform.localPosition.y + 70), 100);
				}

				// Removing the absorbed panel makes the surviving panel the new bottom, so the
				// next loop compares it with the panel above.
				block_list[x].Remove(prev);


				// Scripted tutorial chain: after the first merge at step 4 and the second at step
				// 5, the coroutine pauses for a caption tap.
				if (mode_type == TYPE_TUTORIAL)
				{
					if (tutorial_no == 4)
					{
						is_tutorial = true;
						PanelResult(true);

						yield return StartCoroutine(WaitTapText("まず1と1で「2」に…"));

						tutorial_no += 1;
					} else if (tutorial_no == 5)
					{
						yield return StartCoroutine(WaitTapText("次に2と2が\n重なって「3」に…"));

						tutorial_no += 1;
					}
				}
			} else
			{
				break;
			}

			// Doubles the multiplier for the next link: a three-link chain scores its links with
			// ×1, ×2 and ×4.
			count *= 2;

			// 最大値を更新した
			if (max_value < panel_last.GetValue())
			{
				// Raising max_value lets readyBlock roll higher values and shortens the ACTION
				// interval.
				max_value = panel_last.GetValue();

				// 最大値を更新時
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_best", 0);
			}
		}

		// ゲームオーバーチェック
		if (CheckGameOver(x))
		{
			// On overflow, GameOver takes over: no score is added and run_line stays set.
			yield break;
		}

		if (score > 0)
		{
			// Row of the surviving bottom panel, used by ScoreFX to aim its effect.
			int row_score = block_list [x].Count - 1;

			// スコアに加算
			AddScore(score);

			yield return new WaitForSeconds(0.1f);

			// 効果
			ScoreFX(x, row_score);

		}

		// 行ストップ
		run_line[x] = null;

		// チュートリアルの場合
		if (mode_type == TYPE_TUTORIAL)
		{
			// The third scripted merge ends the chain demo, and Tutorial() starts step 7.
			if (tutorial_no == 6)
			{
				// 跳ねる動作をさせる
				image_tutorial_player.transform
					.DOLocalMoveY(20, 0.1f)
					.SetRelative(true).SetLoops(2, LoopType.Yoyo);

				yield return StartCoroutine(WaitTapText("最後に3と3が重なって\n「4」になったわ！"));

				tutorial_no++;

				Tutorial();
			}
		}
	}

	/// <summary>
	/// ゲームオーバーチェック
	/// </summary>
	bool CheckGameOver(int x)
	{
		// Overflow means more than MAX_ROW panels, so a column may briefly hold six before this
		// fires.
		if (block_list[x].Count > MAX_ROW)
		{
			StartCoroutine(GameOver(x));
			return true;
		}

		return false;
	}

	/// <summary>
	/// スコア演出
	/// </summary>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	void ScoreFX(int x, int y)
	{
		// Negative coordinates clamp to 0; row_score is -1 when the column is left empty.
		if (x < 0)
		{
			x = 0;
		}
		if (y < 0)
		{
			y = 0;
		}

		// The effect always spawns at world (2, 4.8); only its rotation depends on the cell.
		GameObject ins = SingletonMonoBehaviour<PrefabPoolManager>.Instance.
			GetPrefab("Prefab/Recovery Cure", new Vector2(2, 4.8f), 5);

		// Any pair outside columns 0-4 and rows 0-5 keeps this identity rotation.
		Quaternion quaternion = Quaternion.Euler(0, 0, 0);

		// 端から
		if (x == 0 && y == 0)
			quaternion = Quaternion.Euler(78, 7, -200);
		if (x == 0 && y == 1)
			quaternion = Quaternion.Euler(70, 7, -200);
		if (x == 0 && y == 2)
			quaternion = Quaternion.Euler(60, 10, -200);
		if (x == 0 && y == 3)
			quaternion = Quaternion.Euler(50, 12, -200);
		if (x == 0 && y == 4)
			quaternion = Quaternion.Euler(42, 12, -200);
		if (x == 0 && y == 5)
			quaternion = Quaternion.Euler(35, 10, -200);

		if (x == 1 && y == 0)
			quaternion = Quaternion.Euler(78, 0, -200);
		if (x == 1 && y == 1)
			quaternion = Quaternion.Euler(70, 0, -200);
		if (x == 1 && y == 2)
			quaternion = Quaternion.Euler(60, 0, -200);
		if (x == 1 && y == 3)
			quaternion = Quaternion.Euler(50, 0, -200);
		if (x == 1 && y == 4)
			quaternion = Quaternion.Euler(42, 0, -200);
		if (x == 1 && y == 5)
			quaternion = Quaternion.Euler(35, 0, -200);

		if (x == 2 && y == 0)
			quaternion = Quaternion.Euler(78, -8, -200);
		if (x == 2 && y == 1)
			quaternion = Quaternion.Euler(70, -8, -200);
		if (x == 2 && y == 2)
			quaternion = Quaternion.Euler(60, -8, -200);
		if (x == 2 && y == 3)
			quaternion = Quaternion.Euler(52, -8, -200);
		if (x == 2 && y == 4)
			quaternion = Quaternion.Euler(42, -8, -200);
		if (x == 2 && y == 5)
			quaternion = Quaternion.Euler(30, -12, -200);

		if (x == 3 && y == 0)
			quaternion = Quaternion.Euler(78, -15, -200);
		if (x == 3 && y == 1)
			quaternion = Quaternion.Euler(70, -15, -200);
		if (x == 3 && y == 2)
			quaternion = Quaternion.Euler(60, -15, -200);
		if (x == 3 && y == 3)
			quaternion = Quaternion.Euler(50, -18, -200);
		if (x == 3 && y == 4)
			quaternion = Quaternion.Euler(42, -20, -200);
		if (x == 3 && y == 5)
			quaternion = Quaternion.Euler(30, -25, -200);

		if (x == 4 && y == 0)
			quaternion = Quaternion.Euler(78, -22, -200);
		if (x == 4 && y == 1)
			quaternion = Quaternion.Euler(70, -20, -200);
		if (x == 4 && y == 2)
			quaternion = Quaternion.Euler(60, -24, -200);
		if (x == 4 && y == 3)
			quaternion = Quaternion.Euler(50, -28, -200);
		if (x == 4 && y == 4)
			quaternion = Quaternion.Euler(40, -30, -200);
		if (x == 4 && y == 5)
			quaternion = Quaternion.Euler(25, -45, -200);

		ins.transform.rotation = quaternion;

	}

	/// <summary>
	/// コンボ
	/// </summary>
	public void ShowText(string text, Vector2 position, int size)
	{
		// Pops a floating caption at a canvas position; the pooled object is released after 0.8 s,
		// and size is not read.
		GameObject text_combo = SingletonMonoBehaviour<PrefabPoolManager>.Instance.
			GetPrefab("Prefab/TextCombo", position, 0.8f);

		text_combo.transform.SetParent(canvas.transform, false);
		text_combo.GetComponent<Text>().text = text;
		text_combo.GetComponent<Text>().MoveUp(0.8f);
	}

	/// <summary>
	/// ブロックを摘む
	/// </summary>
	void catchBlock()
	{
		// Lifts the bottom panel of cur_line into the catch slot. Any chain still running there
		// stops, because run_line is cleared first.
		int line = cur_line;

		// 停止中行をキャンセル
		run_line[line] = null;

		// パネルがない場合
		if (block_list[line].Count == 0)
		{
			// An empty column still cancels run_line but catches nothing, so is_catch stays false.
			return;
		}

		// 撃った時
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_catch", 0);

		// Catch slot getY(MAX_ROW) = -510, just above the player.
		Vector3 move = new Vector3(getX(line), getY(MAX_ROW), 0);
		cur_block = block_list[line][block_list[line].Count - 1];

		// 拡大縮小
		if (tween_block != null)
		{
			tween_block.Kill();
		}

		cur_block.transform.localScale = Vector2.one;
		tween_block = cur_block
			.transform
			.DOScale(0.8f, 0.4f)
			.SetLoops(-1, LoopType.Yoyo);

		// Removes the panel that is now cur_block from the end of the list.
		block_list[line].Remove(block_list[line][block_list[line].Count - 1]);

		// An orb is collected instead of held: it sinks 150 units, is destroyed after 0.25 s, and
		// its effects and AddTama fire 0.2 s later.
		if (cur_block.GetComponent<ScriptPanel>().GetValue() == -1)
		{
			move += new Vector3(0, -150);

			tween_catch = cur_block.transform.DOLocalMove(move, 0.2f);

			Destroy(cur_block, 0.25f);

			// Position and object are captured now, because the delayed callbacks run after the
			// panel is destroyed or moved.
			Vector2 pos = new Vector2(cur_block.transform.position.x, group_player.transform.position.y -0.5f);
			GameObject orb = cur_block;

			// エフェクト
			DOVirtual.DelayedCall(0.2f, () => { SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/effect_ray", pos, 3); }, true);

			// 弾けるように
			DOVirtual.DelayedCall(0.2f, () => { orb.GetComponent<Image>().Spread(2, 0.5f); }, true);

			// SE再生
			DOVirtual.DelayedCall(0.2f, () => { SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_tama", 0); }, true);

			// Tama更新
			DOVirtual.DelayedCall(0.2f, () => { AddTama(); }, true);

			// 取得演出
			DOVirtual.DelayedCall(0.2f, () => { image_tama.Spread(1.5f, 0.5f); }, true);

			DOVirtual.DelayedCall(0.2f, () => { GameObject.Find("Tama").GetComponent<Image>().Spread(1.5f, 0.5f); }, true);

			// Allows readyBlock to roll another orb.
			is_tama = false;
		} else
		{
			// Normal panels stay held, and the next tap shoots them.
			cur_block.GetComponent<ScriptPanel>().SetCatch();

			tween_catch = cur_block.transform.DOLocalMove(move, 0.2f);

			is_catch = true;
		}
	}

	/// <summary>
	/// Tama更新
	/// </summary>
	void AddTama()
	{
		// Each orb adds 5, so 20 orbs reach the 100 at which readyBlock stops making them.
		tama += 5;

		text_get.text = tama + "%";
	}

	/// <summary>
	/// xをgetに変換.
	/// </summary>
	/// <returns>The x.</returns>
	/// <param name="x">The x coordinate.</param>
	private int getX(int x)
	{
		// Column to canvas x: 0 → -432, 2 → 0, 4 → 432, spaced 216 apart.
		return (x * 216) - 432;
	}

	/// <summary>
	/// yをgetに変換.
	/// </summary>
	/// <returns>The y.</returns>
	/// <param name="y">The y coordinate.</param>
	private int getY(int y)
	{
		// Row to canvas y: -1 → 786 (spawn slot), 0 → 570 (top), 5 → -510 (catch slot).
		return (y * -216) + 570;
	}

	/// <summary>
	/// テキストアニメ
	/// </summary>
	/// <param name="str">String.</param>
	private void MoveText(string str)
	{
		// Slides a caption in from x 1400, settles it near 0, then moves it out to -1400.
		text_move.text = str;

		text_move.transform.SetLocalPosX(1400);
		text_move.transform.DOLocalMoveX(80, 0.2f);
		text_move.transform.DOLocalMoveX(0, 1.2f).SetDelay(0.2f);
		text_move.transform.DOLocalMoveX(-1400, 0.2f).SetDelay(1.2f);
	}

	/// <summary>
	/// ゲームオーバー画面.
	/// </summary>
	/// <returns>The over.</returns>
	IEnumerator GameOver(int x)
	{
		// Both addBlock and comboBlock may request a game over, so only the first call runs.
		if (type == eGameType.TYPE_GAMEOVER)
		{
			yield break;
		}

		if (mode_type != TYPE_TUTORIAL)
		{
			// 停止
			SingletonMonoBehaviour<AudioManager>.Instance.StopBGM();
		}

		// Setting GAMEOVER stops Update from processing input and drops.
		type = eGameType.TYPE_GAMEOVER;

		// 落ちたやつを弾ける
		block_list[x][block_list[x].Count - 1].GetComponent<Image>().Spread(2, 0.5f);

		// 演出
		block_list[x][block_list[x].Count - 1].GetComponent<ScriptPanel>().SetGameOver();

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_miss", 0);

		if (mode_type != TYPE_TUTORIAL)
		{
			// そこまで再生
			SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_sokomade", 0);

			// そこまで
			MoveText("そこまで！");
		}

		yield return new WaitForSeconds(1);

		// Marks the rest of the overflowing column bottom-up, 0.2 s apart.
		for (int i = block_list[x].Count - 2; i >= 0; --i)
		{
			yield return new WaitForSeconds(0.2f);

			block_list[x][i].GetComponent<ScriptPanel>().SetGameOver();
		}

		// The tutorial stops after the column animation; step 8 handles the rest.
		if (mode_type == TYPE_TUTORIAL)
		{
			yield break;
		}

		yield return new WaitForSeconds(0.3f);

		int bonus = 0;
		int bonus_total = 0;

		// The waiting panel is burst and destroyed without scoring.
		if (next_block)
		{
			next_block.GetComponent<Image>().Spread(1.8f, 0.5f);

			// 効果
			GameObject ins_comboLast = SingletonMonoBehaviour<PrefabPoolManager>.Instance.
				GetPrefab("MagicPillarBlastYellow", next_block.transform.position, 2);

			ins_comboLast.transform.rotation =
				Quaternion.Euler(-90, 0, 0);

			Destroy(next_block, 0.2f);


		}

		// Rows go up to MAX_ROW inclusive, because the overflowing column holds six panels.
		for (int row = 0; row < MAX_ROW + 1; ++row)
		{
			for (int col = 0; col < MAX_ROW; ++col)
			{
				if (block_list[col].Count > row)
				{
					// 爆破
					yield return new WaitForSeconds(0.05f);

					// 効果
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_impact", 0);

					GameObject block = block_list[col][row];

					// ボーナス計算
					bonus = (int)Mathf.Pow(block.GetComponent<ScriptPanel>().GetValue(), 3);

					// Only positive values count: orbs (-1) and wildcards (0) add nothing, and a 3
					// adds 27.
					if (bonus > 0)
					{
						bonus_total += bonus;
					}

					block.GetComponent<Image>().Spread(1.8f, 0.5f);

					SingletonMonoBehaviour<PrefabPoolManager>.Instance.
					GetPrefab("MagicPillarBlastYellow", block.transform.position, 2).transform.rotation =
						Quaternion.Euler(-90, 0, 0);

					ScoreFX(col, row);

					Destroy(block, 0.2f);
				}
			}
		}

		if (cur_block)
		{
			cur_block.GetComponent<Image>().Spread(1.8f, 0.5f);

			// 効果
			GameObject ins_comboLast = SingletonMonoBehaviour<PrefabPoolManager>.Instance.
				GetPrefab("MagicPillarBlastYellow", cur_block.transform.position, 2);

			ins_comboLast.transform.rotation =
				Quaternion.Euler(-90, 0, 0);

			Destroy(cur_block, 0.2f);
		}

		// fast adds the bonus to score immediately, so the high-score comparison below already
		// includes it.
		AddScore(bonus_total, true);
		yield return new WaitForSeconds(0.5f);
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_best", 0);

		// The name prompt appears only when PLAYCOUNT is at most 1 and no name is stored yet.
		int play_count = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("PLAYCOUNT");


		// 一回目かつネーム入力してない時
		if (play_count <= 1 && SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("NAME") == string.Empty)
		{
			// ネーム入力
			yield return new WaitForSeconds(1);

			image_name.gameObject.SetActive(true);

			image_name.transform.SetAsLastSibling();

			// 入力
			image_name.transform.DOLocalMoveY(-100, 0.3f);

			// Waits until OnNameOk calls CommonManager.InputOk.
			yield return StartCoroutine(SingletonMonoBehaviour<CommonManager>.Instance.WaitInputOk());

			image_name.transform.DOLocalMoveY(1920, 0.3f).SetEase(Ease.InOutBack);

			string tmp_name = GameObject.Find("InputFieldName").GetComponent<InputField>().text;

			// An empty entry is saved as a default name.
			if (tmp_name == string.Empty)
			{
				tmp_name = "名無し";
			}

			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("NAME", tmp_name);

			yield return new WaitForSeconds(0.1f);
		}

		string name = SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("NAME");

		// The name is checked again, so ranking is never sent with an empty name.
		if (name == string.Empty)
		{
			name = "名無し";
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("NAME", name);
		}

		switch (mode_type)
		{
		case TYPE_PUZZLE:
			int best_puzzle = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("BEST_PUZZLE");

			// Only a score above the stored best is sent with SaveHighScore; otherwise the stored
			// best is passed to FetchRank.
			if (best_puzzle < score)
			{
				RankingManager.Instance.SaveHighScore(name, score, SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("ID_PUZZLE"));
				yield return new WaitForSeconds(0.5f);
			} else
			{
				RankingManager.Instance.FetchRank(best_puzzle);
			}
			break;
		case TYPE_ACTION:
			int best_action = SingletonMonoBehaviour<DataBaseManager>.Instance.GetData("BEST_ACTION");

			if (best_action < score)
			{
				RankingManager.Instance.SaveHighScore(name, score, SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("ID_ACTION"));
				yield return new WaitForSeconds(0.5f);
			} else
			{
				RankingManager.Instance.FetchRank(best_action);
			}
			break;
		case TYPE_TUTORIAL:

			break;
		}

		// Hands the final score and orb count to CommonManager before the result scene loads.
		SingletonMonoBehaviour<CommonManager>.Instance.SetScore(score);
		SingletonMonoBehaviour<CommonManager>.Instance.SetPresent(tama);

		yield return new WaitForSeconds(2.5f);

		SceneManager.LoadScene("result");
	}

	/// <summary>
	/// ネーム入力ボタン
	/// </summary>
	public void OnNameOk()
	{
		// Ignored when CommonManager.IsButton reports true; otherwise ends the WaitInputOk wait in
		// GameOver.
		if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0f))
		{
			return;
		}
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_button", 0);
		SingletonMonoBehaviour<CommonManager>.Instance.InputOk();
	}

	/// <summary>
	/// チュートリアル
	/// </summary>
	void Tutorial()
	{
		// Update calls this after every tap, so the early return keeps the other modes unaffected.
		if (mode_type != TYPE_TUTORIAL)
		{
			return;
		}

		StartCoroutine(TutorialCoroutine());
	}

	/// <summary>
	/// タップテキスト
	/// </summary>
	/// <returns>The tap text.</returns>
	/// <param name="text">Text.</param>
	IEnumerator WaitTapText(string text)
	{
		// Shows a caption, waits 0.2 s so the tap that led here is not read as a dismissal, then
		// waits for a fresh press and fades the caption out.
		text_tutorial.color = new Color(1, 1, 1, 0);
		text_tutorial.text = text;
		text_tutorial.DOFade(1, 0.2f);
		image_tutorial_skip.DOFade(1, 0.2f);

		yield return new WaitForSeconds(0.2f);

		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}

		text_tutorial.DOFade(0, 0.2f);
		image_tutorial_skip.DOFade(0, 0.2f);
		yield return new WaitForSeconds(0.3f);
	}

	/// <summary>
	/// チュートリアル
	/// </summary>
	/// <returns>The coroutine.</returns>
	IEnumerator TutorialCoroutine()
	{
		// Each call runs at most one step chosen by tutorial_no and usually advances it. Steps
		// with no case (4-6 and 9 onward) only toggle is_tutorial on and off.
		group_tutorial.gameObject.SetActive(true);
		group_tutorial.transform.SetAsLastSibling();

		is_tutorial = true;

		// is_tutorial blocks taps during captions; each step sets it false again when it finishes.
		switch (tutorial_no)
		{
		// Intro step: two captions, then the player's first tap catches a panel.
		case 0:
			yield return new WaitForSeconds(0.5f);

			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			// 跳ねる動作をさせる
			image_tutorial_player.transform
				.DOLocalMoveY(20, 0.1f)
				.SetRelative(true).SetLoops(2, LoopType.Yoyo);

			yield return StartCoroutine(WaitTapText("東方ラインパズルの\n遊び方を説明するわよ！"));
			yield return StartCoroutine(WaitTapText("まず画面を\nタップしてみて！"));

			PanelResult(false);
			tutorial_no += 1;
			break;

		// Reached after the first catch; it explains shooting.
		case 1:
			is_tutorial = true;

			yield return new WaitForSeconds(0.5f);

			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			yield return StartCoroutine(WaitTapText("タップした列のパネルを\n引っ張る事ができるわ！"));
			yield return StartCoroutine(WaitTapText("もう一度タップすると\n今度は打ち出せるわよ"));

			PanelResult(false);

			is_tutorial = false;

			tutorial_no += 1;
			break;
			
		// Reached after the first shot. It clears the board and builds a chain setup.
		case 2:
			is_tutorial = true;

			yield return new WaitForSeconds(0.5f);

			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			// 跳ねる動作をさせる
			image_tutorial_player.transform
				.DOLocalMoveY(20, 0.1f)
				.SetRelative(true).SetLoops(2, LoopType.Yoyo);

			yield return StartCoroutine(WaitTapText("１と１が重なって\n「2」になったわ！"));
			yield return StartCoroutine(WaitTapText("同じ数字が重なる事で\nパネルの値が１増えるのよ"));

			PanelResult(false);

			// 全部消す
			for (int j = 0; j < MAX_ROW; ++j)
			{
				// Destroys every panel and empties every list before the setup is rebuilt.
				int count = block_list [j].Count;
				for (int i = 0; i < count; ++i)
				{
					Destroy(block_list [j] [i]);
				}
				block_list [j].Clear ();
			}

			for (int count = 0; count < 3; ++count)
			{

				yield return new WaitForSeconds(0.5f);

				addLine();

				// 番号を設定
				for (int i = 0; i < MAX_ROW; ++i)
				{
					// Each pass sets the new top panel to the column's count, so after three
					// passes every column reads 3, 2, 1 from top to bottom.
					block_list[i][0].GetComponent<ScriptPanel>().SetValue(block_list[i].Count);
				}
			}

			// 補充
			cur_block = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Panel");
			// A held panel of value 1 is placed directly in the catch slot, bypassing catchBlock.
			cur_block.transform.SetParent(canvas.transform, false);
			cur_block.transform.localPosition = new Vector3(getX(cur_line), getY(MAX_ROW), 0);
			cur_block.GetComponent<ScriptPanel>().SetValue(1);

			// 拡大縮小
			tween_block = cur_block
				.transform
				.DOScale(0.8f, 0.4f)
				.SetLoops(-1, LoopType.Yoyo);

			// Marks the panel as held so the player's next tap shoots it.
			is_catch = true;

			yield return new WaitForSeconds(0.5f);

			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			yield return StartCoroutine(WaitTapText("次は「連鎖」について\n説明するわね"));
			yield return StartCoroutine(WaitTapText("このように数字が連続して\nいれば連鎖のチャンスよ！"));
			yield return StartCoroutine(WaitTapText("好きな列に打ち出してみて！"));

			PanelResult(false);

			is_tutorial = false;

			tutorial_no += 1;
			break;

		// Reached after that shot. It discards the real result, rebuilds cur_line as 3, 2, 1 and
		// shoots a 1 automatically.
		case 3:
			is_tutorial = true;

			yield return new WaitForSeconds(1.5f);


			PanelResult(true);

			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(WaitTapText("早すぎたので\nちょっと戻すわね！"));
			PanelResult(false);

			Destroy(next_block);

			// Destroys only the top panel before clearing the list.
			Destroy(block_list[cur_line][0]);

			block_list[cur_line].Clear();

			for (int count = 0; count < 3; ++count)
			{
				readyBlock(cur_line);
				addBlock();
				// Each new panel is inserted at the top, so values 1, 2, 3 end as 3, 2, 1 from top
				// to bottom.
				block_list [cur_line] [0].GetComponent<ScriptPanel>().SetValue(count + 1);

				yield return new WaitForSeconds(0.5f);
			}

			// 補充
			cur_block = SingletonMonoBehaviour<PrefabPoolManager>.Instance.GetPrefab("Prefab/Panel");
			cur_block.transform.SetParent(canvas.transform, false);
			cur_block.transform.localPosition = new Vector3(getX(cur_line), getY(MAX_ROW), 0);
			cur_block.GetComponent<ScriptPanel>().SetValue(1);

			// 拡大縮小
			tween_block = cur_block
				.transform
				.DOScale(0.8f, 0.4f)
				.SetLoops(-1, LoopType.Yoyo);

			is_catch = true;

			yield return new WaitForSeconds(0.5f);

			// This shot sets tutorial_no to 4, which makes comboBlock play the scripted captions
			// for the 1→2→3→4 chain.
			shotBlock();

			is_tutorial = false;

			tutorial_no += 1;

			break;

		// Started by comboBlock after the chain; it demonstrates both modes, the special panels,
		// then hands control back.
		case 7:
			is_tutorial = true;


			yield return StartCoroutine(WaitTapText("このように一手で連続して\nパネルを消すことができるの"));
			yield return StartCoroutine(WaitTapText("連鎖を利用する事で\n獲得スコアも高くなるのよ"));

			PanelResult(false);
			yield return new WaitForSeconds(0.5f);
			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			yield return StartCoroutine(WaitTapText("次はゲームモードについて\n説明するわね"));
			yield return StartCoroutine(WaitTapText("このゲームにはPUZZLEと\nACTIONの2つのモードがあるわ"));
			yield return StartCoroutine(WaitTapText("PUZZLEは一手打つごとに\nパネルが追加されるのよ"));

			PanelResult(false);

			readyBlock();


			// PUZZLE demo: each catch and shot is followed by one addBlock and a new readyBlock.
			for (int i = 0; i < 3; ++i)
			{
				catchBlock();
				JumpPlayer();
				yield return new WaitForSeconds(0.5f);
				shotBlock();
				JumpPlayer();
				addBlock();
				readyBlock();
				yield return new WaitForSeconds(0.5f);
			}

			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			yield return StartCoroutine(WaitTapText("じっくり考えながら\nプレイできるのが特徴ね"));
			yield return StartCoroutine(WaitTapText("ACTIONは一定時間ごとに\nパネルが追加されるわ"));

			PanelResult(false);

			// ACTION demo: two catch-shot pairs per drop; readyBlock is skipped on the last pass,
			// so next_block is null afterwards.
			for (int i = 0; i < 3; ++i)
			{
				catchBlock();
				JumpPlayer();
				yield return new WaitForSeconds(0.2f);
				shotBlock();
				JumpPlayer();
				yield return new WaitForSeconds(0.2f);
				catchBlock();
				JumpPlayer();
				yield return new WaitForSeconds(0.2f);
				shotBlock();
				JumpPlayer();
				yield return new WaitForSeconds(0.2f);
				addBlock();
				if (i < 2)
				{
					readyBlock();
				}
			}

			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			yield return StartCoroutine(WaitTapText("忙しいけど手数を気にせず\nプレイできるのが特徴ね"));
			yield return StartCoroutine(WaitTapText("まずは好きな方で\nプレイしてみるといいわ"));

			PanelResult(false);

			// 落ちてくるのゼロから
			for (int j = 0; j < MAX_ROW; ++j)
			{
				int count = block_list [j].Count;
				for (int i = 0; i < count; ++i)
				{
					Destroy(block_list [j] [i]);
				}
				block_list [j].Clear ();
			}

			Destroy(next_block);

			for (int count = 0; count < 3; ++count)
			{

				yield return new WaitForSeconds(0.5f);

				addLine();

				// サンプルパネルの番号を設定
				for (int i = 0; i < MAX_ROW; ++i)
				{
					if (i == cur_line)
					{
						if (count == 0)
						{
							// In cur_line, the three rebuilt rows get an orb, a wildcard and a
							// random value, so the first catch takes the orb and the second takes
							// the wildcard.
							block_list [i] [0].GetComponent<ScriptPanel>().SetValue(-1);
						} else if (count == 1)
						{
							block_list [i] [0].GetComponent<ScriptPanel>().SetValue(0);
						} else
						{
							block_list [i] [0].GetComponent<ScriptPanel>().SetValue(SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 3));
						}
					} else
					{
						block_list [i] [0].GetComponent<ScriptPanel>().SetValue(SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 3));
					}
				}
			}

			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			yield return StartCoroutine(WaitTapText("特殊パネルについても\n説明しておくわね"));
			yield return StartCoroutine(WaitTapText("目の前の陰陽玉のパネルは\n引っ張るだけでGETできるわ"));

			PanelResult(false);

			yield return new WaitForSeconds(0.5f);

			// Catches the orb, which is collected at once.
			catchBlock();
			JumpPlayer();

			yield return new WaitForSeconds(0.5f);

			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			yield return StartCoroutine(WaitTapText("集めるとキャラクターを\nGETできる確率が増えるのよ"));

			// 跳ねる動作をさせる
			image_tutorial_player.transform
				.DOLocalMoveY(20, 0.1f)
				.SetRelative(true).SetLoops(2, LoopType.Yoyo);

			// 全クリ後なら
			if (SingletonMonoBehaviour<CharactorManager>.Instance.GetNo() == 5)
			{
				yield return StartCoroutine(WaitTapText("アタイが出るまで\nやったこと褒めてあげるわ！"));
			} else
			{
				yield return StartCoroutine(WaitTapText("アタイが出るまで\nちゃんと集めておくことね！"));
			}


			PanelResult(false);

			yield return new WaitForSeconds(0.5f);

			// This catch holds the wildcard panel for the player to shoot.
			catchBlock();
			JumpPlayer();

			yield return new WaitForSeconds(0.5f);

			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			yield return StartCoroutine(WaitTapText("このキャラクターのパネルは\nどんな数字でも消せるの"));
			yield return StartCoroutine(WaitTapText("好きな列に打ち出してみて！"));

			PanelResult(false);

			is_tutorial = false;

			tutorial_no += 1;

			break;

		// Reached after the wildcard shot. It fills the board automatically until an overflow.
		case 8:
			is_tutorial = true;

			yield return new WaitForSeconds(1f);

			PanelResult(true);

			yield return new WaitForSeconds(0.2f);

			yield return StartCoroutine(WaitTapText("最後はゲームオーバー\nについてね"));
			yield return StartCoroutine(WaitTapText("パネルが6段目まで埋まると\nゲームオーバーになるわ"));

			PanelResult(false);

			// そのまま重ねる
			addLine();

			yield return new WaitForSeconds(0.5f);

			readyBlock();

			// Repeats catch, shot and drop until GameOver sets TYPE_GAMEOVER.
			for (int i = 0; type != eGameType.TYPE_GAMEOVER; ++i)
			{
				catchBlock();
				JumpPlayer();
				yield return new WaitForSeconds(0.2f);
				shotBlock();
				JumpPlayer();
				addBlock();
				readyBlock();
				yield return new WaitForSeconds(0.2f);
			}

			yield return new WaitForSeconds(3);

			PanelResult(true);

			// 跳ねる動作をさせる
			image_tutorial_player.transform
				.DOLocalMoveY(20, 0.1f)
				.SetRelative(true).SetLoops(2, LoopType.Yoyo)
				.SetDelay(0.2f);

			yield return StartCoroutine(WaitTapText("さぁ、高得点を叩き出して\n世界最強を目指すのよ！！"));

			PanelResult(false);


			// The tutorial always ends by loading the title scene.
			SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("title", 0.2f);


			break;
		}

		// Cleared here as well, for steps that have no matching case.
		is_tutorial = false;
	}

	/// <summary>
	/// パネルを表示させる
	/// </summary>
	/// <param name="val">If set to <c>true</c> value.</param>
	void PanelResult(bool val)
	{
		// true dims the screen to 0.5 alpha and shows the tutorial character on top; false fades
		// both out.
		if (val)
		{
			group_tutorial.transform.SetAsLastSibling();
			image_tutorial.DOFade(0.5f, 0.2f);
			image_tutorial_player.DOFade(1, 0.2f);

		} else
		{
			image_tutorial.DOFade(0, 0.2f);
			image_tutorial_player.DOFade(0, 0.2f);
		}
	}

	/// <summary>
	/// 停止処理.
	/// </summary>
	public void OnStop()
	{
		// Pausing is allowed only in PLAY, with no chain running and no ACTION cooldown active.
		if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
		{
			return;
		}

		// プレイ
		if (type != eGameType.TYPE_PLAY)
		{
			return;
		}

		// 行中かどうか
		for (int i = 0; i < run_line.Length; ++i)
		{
			// A running chain is tied to coroutines and tweens that would keep moving hidden
			// panels.
			if (run_line[i] != null)
			{
				return;
			}
		}

		for (int i = 0; i < action_line.Length; ++i)
		{
			// In ACTION mode, blocks the pause for up to 1.2 s after each shot.
			if (action_line[i] > 0)
			{
				return;
			}
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_back", 0);

		if (mode_type == TYPE_TUTORIAL)
		{
			// タイトルに戻る
			SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("title", 0.2f);

		} else
		{
			type = eGameType.TYPE_STOP;
			group_stop.SetActive(true);

			// Every object tagged "Panel" is hidden and remembered so OnPlay can show it again.
			GameObject[] gameObjectList = GameObject.FindGameObjectsWithTag("Panel");
			panel_list.Clear();

			foreach (GameObject gameObject in gameObjectList)
			{
				panel_list.Add(gameObject);
				gameObject.SetActive(false);
			}

			group_player.gameObject.SetActive(false);

			// お休みのボイスを再生する
			SingletonMonoBehaviour<AudioManager>.Instance.PlayVOICE("voice_oyasumi", 0);
			SingletonMonoBehaviour<AdfuriManager>.Instance.ShowNativeAd();
		}

	}

	/// <summary>
	/// 再開.
	/// </summary>
	public void OnPlay()
	{
		// Restores PLAY, shows the hidden panels and the player, and hides the native ad.
		if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
		{
			return;
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_button", 0);

		type = eGameType.TYPE_PLAY;

		group_stop.SetActive(false);

		foreach (GameObject obj in panel_list)
		{
			obj.SetActive(true);
		}

		// 表示
		group_player.gameObject.SetActive(true);

		SingletonMonoBehaviour<AdfuriManager>.Instance.HideNativeAd();
	}

	/// <summary>
	/// TOPへ戻る.
	/// </summary>
	public void OnTitle()
	{
		// Leaves for the title scene without saving any score.
		if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
		{
			return;
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_back", 0);
		SingletonMonoBehaviour<AdfuriManager>.Instance.HideNativeAd();
		// タイトルに戻る
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("title", 0.2f);
	}

	/// <summary>
	/// 再挑戦.
	/// </summary>
	public void OnRetry()
	{
		// Reloads the play scene, so Init starts a fresh game.
		if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f))
		{
			return;
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_back", 0);
		SingletonMonoBehaviour<AdfuriManager>.Instance.HideNativeAd();
		// プレイ画面をやり直す
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("play", 0.2f);
	}

	void Update()
	{
		// Drops and touches are handled only in PLAY.
		if (type != eGameType.TYPE_PLAY)
		{
			return;
		}

		if (mode_type == TYPE_ACTION)
		{
			// 行動時間を経過させる
			for (int i = 0; i < action_line.Length; ++i)
			{
				// Cooldowns go below zero; readyBlock only checks for a value of 0 or less.
				action_line[i] -= Time.deltaTime;
				Mathf.Max(0, action_line[i]);
			}

			// When the countdown expires, the interval is recomputed from the board and one panel
			// drops.
			add_time -= Time.deltaTime;

			if (add_time <= 0)
			{

				// 数が少なければ、追加待機時間を短く
				int row = 0;
				for (int c = 0; c < MAX_ROW; c++)
				{
					row += block_list [c].Count;
				}

				// Example: max_value 3 and 10 panels give 3.5 - 0.24 - (3 - 1.2) = 1.46 s. A full
				// board of 25 panels adds nothing for fill, so fewer panels mean faster drops.
				add_limit_time = 3.5f - (max_value * 0.08f) - (3 - ((row * 3f) / 25));

				if (add_limit_time < 0.5f)
				{
					add_limit_time = 0.5f;
				}

				// The interval never goes below 0.5 s.
				add_time = add_limit_time;

				// 一つ追加
				addBlock();

				readyBlock();
			}
		}

		// Drops continue during tutorial captions, but taps are ignored.
		if (is_tutorial)
		{
			return;
		}

		for (int i = 0; i < Input.touchCount; ++i)
		{
			if (Input.touches [i].phase == TouchPhase.Began)
			{

				// Screen touch to world position. Touches above world y 3.5 fall outside the play
				// area.
				Vector3 pos = Camera.main.ScreenToWorldPoint(Input.touches[i].position);

				float x = pos.x;
				float y = pos.y;

				// 開始できる範囲を指定
				if (3.5 < y)
				{
					// return, not continue, also drops any later touches in the same frame.
					return;
				}

				if (tween_line != null)
				{
					tween_line.Kill();
				}

				// 点滅消去
				image_line[cur_line].color = new Color(0, 0, 0, 0);

				// Picks the column whose boundary range contains x; anything right of line_x[3] is
				// column 4.
				if (x <= line_x[0])
				{
					cur_line = 0;
				} else if (x <= line_x[1])
				{
					cur_line = 1;
				} else if (x <= line_x[2])
				{
					cur_line = 2;
				} else if (x <= line_x[3])
				{
					cur_line = 3;
				} else
				{
					cur_line = 4;
				}

				// A held panel follows the player to the new column.
				if (is_catch && cur_block != null)
				{
					cur_block.transform.localPosition = new Vector3(getX(cur_line), getY(MAX_ROW), 0);
				}

				JumpPlayer();

				// Briefly flashes the selected column's line image.
				tween_line = image_line [cur_line]
					.DOFade(0.05f, 0.1f)
					.SetLoops(2, LoopType.Yoyo);

				// イヌミミちゃんをスライド
				group_player.transform.DOLocalMoveX(getX(cur_line), 0.2f);


				// The same tap either shoots the held panel or catches from the column; in PUZZLE
				// each shot also drops the prepared panel and prepares the next one.
				if (is_catch)
				{ 
					shotBlock();

					if (mode_type == TYPE_PUZZLE)
					{
						addBlock();
						readyBlock();
					}
				} else
				{

					catchBlock();
				}

				// Advances the tutorial after each tap; in the other modes it returns at once.
				Tutorial();
			}
		}
	}
}
