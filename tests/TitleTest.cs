using System;
using UnityEngine;
using Xunit;

public class TitleTest : GameTest
{
	[Fact]
	public void TitleOpensWithTheSavedSettingsAndNoPresentWhenTakenToday()
	{
		Sql("update Main set SE = 0, NAME = 'Alice', PLAYDATE = " + DateTime.Now.ToString("yyyyMMdd"));
		Sql("insert into Charactor values (7, 0, 0, 0, 0)");
		Load("title");

		Assert.Equal("Alice", GameObject.Find("InputFieldName").GetComponent<UnityEngine.UI.InputField>().text);
		Assert.Equal(3, SingletonMonoBehaviour<CharactorManager>.Instance.GetCharaCount());
		Assert.Contains("[sound] bgm_title 1", Output);
		Engine.Press("OnOption");
		Assert.Contains("[sound] se_button 0", Output);
		Assert.False(Field<UnityEngine.UI.Button>(UnityEngine.Object.FindObjectOfType<TitleGUI>(), "button_present").gameObject.activeSelf);
		Assert.DoesNotContain("[exception]", Output);
	}
}
