/*
 * Drives the collection screen and the reset action through the stub engine, then checks both what
 * the screen shows and what ends up in the database. Each test seeds rows with Sql, starts from
 * the title scene with Load, and then presses buttons, runs frames or taps screen pixels. It reads
 * back text, selection markers, stored values and the printed output. A cell can only be tapped
 * once Cell has given it a collider and a place, because the stub's OverlapPoint looks for targets
 * by rect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CollectionTest : GameTest
{
	// Gives a cell the collider and tag of the prefab and puts it under screen pixel x, y.
	static GameObject Cell(string no, float x, float y)
	{
		GameObject cell = GameObject.Find("Content").transform.FindChild(no).gameObject;
		cell.AddComponent<Collider2D>();
		cell.tag = "Player";
		((RectTransform)cell.transform).sizeDelta = new Vector2(1, 1);
		// Inverts Camera.ScreenToWorldPoint, where 1920 pixels span 10 units around the centre.
		// Pixel (300, 800) becomes (-240 × 10 / 1920, -160 × 10 / 1920) = (-1.25, -0.83). Pixel
		// (800, 400) becomes (1.35, -2.92). With a 1 × 1 size, each rect reaches 0.5 either way,
		// so the two cells never overlap.
		cell.transform.position = new Vector2((x - 540) * 10 / 1920, (y - 960) * 10 / 1920);
		return cell;
	}

	/// <summary>
	/// Reads activeSelf, not activeInHierarchy, so the marker counts as shown even under an
	/// inactive parent.
	/// </summary>
	static bool Selected(GameObject cell)
	{
		return cell.transform.FindChild("ImageSelect").gameObject.activeSelf;
	}

	[Fact]
	public void CollectionShowsOwnedAndTappingAnOwnedOneChangesThePartner()
	{
		Sql("insert into Charactor values (7, 0, 0, 0, 0)");
		Load("title");
		Engine.Press("OnCollect");
		Engine.Run(2f);
		Assert.Contains("[scene] collect", Output);

		Assert.Equal("3/110", Text("TextComp"));
		Transform content = GameObject.Find("Content").transform;
		Assert.Equal(110, content.childCount);
		Func<string, string> name = no => content.FindChild(no).FindChild("TextName").GetComponent<Text>().text;
		// Owned numbers 1, 2 and 7 show names, while unowned 3 and 110 show the question-mark
		// placeholder.
		Assert.Equal("霊夢 魔理沙 ???? 小悪魔 ????", string.Join(" ", name("1"), name("2"), name("3"), name("7"), name("110")));

		GameObject one = content.FindChild("1").gameObject, seven = Cell("7", 300, 800), three = Cell("3", 800, 400);
		Assert.True(Selected(one));
		Engine.Tap(300, 800);
		Assert.Equal(7, Main("NO"));
		Assert.Equal(7, SingletonMonoBehaviour<CharactorManager>.Instance.GetNo());
		Assert.True(Selected(seven));
		Assert.False(Selected(one));
		Assert.Contains("[sound] se_get", Output);

		// Number 3 was never inserted, so tapping it must leave the partner at 7 and the marker on
		// 7.
		Engine.Tap(800, 400);
		Assert.Equal(7, Main("NO"));
		Assert.False(Selected(three));
		Assert.True(Selected(seven));

		Engine.Press("OnTwitter");
		// The shared text reaches the output URL-encoded, so it is unescaped before the
		// owned/total count is searched for.
		Assert.Contains("3/110", Uri.UnescapeDataString(Output));
		Assert.DoesNotContain("[exception]", Output);
	}

	[Fact]
	public void ResetRestoresTheStartAndKeepsOnlyTheFirstTwoCharacters()
	{
		Sql("update Main set SE = 0, BGM = 0, VOICE = 0, NAME = 'Alice', NO = 5, BEST_ACTION = 9, RANK_ACTION = 9, ID_ACTION = 'x', "
			+ "BEST_PUZZLE = 9, RANK_PUZZLE = 9, ID_PUZZLE = 'y', PLAYCOUNT = 9, REVIEW = 1, PLAYDATE = 20240101, TUTORIAL = 1");
		Sql("insert into Charactor values (5, 0, 0, 0, 0)");
		Sql("insert into Charactor values (9, 0, 0, 0, 0)");
		Load("title");
		// Exactly one active behaviour has a public parameterless Reset.
		Assert.Equal(1, Engine.Press("Reset"));

		DataRow main = Sql("select * from Main").Rows[0];
		// The row's values are joined with single spaces, so each double space marks an empty text
		// value, such as the cleared NAME.
		Assert.Equal("1 1 1  1 0 0  0 0  0 0 20000101 0", string.Join(" ", main.Values));
		DataTable chara = Sql("select NO from Charactor order by NO");
		Assert.Equal(2, chara.Rows.Count);
		// With two rows left and the second being 2, the inserted 5 and 9 are gone.
		Assert.Equal(2, (int)chara.Rows[1]["NO"]);
		Assert.DoesNotContain("[exception]", Output);
	}
}
