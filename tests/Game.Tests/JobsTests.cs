using System;
using Prime31;
using UnityEngine;
using Xunit;
using M = UIMainMenu.MENU_MODE;

/// <summary>
/// Jobs of the main menu played with a user's taps from the world map the login ends on: the
/// world change, the event icon over the maps and the friend search's SNS share.
/// </summary>
public class JobsTests : SceneTest
{
	static MainMenu Menu { get { return MainMenu.Instance; } }


	static T Screen<T>() where T : UIMenuCtrl { return (T)Array.Find(Menu.m_MenuCtrls, c => c is T); }

	/// <summary>The stand-in server has two worlds; the button swaps between them.</summary>
	[Fact]
	public void TheWorldButtonTakesTheMapToTheOtherWorldAndBack()
	{
		EnterMenu();
		Collider button = GameObject.Find("m_WorldButtonCollision").GetComponent<Collider>();
		Until(() => button.enabled);
		Tap("m_WorldButtonCollision");
		Until(() => !button.enabled);
		Until(() => button.enabled);
		Assert.Equal(2u, ClientData.m_QuestWorldID);
		Assert.Equal("The sunken isles", Menu.m_TitleLabel.text);
		Assert.Null(GameObject.Find("Field_1"));
		Tap("Field_2");
		Until(() => Menu.m_MenuMode == M.FIELD_MAP && Menu.IsMenuChangeEnable());
		Assert.NotNull(GameObject.Find("Area_3"));

		Tap("BackButton");
		Until(() => Screen<MMWorldMap>().menuActive && button.enabled);
		Tap("m_WorldButtonCollision");
		Until(() => !button.enabled);
		Until(() => button.enabled);
		Assert.NotNull(GameObject.Find("Field_1"));
		Assert.Equal(1u, ClientData.m_QuestWorldID);
	}

	[Fact]
	public void TheEventIconOnEitherMapLeadsToTheEventAreaList()
	{
		EnterMenu();
		Collider icon = GameObject.Find("EventIcon").GetComponent<Collider>();
		Assert.True(icon.enabled);
		Tap("EventIcon");
		Until(() => Menu.m_MenuMode == M.SELECT_AREA_EVENT && Menu.IsMenuChangeEnable());
		Assert.False(icon.enabled);

		Tap("Tab_Area");
		Until(() => Screen<MMWorldMap>().menuActive && icon.enabled);
		Tap("Field_1");
		Until(() => Screen<MMFieldMap>().menuActive && icon.enabled);
		Tap("EventIcon");
		Until(() => Menu.m_MenuMode == M.SELECT_AREA_EVENT && Menu.IsMenuChangeEnable());
		Assert.False(icon.enabled);
	}

	/// <summary>Nobody is signed in to the SNS stand-ins, so each share tap asks for the sign-in.</summary>
	[Fact]
	public void TheSnsSharesAskForTheSignInAndPostNothingWhileNobodyIsSignedIn()
	{
		EnterMenu();
		Tap("Tab_Friend");
		Until(() => Menu.m_MenuMode == M.FRIEND_MENU && Menu.IsMenuChangeEnable());
		Tap("ClickFriendSearch");
		MMFriendSearch search = Screen<MMFriendSearch>();
		Until(() => Menu.m_MenuMode == M.FRIEND_SEARCH && search.menuActive);
		int twitter = TwitterAndroid.LoginRequests, facebook = FacebookAndroid.LoginRequests;
		Tap("m_TwitterButton");
		Tap("m_FaceBookButton");
		Frames(30);
		Assert.Equal(twitter + 1, TwitterAndroid.LoginRequests);
		Assert.Equal(facebook + 1, FacebookAndroid.LoginRequests);
		Assert.True(search.menuActive);
	}
}
