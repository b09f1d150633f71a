/*
 * Plays the puzzle, action and tutorial modes with simulated taps, button presses and timed runs,
 * then checks the panel columns, screen texts, printed sound and scene lines, the save and the
 * ranking file. Begin keeps the found PlayGUI in play, and Column reads that object's private
 * block_list, so Column, Top and the shooting helpers need Begin first. A column lists its panels
 * bottom first, so its last entry is the top. Tapping a column picks up its top panel, and tapping
 * column 0 then shoots the held panel onto it; Shoot and FillColumn0 build on that.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTest : GameTest
{
	PlayGUI play;

	// From the title into the play screen of that mode (1 puzzle, 2 action) until it plays.
	PlayGUI Begin(int mode)
	{
		// TUTORIAL = 1 marks the tutorial as done, so OnStart opens the chosen mode; the tutorial
		// test skips this step.
		Sql("update Main set TUTORIAL = 1");
		Load("title");
		Engine.Press("OnStart", mode);
		Engine.Run(3);
		return play = Object.FindObjectOfType<PlayGUI>();
	}

	List<GameObject> Column(int col)
	{
		// The index is the column number; the array is read by reflection, so renaming block_list
		// breaks every test here.
		return Field<List<GameObject>[]>(play, "block_list")[col];
	}

	static ScriptPanel Panel(GameObject go)
	{
		return go.GetComponent<ScriptPanel>();
	}

	static ScriptPanel Top(List<GameObject> column)
	{
		// An empty column throws here.
		return Panel(column[column.Count - 1]);
	}

	// A tap on column 0 or 4, then time for the panel to move and combine.
	static void TapColumn(int col, float wait = 0.6f)
	{
		// Only column 0 gets its own x of 300; every other col, not just 4, taps at x 800.
		Engine.Tap(col == 0 ? 300 : 800, 800);
		Engine.Run(wait);
	}

	// Shoots the top panel of column 0 or 4 onto column 0, with values nothing there matches.
	void Shoot(int from, int n)
	{
		// 100 + n for the held panel and 200 + n for column 0's top never match, so the shot lands
		// as a new panel instead of merging; with n = 3, 103 lands on 203.
		Top(Column(from)).SetValue(100 + n);
		TapColumn(from);
		// When from is 0, the tap may have emptied column 0, and Top would throw on the empty
		// list.
		if (Column(0).Count > 0)
		{
			Top(Column(0)).SetValue(200 + n);
		}
		TapColumn(0);
	}

	// Only shots from column 4 grow column 0 (the new panels land elsewhere).
	void FillColumn0()
	{
		// The 60-shot cap ends a column that never fills at the assert instead of looping forever;
		// shots from 0 leave column 0's count unchanged while time passes.
		for (int n = 0; Column(0).Count < 5 && n < 60; n++)
		{
			Shoot(Column(4).Count > 0 ? 4 : 0, n);
		}
		// This leaves a panel in column 4 for the caller's next Shoot(4, ...), while column 0
		// keeps its five.
		for (int n = 0; Column(4).Count == 0 && n < 60; n++)
		{
			Shoot(0, n);
		}
		Assert.Equal(5, Column(0).Count);
	}

	[Fact]
	public void PuzzleMergesScoresAndSavesTheBestAtGameOver()
	{
		Begin(1);
		Assert.Equal("PUZZLE", Text("TextMode"));
		// A 2 picked from column 4 and shot onto a 2 merges: the count is kept, the top becomes 3
		// and the score 8.
		Top(Column(4)).SetValue(2);
		TapColumn(4);
		Top(Column(0)).SetValue(2);
		int count = Column(0).Count;
		TapColumn(0);
		Assert.Equal(count, Column(0).Count);
		Assert.Equal(3, Top(Column(0)).GetValue());
		Assert.Equal("8", Text("TextScore"));

		// Five panels plus one shot from column 4 make six, which ends the game; the 8 seconds let
		// the name entry appear.
		FillColumn0();
		Shoot(4, 99);
		Engine.Run(8);
		Assert.True(Field<UnityEngine.UI.Image>(play, "image_name").gameObject.activeSelf);
		GameObject.Find("InputFieldName").GetComponent<UnityEngine.UI.InputField>().text = "Alice";
		Engine.Press("OnNameOk");
		Engine.Run(4);

		Assert.Equal("Alice", (string)Sql("select NAME from Main").Rows[0]["NAME"]);
		// The ranking write goes to ncmb/Ranking.json under the save folder, and its first row
		// must match the final score and the id saved as ID_PUZZLE.
		JsonElement row = JsonDocument.Parse(File.ReadAllText(Path.Combine(save_path, "ncmb", "Ranking.json"))).RootElement[0];
		Assert.Equal(1, row.GetProperty("Mode").GetInt32());
		Assert.Equal("Alice", row.GetProperty("Name").GetString());
		Assert.Equal(SingletonMonoBehaviour<CommonManager>.Instance.GetScore(), row.GetProperty("Score").GetInt32());
		Assert.True(row.GetProperty("Score").GetInt32() > 8);
		Assert.Equal(row.GetProperty("objectId").GetString(), (string)Sql("select ID_PUZZLE from Main").Rows[0]["ID_PUZZLE"]);
		Assert.Contains("[scene] result", Output);
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void ActionAddsPanelsOnTheTimer()
	{
		Begin(2);
		Assert.Equal("ACTION", Text("TextMode"));
		List<GameObject>[] columns = Field<List<GameObject>[]>(play, "block_list");
		// Only the first five lists count; columns holds the live lists, so the second sum sees
		// the panels added during the 4 seconds, going from 10 to 12.
		Assert.Equal(10, columns.Take(5).Sum(c => c.Count));
		Engine.Run(4);
		Assert.Equal(12, columns.Take(5).Sum(c => c.Count));
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void TutorialLeadsByTapsBackToTheTitle()
	{
		Load("title");
		Engine.Press("OnStart", 1);
		Engine.Run(2);
		Assert.Equal("TUTORIAL", Text("TextMode"));
		ClearOutput();
		// There is no Begin, so TUTORIAL keeps its save value and OnStart runs the tutorial; the
		// loop taps column 0 every 1.5 s, at most 60 times, until the title scene is printed.
		for (int n = 0; n < 60 && !Output.Contains("[scene] title"); n++)
		{
			Engine.Tap(300, 800);
			Engine.Run(1.5f);
		}
		Assert.Contains("[scene] title", Output);
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void PauseStopsAndResumesAndRetryAndTitleLeave()
	{
		Begin(1);
		int count = Column(4).Count;
		// While stopped, a tap takes nothing from column 4; after OnPlay and 0.3 s, the same tap
		// removes one panel.
		Engine.Press("OnStop");
		Assert.Contains("[sound] voice_oyasumi", Output);
		TapColumn(4);
		Assert.Equal(count, Column(4).Count);
		Engine.Press("OnPlay");
		Engine.Run(0.3f);
		TapColumn(4);
		Assert.Equal(count - 1, Column(4).Count);

		ClearOutput();
		Engine.Press("OnRetry");
		Engine.Run(3);
		Assert.Contains("[scene] play", Output);
		Engine.Press("OnTitle");
		Engine.Run(1);
		Assert.Contains("[scene] title", Output);
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void EqualPanelsChainAndTheCharacterPanelMatchesAnyNumber()
	{
		Begin(1);
		// A camera-space canvas stands in front of the camera.
		GameObject.Find("Canvas").transform.position = new Vector3(0, 0, 100);
		// 1 shot onto 2, 1: 1+1 makes 2, 2+2 makes 3 (score 1 + 2^3 x 2).
		Panel(Column(0)[0]).SetValue(2);
		// The chain leaves a single panel, so column 0 must hold exactly these two at the start.
		Panel(Column(0)[1]).SetValue(1);
		Top(Column(4)).SetValue(1);
		TapColumn(4);
		TapColumn(0, 1.5f);
		Assert.Single(Column(0));
		Assert.Equal(3, Top(Column(0)).GetValue());
		Assert.Equal("17", Text("TextScore"));
		Assert.Contains("[sound] se_combo2", Output);
		// The "×2" label rises and is put back in place on the canvas.
		Text combo = Field<Dictionary<string, List<GameObject>>>(SingletonMonoBehaviour<PrefabPoolManager>.Instance, "pool")["Prefab/TextCombo"][0].GetComponent<Text>();
		// Pooled labels are reused, so after its rise this one must be empty and back at the
		// canvas's z of 100.
		Assert.Equal("", combo.text);
		Assert.Equal(100, combo.transform.position.z);

		// The character panel shot onto 3 makes 4.
		Top(Column(4)).SetValue(0);
		TapColumn(4);
		TapColumn(0, 1.5f);
		Assert.Single(Column(0));
		Assert.Equal(4, Top(Column(0)).GetValue());
		Assert.Equal("44", Text("TextScore"));

		// 5 onto 4 stays apart; 6 pulled and shot back onto the character panel makes 7.
		Top(Column(4)).SetValue(5);
		TapColumn(4);
		TapColumn(0, 1.5f);
		Assert.Equal(2, Column(0).Count);
		// The 5 on top becomes 6 and is picked up; the 4 below becomes the character panel, and
		// shooting the 6 onto it makes 7.
		Top(Column(0)).SetValue(6);
		TapColumn(0);
		Top(Column(0)).SetValue(0);
		TapColumn(0, 1.5f);
		Assert.Single(Column(0));
		Assert.Equal(7, Top(Column(0)).GetValue());
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void PullingAnOrbCollectsItAFifthOfASecondLater()
	{
		Begin(1);
		int count = Column(0).Count;
		// Pulling a -1 panel removes it from column 0 without holding it (is_catch stays false),
		// and TextGet moves from 0% to 5% only after another 0.2 s.
		Top(Column(0)).SetValue(-1);
		TapColumn(0, 0.1f);
		Assert.Equal(count - 1, Column(0).Count);
		Assert.False(Field<bool>(play, "is_catch"));
		Assert.Equal("0%", Text("TextGet"));
		Engine.Run(0.2f);
		Assert.Equal("5%", Text("TextGet"));
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void GameEndsAtTheSixthPanelInAColumn()
	{
		Begin(1);
		FillColumn0();
		Assert.DoesNotContain("voice_sokomade", Output);
		Shoot(4, 99);
		Assert.Equal(6, Column(0).Count);
		Assert.Contains("[sound] voice_sokomade", Output);
		ClearOutput();
		// After the game ends, a tap on column 4 plays no se_catch, so input is no longer taken.
		TapColumn(4);
		Assert.DoesNotContain("se_catch", Output);
	}
}
