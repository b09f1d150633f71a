/*
 * Checks the result screen: the saved best, rank and play count, the present chance and its
 * boosts, the character draw, the ranking lists and the prompt with its voice lines. Ranking fills
 * ncmb/Ranking.json in the save folder with rows built by Row. Result then ends a puzzle game as
 * the play screen does, either saving a new best or fetching the rank of the old one, and loads
 * the result scene. Each test sets Main columns with Sql before Result loads any scene.
 * DataTableTest checks the row helper on its own, without a game.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultTest : GameTest
{
	// Puts other players' rows into the ranking server's file.
	void Ranking(params string[] rows)
	{
		Directory.CreateDirectory(Path.Combine(save_path, "ncmb"));
		// The rows are joined as given into one JSON array, replacing any earlier file.
		File.WriteAllText(Path.Combine(save_path, "ncmb", "Ranking.json"), "[" + string.Join(",", rows) + "]");
	}

	static string Row(string id, string name, int score, int mode = 1, int cheat = 0)
	{
		// Values are pasted in without escaping, so names and ids must not hold quotes; rows with
		// Cheat 1 or another Mode stay out of the puzzle ranking, as the rank tests show.
		return "{\"objectId\":\"" + id + "\",\"Mode\":" + mode + ",\"Name\":\"" + name + "\",\"Score\":" + score + ",\"Cheat\":" + cheat + "}";
	}

	// Ends a puzzle game with that score and present chance as the play screen does, then opens the result.
	ResultGUI Result(int score, int present)
	{
		Load("title");
		CommonManager common = SingletonMonoBehaviour<CommonManager>.Instance;
		DataBaseManager db = SingletonMonoBehaviour<DataBaseManager>.Instance;
		common.SetMode(1);
		// A score above BEST_PUZZLE is sent with the player's NAME and ID_PUZZLE; an equal or
		// lower score only fetches the rank of the old best.
		int best = db.GetData("BEST_PUZZLE");
		if (best < score)
			RankingManager.Instance.SaveHighScore(db.GetString("NAME"), score, db.GetString("ID_PUZZLE"));
		else
			RankingManager.Instance.FetchRank(best);
		common.SetScore(score);
		common.SetPresent(present);
		// The score and the present chance are set before the result scene loads and shows them.
		Load("result");
		return UnityEngine.Object.FindObjectOfType<ResultGUI>();
	}

	static string ChildText(Transform t, string name)
	{
		return t.FindChild(name).GetComponent<Text>().text;
	}

	[Fact]
	public void NewBestAndRankAreSavedAndThePlayCounted()
	{
		Sql("update Main set NAME = 'Alice', BEST_PUZZLE = 200, RANK_PUZZLE = 3, ID_PUZZLE = 'me', PLAYCOUNT = 2");
		// Among mode 1 rows without cheat, only a's 900 beats 500; c's 2000 has Cheat 1 and d's
		// 5000 is mode 2, so the rank goes from 3 to 2.
		Ranking(Row("a", "A", 900), Row("me", "Alice", 200), Row("b", "B", 300), Row("c", "C", 2000, 1, 1), Row("d", "D", 5000, 2));
		Result(500, 30);

		Assert.Equal(500, Main("BEST_PUZZLE"));
		Assert.Equal(2, Main("RANK_PUZZLE"));
		// Each result counts one play, so 2 becomes 3.
		Assert.Equal(3, Main("PLAYCOUNT"));
		Assert.Equal("500", Text("TextBestScore"));
		Assert.Equal("(3位→2位)", Text("TextRank"));
		Assert.Equal("30%", ChildText(GameObject.Find("ButtonPresent").transform, "Text"));
		string json = File.ReadAllText(Path.Combine(save_path, "ncmb", "Ranking.json"));
		Assert.Equal(5, Regex.Matches(json, "objectId").Count); // the player's row changed, none added
		Assert.Contains("\"Score\": 500", json);
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void BoostsAreCappedAndASureWinGivesANewCharacter()
	{
		ResultGUI result = Result(100, 30);
		Text text = Field<Text>(result, "text_present");
		Engine.Press("OnTwitterPlus");
		Engine.Run(0.3f);
		// The OnTwitterPlus boost lifts 30% to 70%; OnMovie then shows 100%, the cap, and hides
		// its button.
		Assert.Equal("70%", text.text);
		// The printed line is URL-escaped, so it is unescaped before the search.
		Assert.Contains("プレゼントの確率アップ", Uri.UnescapeDataString(Output));
		Engine.Press("OnMovie");
		Assert.Equal("100%", text.text);
		Assert.False(Field<Button>(result, "button_movie").gameObject.activeSelf);
		Engine.Run(0.3f);
		Engine.Press("OnPresent");
		Engine.Run(3f);

		Assert.Equal("NEW!", Text("TextPresentNew"));
		// TextPresentNo reads "No." followed by the number, so the first three characters are cut
		// off.
		int no = int.Parse(Text("TextPresentNo").Substring(3));
		// A fresh save holds two characters; the sure win adds one new row, making three.
		Assert.Equal(3, Sql("select NO from Charactor").Rows.Count);
		Assert.Single(Sql("select NO from Charactor where NO = " + no).Rows);
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void PresentMovieAfterAnOwnedCharacterDrawsASecondPresent()
	{
		// With 3 to 110 inserted beside the two of a fresh save, all 110 characters are owned, so
		// every draw gives an owned one.
		for (int i = 3; i <= 110; i++)
			Sql("insert into Charactor values (" + i + ", 0, 0, 0, 0)");
		// Whether an owned draw offers the movie is random: new results until one does.
		Button movie = null;
		// movie is a Unity object, so its bool test is false while it is still null; at most ten
		// fresh results are drawn.
		for (int i = 0; i < 10 && !(movie && movie.gameObject.activeSelf); i++)
		{
			ResultGUI result = Result(100, 96); // 96 + 4 of 100: a sure win
			Engine.Press("OnPresent");
			Engine.Run(3f);
			movie = Field<Button>(result, "button_present_movie");
		}
		Assert.True(movie.gameObject.activeSelf);
		ClearOutput();

		Engine.Press("OnPresentMovie");
		Engine.Run(3f);
		Assert.False(movie.gameObject.activeSelf);
		// The second present plays se_bonus exactly once.
		Assert.Single(Regex.Matches(Output, "se_bonus"));
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void RankingListsHighestFirstWithSharedRanksAndTheOwnRow()
	{
		Sql("update Main set NAME = 'Alice', BEST_PUZZLE = 700, RANK_PUZZLE = 2, ID_PUZZLE = 'me'");
		// The rows are unordered; e has Cheat 1 and f is mode 2, so neither is listed.
		Ranking(Row("b", "B", 500), Row("a", "A", 900), Row("d", "D", 100), Row("me", "Alice", 700),
			Row("c", "C", 500), Row("e", "E", 2000, 1, 1), Row("f", "F", 3000, 2));
		Result(300, 0);
		Engine.Press("OnRanking");

		Transform all = GameObject.Find("ContentRankingAll").transform;
		string list = string.Join(" ", Enumerable.Range(0, all.childCount).Select(i => all.GetChild(i))
			.Select(t => ChildText(t, "TextRank") + ChildText(t, "TextName") + ChildText(t, "TextScore")));
		// Scores sort highest first; B and C tie at 500 and share 3位, and D after them takes 5位,
		// since both tied rows are counted.
		Assert.Equal("1位A900 2位Alice700 3位B500 3位C500 5位D100", list);
		// Only the player's row, second here, gets the tinted colour; the self list shows that row
		// alone with its rank.
		Assert.Equal(new Color(1f, 0.9f, 0.7f), all.GetChild(1).GetComponent<Image>().color);
		Assert.Equal(Color.white, all.GetChild(0).GetComponent<Image>().color);
		Transform self = GameObject.Find("ContentRankingSelf").transform.GetChild(0);
		Assert.Equal("2位Alice700", ChildText(self, "TextRank") + ChildText(self, "TextName") + ChildText(self, "TextScore"));
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void ReviewPromptWaitsAndIsNotAskedAgainAfterNo()
	{
		// With PLAYCOUNT 4 this result shows the prompt with voice_onegai, and after 2 s the
		// prompt sits at y -50.
		Sql("update Main set PLAYCOUNT = 4, BEST_PUZZLE = 100");
		ResultGUI result = Result(200, 0);
		Transform prompt = Field<Image>(result, "image_review").transform;
		Assert.Contains("[sound] voice_onegai", Output);
		Engine.Run(2f);
		Assert.Equal(-50f, prompt.localPosition.y);
		// The store link opens at once, but voice_arigatou waits about a second, by which time the
		// prompt has moved out to y 1920; a yes leaves the flag at 0, so the next result asks
		// again.
		Engine.Press("OnReviewOk");
		Assert.Contains("[url] " + SocialManager.STORE_URL, Output);
		Assert.DoesNotContain("voice_arigatou", Output);
		Engine.Run(1f);
		Assert.Contains("[sound] voice_arigatou", Output);
		Assert.Equal(1920f, prompt.localPosition.y);
		Assert.Equal(0, Main("REVIEW"));

		Result(300, 0);
		// A no sets the flag to 1, so the third result plays no voice_onegai.
		Engine.Press("OnReviewNG");
		Assert.Equal(1, Main("REVIEW"));
		ClearOutput();
		Result(400, 0);
		Assert.DoesNotContain("voice_onegai", Output);
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void ButtonAndTextHelpers()
	{
		Load("title");
		Button button = new GameObject("B").AddComponent<Button>();
		Text label = button.transform.FindChild("Text").GetComponent<Text>();
		// Disabling also halves the label's alpha; enabling sets it back to 1.
		button.SetEnable(false);
		Assert.False(button.interactable);
		Assert.Equal(0.5f, label.color.a);
		button.SetEnable(true);
		Assert.True(button.interactable);
		Assert.Equal(1f, label.color.a);

		Text text = new GameObject("T").AddComponent<Text>();
		text.text = "up";
		// After 0.5 s the scale is 2.2 with alpha still 1; by 1.05 s the text has faded to 0, been
		// emptied and set back to scale 1.
		text.ScaleUp(1.2f, 1f);
		Engine.Run(0.5f);
		Assert.Equal(2.2f, text.transform.localScale.x, 3);
		Assert.Equal(1f, text.color.a, 3);
		Engine.Run(0.55f);
		Assert.Equal(0f, text.color.a, 3);
		Assert.Equal(string.Empty, text.text);
		Assert.Equal(1f, text.transform.localScale.x);

		// The text and the starting scale of 0.5 are set at once, and the scale reaches 1 within
		// 0.25 s.
		text.SetTextScale("pop", 0.5f, 0.2f);
		Assert.Equal("pop", text.text);
		Assert.Equal(0.5f, text.transform.localScale.x);
		Engine.Run(0.25f);
		Assert.Equal(1f, text.transform.localScale.x, 3);
	}

	[Fact]
	public void RankingWithoutNetworkSavesNothingButStillCallsBack()
	{
		Sql("update Main set BEST_PUZZLE = 100");
		Ranking(Row("a", "A", 900));
		string file = Path.Combine(save_path, "ncmb", "Ranking.json");
		string before = File.ReadAllText(file);
		Application.internetReachability = NetworkReachability.NotReachable;
		// 500 beats the best of 100, so the save branch runs; the file is left as it was, no id is
		// stored, yet the loading text is hidden and the ranking list stays empty.
		ResultGUI result = Result(500, 0);
		Engine.Press("OnRanking");

		Assert.Equal(before, File.ReadAllText(file));
		Assert.Equal(string.Empty, Sql("select ID_PUZZLE from Main").Rows[0]["ID_PUZZLE"]);
		Assert.False(Field<Text>(result, "text_loading").gameObject.activeSelf);
		Assert.Equal(0, GameObject.Find("ContentRankingAll").transform.childCount);
	}
}

public class DataTableTest
{
	[Fact]
	public void AddRowWithTheWrongValueCountThrows()
	{
		DataTable table = new DataTable();
		table.Columns.Add("A");
		table.Columns.Add("B");
		// One value too few or too many throws, and neither call leaves a row behind.
		Assert.Throws<IndexOutOfRangeException>(() => table.AddRow(new object[] { 1 }));
		Assert.Throws<IndexOutOfRangeException>(() => table.AddRow(new object[] { 1, 2, 3 }));
		Assert.Empty(table.Rows);
	}
}
