using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine (no objects, clock at zero) with the resident objects that
/// the title scene makes for the whole run (ApplicationRTD.SceneManager.LoadResident), and no quest
/// left halfway.
/// </summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		Engine.Reset();
		SaveDataManager.SaveFuncGameRestoreClear();
		new GameObject("SceneManager").AddComponent<ApplicationRTD.SceneManager>().LoadResident();
	}

	protected static T Make<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}
}
