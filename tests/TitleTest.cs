/*
 * Checks the title screen: what it shows from the save, starting into the tutorial or a mode, the
 * daily present and its movie redraw, the sound switches, the name, the share and link buttons,
 * and the back key. Press wraps Engine.Press, asserts that it returned 1, then waits out the
 * button lock. Title and Chara look up their objects on every use, so they follow each scene
 * reload. Main and Charactor rows are set with Sql before Load, and dates go through Day in the
 * yyyyMMdd form that PLAYDATE is compared in.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTest : GameTest
{
	static TitleGUI Title { get { return UnityEngine.Object.FindObjectOfType<TitleGUI>(); } }
	static CharactorManager Chara { get { return SingletonMonoBehaviour<CharactorManager>.Instance; } }
	/// <summary>
	/// This is the local date shifted by days; Day(-1) gives yesterday as yyyyMMdd, and PLAYDATE is
	/// compared as an int of that form.
	/// </summary>
	static string Day(int days) { return DateTime.Now.AddDays(days).ToString("yyyyMMdd"); }

	// A button press, then time for its lock to end.
	static void Press(string method, int? val = null, float wait = 0.3f)
	{
		// Any count other than 1 fails the test here.
		Assert.Equal(1, Engine.Press(method, val));
		Engine.Run(wait);
	}

	bool PresentShown() { return Field<Button>(Title, "button_present").gameObject.activeSelf; }

	[Fact]
	public void TitleOpensWithTheSaveAndThePresentOnlyBeforeToday()
	{
		// The switches SE 0, BGM 1 and VOICE 0 appear as the volume printed after each sound name.
		Sql("update Main set SE = 0, BGM = 1, VOICE = 0, NAME = 'Alice', NO = 7, PLAYDATE = " + Day(-1));
		Sql("insert into Charactor values (7, 0, 0, 0, 0)");
		Load("title");
		Assert.Equal("Alice", Field<InputField>(Title, "text_name").text);
		Assert.Equal(7, Chara.GetNo());
		// Adding 7 makes three characters, with 2 owned and 3 not.
		Assert.Equal(3, Chara.GetCharaCount());
		Assert.True(Chara.IsChara(2) && !Chara.IsChara(3));
		Assert.Contains("[sound] bgm_title 1", Output);
		Assert.Matches(@"\[sound\] voice_title[1-4] 0", Output);
		Press("OnOption");
		Assert.Contains("[sound] se_button 0", Output);
		// With PLAYDATE set to yesterday the present button shows; after setting it to today and
		// reloading, the button is hidden.
		Assert.True(PresentShown());

		Sql("update Main set PLAYDATE = " + Day(0));
		Load("title");
		Assert.False(PresentShown());
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void FirstStartPlaysTheTutorialLaterStartsTheChosenMode()
	{
		Load("title");
		// TUTORIAL starts at 0, so the first OnStart saves 1 and plays the tutorial as mode 0 even
		// though 2 was asked; the second start uses mode 2.
		Press("OnStart", 2, 1.5f);
		Assert.Equal(1, Main("TUTORIAL"));
		Assert.Equal(0, SingletonMonoBehaviour<CommonManager>.Instance.GetMode());
		Assert.Equal("play", Application.loadedLevelName);

		Load("title");
		Press("OnStart", 2, 1.5f);
		Assert.Equal(2, SingletonMonoBehaviour<CommonManager>.Instance.GetMode());
		Assert.Equal("play", Application.loadedLevelName);
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void PresentSavesANewCharacterForToday()
	{
		Load("title");
		Press("OnPresent", null, 3.2f);
		int no = Field<int>(Title, "get_no");
		Assert.InRange(no, 3, 110); // the seed draws one not owned
		Assert.Single(Sql("select NO from Charactor where NO = " + no).Rows);
		Assert.True(Chara.IsChara(no));
		Assert.Equal(3, Chara.GetCharaCount());
		// The draw saves today as PLAYDATE, which hides the button on later visits that day.
		Assert.Equal(int.Parse(Day(0)), Main("PLAYDATE"));
		Assert.Equal("NEW!", Field<Text>(Title, "text_present_new").text);
		Assert.Equal("No." + no, Field<Text>(Title, "text_present_no").text);
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void MovieAfterAnOwnedPresentDrawsAgain()
	{
		// The recursive query inserts 3 to 110, so together with the two of a fresh save all 110
		// characters are owned.
		Sql("with recursive n(x) as (select 3 union all select x + 1 from n where x < 110) insert into Charactor select x, 0, 0, 0, 0 from n");
		// Whether an owned draw offers the movie is random: new title visits until one does.
		Button movie = null;
		// There are at most ten title visits; since every draw is owned, text_present_new stays
		// empty.
		for (int i = 0; i < 10 && !(movie && movie.gameObject.activeSelf); i++)
		{
			Load("title");
			Press("OnPresent", null, 3.2f);
			movie = Field<Button>(Title, "button_present_movie");
		}
		Assert.Equal("", Field<Text>(Title, "text_present_new").text);
		Assert.True(movie.gameObject.activeSelf);
		ClearOutput();
		Press("OnPresentMovie", null, 3.2f);
		Assert.False(movie.gameObject.activeSelf);
		Assert.Single(Regex.Matches(Output, @"\[sound\] se_get_new"));
		// The movie redraw plays se_get_new once yet adds no row, since every character is already
		// owned.
		Assert.Equal(110, Sql("select NO from Charactor").Rows.Count);
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void OptionsSaveTheSwitchesAndSetTheVolumes()
	{
		Sql("update Main set TUTORIAL = 1");
		// Pressing with 1 turns each switch off and pressing with 0 turns it on, so the saved
		// value is 1 - val; the second pass starts from the play scene.
		foreach (int val in new[] { 1, 0 })
		{
			Load("title");
			Press("OnOption");
			Press("OnSe", val);
			Press("OnBgm", val);
			Press("OnVoice", val);
			int on = 1 - val;
			Assert.Equal(new[] { on, on, on }, new[] { Main("SE"), Main("BGM"), Main("VOICE") });
			// the play screen's sounds show the volumes
			ClearOutput();
			// The play screen's start sound, music and ready voice then print that volume.
			Press("OnStart", 1, 2.2f);
			Assert.Contains("[sound] se_start " + on, Output);
			Assert.Contains("[sound] bgm_play " + on, Output);
			Assert.Contains("[sound] voice_ready " + on, Output);
		}
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void NameIsSavedAndRenamesThePlayersRankingRows()
	{
		string file = Path.Combine(save_path, "ncmb", "Ranking.json");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, "[{\"objectId\":\"p\",\"Mode\":1,\"Name\":\"old\",\"Score\":5,\"Cheat\":0},"
			+ "{\"objectId\":\"a\",\"Mode\":2,\"Name\":\"old\",\"Score\":6,\"Cheat\":0},"
			+ "{\"objectId\":\"x\",\"Mode\":1,\"Name\":\"other\",\"Score\":7,\"Cheat\":0}]");
		Sql("update Main set ID_PUZZLE = 'p', ID_ACTION = 'a'");
		Load("title");
		InputField field = GameObject.Find("InputFieldName").GetComponent<InputField>();
		// Renaming changes the rows whose objectId matches ID_PUZZLE or ID_ACTION, across both
		// modes, and leaves x alone; an empty name is replaced by the default in both the field
		// and the save.
		foreach (string name in new[] { "Bob", "" })
		{
			field.text = name;
			Press("OnName");
			string saved = name == "" ? "名無し" : name;
			Assert.Equal(saved, field.text);
			Assert.Equal(saved, (string)Sql("select NAME from Main").Rows[0]["NAME"]);
			string[] names = JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateArray()
				.Select(e => e.GetProperty("Name").GetString()).ToArray();
			Assert.Equal(new[] { saved, saved, "other" }, names);
		}
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void ShareAndLinksOpenTheirPages()
	{
		Load("title");
		Press("OnPresent", null, 3.2f);
		int no = Field<int>(Title, "get_no");
		ClearOutput();
		foreach (string m in new[] { "OnTwitter", "OnTwitterGet", "OnReview", "OnDeveloper", "OnFollow", "OnHp" })
			Press(m);
		// Each button prints one [url] line; the lines are picked from the output and unescaped
		// after the six-character prefix.
		string[] urls = Output.Split('\n').Where(l => l.StartsWith("[url] "))
			.Select(l => Uri.UnescapeDataString(l.Substring(6).Trim())).ToArray();
		Assert.Equal(6, urls.Length);
		Assert.StartsWith(SocialManager.TWEET_URL + "パズルで遊んでいます", urls[0]);
		Assert.StartsWith(SocialManager.TWEET_URL + "No." + no + " " + Chara.GetName(no), urls[1]);
		// OnReview, OnDeveloper, OnFollow and OnHp open fixed pages, with OnHp opening BGM_URL.
		Assert.Equal(new[] { SocialManager.STORE_URL, SocialManager.DEVELOPER_URL, SocialManager.FOLLOW_URL, SocialManager.BGM_URL }, urls.Skip(2));
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void BackKeyClosesOptionsQuitsTheTitleAndReturnsFromOtherScreens()
	{
		Load("title");
		Press("OnCollect", null, 1.5f);
		Assert.Equal("collect", Application.loadedLevelName);
		// Escape on the collect screen returns to the title after the scene change.
		Engine.Key(KeyCode.Escape);
		Engine.Run(2f);
		Assert.Equal("title", Application.loadedLevelName);

		Press("OnOption", null, 0.5f);
		Transform group = Field<GameObject>(Title, "group_title").transform;
		// Options slide group_title to x 1400; the first Escape slides it back to 0 without
		// quitting, and the second quits at once.
		Assert.Equal(1400f, group.localPosition.x);
		Engine.Key(KeyCode.Escape);
		Engine.Run(0.5f);
		Assert.Equal(0f, group.localPosition.x);
		Assert.DoesNotContain("[quit]", Output);
		Engine.Key(KeyCode.Escape);
		Assert.Contains("[quit]", Output);
		Assert.DoesNotContain("[exception]", Output);
	}
}
