/*
 * Drives the main menu's multiplayer screens by taps, waiting for each menu mode and screen before
 * the next step. Shows and Screen read state through MainMenu.Instance: the current mode, and the
 * controller of a given type among m_MenuCtrls. ToIntro is the common start, going from the world
 * map through the multiplayer icon and its first-time message to an active intro screen. Both the
 * host and guest paths end at the connect error before any room is joined.
 */
using System;
using NetworkLib;
using UnityEngine;
using Xunit;
using M = UIMainMenu.MENU_MODE;

/// <summary>
/// Multiplayer from the main menu as the start builds it, on the offline Photon: the map's
/// multiplayer icon, the intro, the host's field map and quest list, the guest's room list.
/// </summary>
public class MultiSceneTests : SceneTest
{
	static MainMenu Menu { get { return MainMenu.Instance; } }

	/// <summary>
	/// Waits for both the mode and IsMenuChangeEnable, so the caller goes on only once the menu
	/// change has finished.
	/// </summary>
	static void Shows(M mode) { Until(() => Menu.m_MenuMode == mode && Menu.IsMenuChangeEnable()); }

	/// <summary>
	/// Array.Find gives null when no controller has type T, and the cast passes the null on.
	/// </summary>
	static T Screen<T>() where T : UIMenuCtrl { return (T)Array.Find(Menu.m_MenuCtrls, c => c is T); }

	/// <summary>From the world map through the multiplayer icon to the intro's buttons, its first-time words answered.</summary>
	static MMMultiIntro ToIntro()
	{
		EnterMenu();
		Tap("MultiIcon");
		Until(() => Menu.m_MenuMode == M.MULTI_INTRO);
		// The first visit shows the intro's first-time message, which is answered before waiting
		// for the intro to become active.
		Assert.Equal(GameText.Get("MULTI_TUTO_INTRO"), Asked().Messages[0].text);
		TapButton1(Asked());
		MMMultiIntro intro = Screen<MMMultiIntro>();
		Until(() => intro.menuActive);
		return intro;
	}

	[Fact]
	public void TheMultiplayerIconOpensTheIntroWithTheMultiplayerMasters()
	{
		ToIntro();
		// These medal and contribution records come with the scene's multiplayer masters; the test
		// sets none of them.
		Assert.Equal(new uint[] { 1, 2, 3 }, ClientData.GetMultiQuestMasterRecord(5001).GetMedals());
		Assert.Equal(21, ClientData.GetMultiContributionMasterRecord(2).type);
	}

	[Fact]
	public void TheInviteButtonHandsTheInvitationToTheSnsAppAndTheIntroWaitsTillTheGameComesBack()
	{
		UIMultiInvite invite = SceneKit.Get<UIMultiInvite>(ToIntro(), "m_Invite");
		// Waits until the invite is displayed and no longer playing before tapping.
		Until(() => invite.IsDisplay() && !invite.IsPlaying());
		Tap("InviteButton");
		Assert.True(invite.IsWaitingSNS());
		// The invitation leaves as a URL carrying the escaped invite message, which the test finds
		// in Log.
		Assert.Contains("line://msg/text/" + Uri.EscapeDataString(GameText.Get("MULTI_INVITE_MESSAGE")), Log);
		// IsWaitingSNS turns false again without further input.
		Until(() => !invite.IsWaitingSNS());
	}

	[Fact]
	public void DuringMultiplayerMaintenanceTheIconSaysSoAndTheMapStays()
	{
		EnterMenu();
		// Maintenance is switched on after the menu is up, so only the icon tap meets it.
		Server.MultiMaintenance = true;
		Tap("MultiIcon");
		Assert.Equal(GameText.Get("MMM_ERROR_MAINTENANCE"), Asked().Messages[0].text);
		TapButton1(Asked());
		Until(() => Screen<MMWorldMap>().menuActive);
		Assert.Equal(M.WORLD_MAP, Menu.m_MenuMode);
	}

	[Fact]
	public void HostChoosesAnAreaAndAQuestWhichCannotConnectAndBackZoomsOutToTheField()
	{
		ToIntro();
		Tap("HostButton");
		Until(() => Menu.m_MenuMode == M.MULTI_FIELD_MAP);
		TapButton1(Asked());	// the field map's first-time words
		GameObject area = null;
		Until(() => (area = GameObject.Find("Area_100")) != null && Screen<MMMultiFieldMap>().menuActive);
		GameObject[] difficulty = SceneKit.Get<GameObject[]>(area.GetComponent<UIMultiAreaIcon>(), "m_DifficultyIcons");
		// Area 100 shows only its middle difficulty icon.
		Assert.Equal(new[] { false, true, false }, Array.ConvertAll(difficulty, d => d.activeSelf));

		Tap("Area_100");
		Shows(M.MULTI_QUEST_SELECT);
		MMMultiQuestSelect list = Screen<MMMultiQuestSelect>();
		Until(() => list.menuActive);
		Assert.Equal("The dragon's nest", Menu.m_TitleLabel.text);
		Assert.Equal("The dragon lord", GameObject.Find("Quest_5002").GetComponentInChildren<UILabel>().text);
		Tap("Quest_5001");
		Assert.Equal(GameText.Get("MMM_ERROR_CONNECT"), Asked().Messages[0].text);
		// The failed connection leaves matching outside multiplay.
		Assert.Equal(MatchingManager.State.OUTSIDE_MULTIPLAY, MatchingManager.GetInstance().currentState);
		TapButton1(Asked());
		Until(() => list.menuActive);

		Tap("BackButton");
		Shows(M.MULTI_FIELD_MAP);
		// Back lands on the field map and records quest select as the mode it came from.
		Assert.Equal(M.MULTI_QUEST_SELECT, Menu.m_BeforeMode);
		Until(() => Screen<MMMultiFieldMap>().menuActive);
	}

	[Fact]
	public void GuestFindsNoRoomsCannotConnectAndBackReturnsToTheIntro()
	{
		ToIntro();
		Tap("GuestButton");
		Until(() => Menu.m_MenuMode == M.MULTI_ROOM_SELECT);
		// The connect error is already up when room select opens.
		Assert.Equal(GameText.Get("MMM_ERROR_CONNECT"), Asked().Messages[0].text);
		MMMultiRoomSelect rooms = Screen<MMMultiRoomSelect>();
		Assert.Equal(1, rooms.m_Grid.transform.childCount);	// the hidden row template only
		TapButton1(Asked());
		Until(() => rooms.menuActive);

		Tap("BackButton");
		Shows(M.MULTI_INTRO);
		Until(() => Screen<MMMultiIntro>().menuActive);
	}
}
