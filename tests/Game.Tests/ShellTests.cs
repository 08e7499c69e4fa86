using System.IO;
using UnityEngine;
using Xunit;

public class ShellTests : EngineTest
{
	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

	[Fact]
	public void ADialogOpensIsAnsweredByItsButtonAndCloses()
	{
		Dialog dlg = Dialog.Open2B("LD_DOWNLOAD", "BTN_YES", "BTN_NO");
		Frames(10);
		Assert.Equal(Dialog.Mode.Stay, dlg.dmode);
		Assert.True(Dialog.IsOpenDialog());
		Assert.Equal(GameText.Get("LD_DOWNLOAD"), dlg.Messages[0].text);
		UIButtonMessage[] buttons = dlg.GetComponentsInChildren<UIButtonMessage>();
		buttons[1].SendMessage("OnClick");
		Frames(20);
		Assert.Equal(DlgButton.Cancel, dlg.button);
		Assert.Equal(Dialog.Mode.Deactive, dlg.dmode);
		Assert.False(Dialog.IsOpenDialog());
	}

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

	[Fact]
	public void TextsComeFromTheDataFileAndAMissingKeyShowsItself()
	{
		string text = GameText.Get("LD_DOWNLOAD");
		Assert.False(string.IsNullOrEmpty(text));
		Assert.NotEqual("LD_DOWNLOAD", text);
		string s;
		Assert.False(GameText.GetText("NO_SUCH_KEY", out s));
		Assert.Equal("NO_SUCH_KEY", GameText.Get("NO_SUCH_KEY"));
	}

	[Fact]
	public void ASoundEffectPlaysItsClipFromTheSoundBundle()
	{
		string dir = Path.Combine(Application.persistentDataPath, "AssetBundle");
		Directory.CreateDirectory(dir);
		File.WriteAllBytes(Path.Combine(dir, "sound00"), new byte[] { 1 });
		try
		{
			SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDGetTreasure);
			AudioSource source = System.Array.Find(SoundManager.Instance.GetComponentsInChildren<AudioSource>(), a => a.clip != null);
			Assert.Equal("se_get_treasure", source.clip.name);
			Assert.False(source.loop);
		}
		finally
		{
			File.Delete(Path.Combine(dir, "sound00"));
		}
	}

	[Fact]
	public void WithoutTheSoundBundleNothingPlays()
	{
		SoundManager.Instance.PlaySE(SoundManager.SEID.SEIDButtonOK);
		Assert.DoesNotContain(SoundManager.Instance.GetComponentsInChildren<AudioSource>(), a => a.clip != null);
	}
}
