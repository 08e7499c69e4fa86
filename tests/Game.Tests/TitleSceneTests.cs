using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// A new user's tutorial from the TITLE scene as the start loads it: the taps on its dialogs, a
/// starter picked, a name given.
/// </summary>
public class TitleSceneTests : SceneTest
{
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// A new app: no masters, player or units yet (set before the resident objects are made).
	readonly bool m_NewApp = NewApp();

	static bool NewApp()
	{
		ClientData.ClearMasterData();
		ClientData.m_ComPlayerData = new CommunicationRTD.ComPlayerData();
		ClientData.m_PlayerUnits = null;
		ClientData.m_PartyInfo = null;
		return true;
	}

	static Installer Inst { get { return UnityEngine.Object.FindObjectOfType<Installer>(); } }
	static int Mode { get { return (int)typeof(UIBase).GetField("m_Mode", All).GetValue(Inst); } }
	static T Field<T>(string name) { return (T)typeof(Installer).GetField(name, All).GetValue(Inst); }

	/// <summary>Waits for a dialog that takes a press and taps its first button (OK); gives its message.</summary>
	static string Ok()
	{
		string text = Asked().Messages[0].text;
		Tap("Button1");
		return text;
	}

	/// <summary>Ok on a dialog that shows no second button.</summary>
	static void OkAlone()
	{
		Asked();
		Assert.Null(GameObject.Find("Button2"));
		Ok();
	}

	static void Select() { Until(() => Mode == 2 && Field<Dialog>("m_SelectDialog").dmode == Dialog.Mode.Stay); }
	static void Review() { Until(() => Field<Dialog>("m_PartyDialog").dmode == Dialog.Mode.Stay); }

	/// <summary>The title's first taps: past the welcome, a starter picked, up to its party's review.</summary>
	static void PickStarter(int starter)
	{
		Enter("TITLE");
		OkAlone();
		Select();
		// The select's OK, alone, takes no tap before a pick.
		Assert.Null(GameObject.Find("Button2"));
		Assert.False(Touchable(GameObject.Find("SelectButton")));
		Tap("Chara" + starter);
		Tap("SelectButton");
		Review();
	}

	[Fact]
	public void ReviewShowsTheChosenStarterFromTheShippedMasters()
	{
		PickStarter(1);
		UnitPanel panel = Field<UnitPanel[]>("m_UnitPanels")[0];
		Assert.Equal(ClientData.firstPlayerUnit[1].ids[0], panel.unit.master.id);
		Assert.Equal("I" + ClientData.firstPlayerUnit[1].ids[0], panel.icon.spriteName);
		// Its buttons read the game's OK and Cancel.
		Assert.Equal(new[] { "OK", "Cancel" }, Array.ConvertAll(new[] { 1, 2 }, i => Field<Dialog>("m_PartyDialog").transform.Find("Window/Button" + i + "/Label").GetComponent<UILabel>().text));
	}

	/// <summary>The party seen, then the name asked for, entered and confirmed.</summary>
	static string GiveName(string name)
	{
		Ok();
		Ok();
		Until(() => Field<Dialog>("m_NameInputDialog").dmode == Dialog.Mode.Stay);
		Field<UILabel>("m_NameInputField").text = name;
		Ok();
		return Ok();
	}

	[Fact]
	public void SignUpGrantsTheStarterSeenAndTheFirstQuestTakesItsParty()
	{
		PickStarter(2);
		GiveName("Newbie");
		Until(() => Application.loadedLevelName == "MAIN_GAME");
		Assert.Equal(80000, ClientData.m_SelectedQuest.id);
		Assert.Equal(ClientData.firstPlayerUnit[2].ids, Array.ConvertAll(ClientData.m_BattleParty, c => c == null ? 0 : c.m_UnitMaster.id)[0..3]);

		ComManager.Instance.StartCoroutine(ComManager.Instance.GetUnits());
		Until(() => ComManager.IsEnd() && ClientData.m_PlayerUnits.Count == 1);
		Assert.Equal(GlobalDefines.MainUnitNumber[2], ClientData.m_PlayerUnits[0].unit_id);
		Assert.Equal(ClientData.firstPlayerUnit[2].ids[0], GlobalDefines.MainUnitNumber[2]);
	}

	[Fact]
	public void AnEmptyNameIsAskedForAgainAndSignsNobodyUp()
	{
		PickStarter(0);
		Assert.Equal(GameText.Get("INST_NAME_ERROR"), GiveName(""));
		Assert.Equal(SaveDataManager.UUID_NA, SaveDataManager.m_UUID);
		Until(() => Field<Dialog>("m_NameInputDialog").dmode == Dialog.Mode.Stay);
		Field<UILabel>("m_NameInputField").text = "Second";
		Ok();
		Ok();
		Until(() => ClientData.m_ComPlayerData.user_name == "Second");
	}

	/// <summary>
	/// The title's dialogs show only the buttons it reads: OK on the welcome, the select and the
	/// name's, OK and Cancel (back to the select) on the party review.
	/// </summary>
	[Fact]
	public void TheDialogsShowOnlyTheButtonsTheTitleReads()
	{
		PickStarter(3);
		Tap("Button2");
		Select();
		Tap("SelectButton");
		Review();
		Ok();
		OkAlone();	// the name's message
		OkAlone();	// the name input
	}

	[Fact]
	public void TheTitleIllustrationsLoop()
	{
		Enter("TITLE");
		Animation loop = (Animation)typeof(TitleIllustManager).GetField("m_ManageAnim", All).GetValue(UnityEngine.Object.FindObjectOfType<TitleIllustManager>());
		Frames(1);
		Assert.True(loop.isPlaying);
		float end = Time.time + loop.clip.length;
		Until(() => Time.time > end);
		Frames(1);
		Assert.True(loop.isPlaying);
	}
}
