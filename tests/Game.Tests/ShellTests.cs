using System.IO;
using UnityEngine;
using Xunit;

public class ShellTests : EngineTest
{
	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

	[Fact]
	public void TheTestSceneOpensAFourButtonDialogOnPressAndWaitsForItsAnswer()
	{
		BelvarexTest test = new GameObject("test").AddComponent<BelvarexTest>();
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.ResetInput();
		Dialog dlg = Object.FindObjectOfType<Dialog>();
		Assert.NotNull(dlg);
		Frames(10);
		dlg.OnButton4();
		Frames(20);
		Assert.Equal(DlgButton.Button4, dlg.button);
		Assert.Equal(Dialog.Mode.Deactive, dlg.dmode);
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.ResetInput();
		Assert.Equal(2, Object.FindObjectsOfType<Dialog>().Length);
	}

	[Fact]
	public void ChangeSceneLoadsTheNamedSceneKeepsTheResidentAndFadesIn()
	{
		int built = 0;
		Engine.Scenes["MAIN_MENU"] = () => { built++; new GameObject("menu root"); };
		Singleton<ApplicationRTD.SceneManager>.Instance.LoadResident();
		GameObject old = new GameObject("title root");
		ResidentManager.Instance.FadeOut(0.1f, Dialog.eLoadingType.NORMAL);
		Frames(10);
		Assert.True(ResidentManager.Instance.isEffectEnd);
		ApplicationRTD.SceneManager.ChangeScene(GlobalDefines.SCENE_INDEX.MAIN_MENU);
		Assert.False(ApplicationRTD.SceneManager.isLoaded);
		Frames(2);
		Assert.Equal("MAIN_MENU", Application.loadedLevelName);
		Assert.Equal(1, built);
		Assert.True(old == null);
		Assert.True(ApplicationRTD.SceneManager.isLoaded);
		Assert.False(ResidentManager.Instance.isEffectEnd);
		Frames(40);
		Assert.True(ResidentManager.Instance.isEffectEnd);
		Assert.NotNull(GameObject.Find("menu root"));
	}

}
