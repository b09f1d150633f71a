/*
 * Checks CommonManager's random helper and its button lock. The lock decides whether a press,
 * counted by the printed url lines, or the back key takes effect.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CommonManagerTest : GameTest
{
	static CommonManager Common { get { return SingletonMonoBehaviour<CommonManager>.Instance; } }

	int Urls() { return Output.Split('\n').Count(l => l.StartsWith("[url] ")); }

	[Fact]
	public void RandomRangeSkipsTheExcludedValueAndReachesBothEnds()
	{
		Load("title", 0.1f);
		// Each key is the value to exclude, and -1 excludes nothing. Both 1 and 4 must appear
		// within 500 draws, so the upper bound is inclusive.
		var cases = new Dictionary<int, int[]> {
			{ -1, new[] { 1, 2, 3, 4 } }, { 1, new[] { 2, 3, 4 } }, { 2, new[] { 1, 3, 4 } }, { 4, new[] { 1, 2, 3 } } };
		foreach (var c in cases)
		{
			var seen = new SortedSet<int>();
			for (int i = 0; i < 500; i++)
				seen.Add(Common.GetRandomRange(1, 4, c.Key));
			Assert.Equal(c.Value, seen);
		}
	}

	[Fact]
	public void ButtonLockIsBusyWhileItRunsAndHoldsBackTheBackKey()
	{
		Load("title", 0.5f); // the title locks presses for 1 s
		Engine.Press("OnReview");
		Assert.Equal(0, Urls());
		Engine.Run(0.6f);
		Engine.Press("OnReview"); // free: opens and locks 0.2 s
		Engine.Press("OnReview");
		Assert.Equal(1, Urls());
		Engine.Run(0.25f);
		Engine.Press("OnReview");
		Assert.Equal(2, Urls());
		// Releasing the lock lets the very next press through at once.
		Common.NotButton();
		Engine.Press("OnReview");
		Assert.Equal(3, Urls());

		Load("collect", 1f);
		Assert.False(Common.IsButton(1f));
		// This Escape comes while the freshly loaded scene still holds the lock. It is dropped
		// rather than delayed, so the scene stays collect even after 1.5 s.
		Engine.Key(KeyCode.Escape);
		Engine.Run(1.5f);
		Assert.Equal("collect", Application.loadedLevelName);
		Engine.Key(KeyCode.Escape);
		Engine.Run(1f);
		Assert.Equal("title", Application.loadedLevelName);
		Assert.DoesNotContain("[exception]", Output);
	}
}
