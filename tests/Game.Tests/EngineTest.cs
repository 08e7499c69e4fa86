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

	/// <summary>Frames a wait may take, not counting those while a web request is on its way.</summary>
	const int FrameCap = 50000;

	/// <summary>
	/// Counts one frame of a wait; false once the wait has taken FrameCap frames. A frame while a
	/// web request is on its way is not counted and lets the server's threads run a moment.
	/// </summary>
	protected static bool Within(ref int frames)
	{
		if (!Engine.WebRequestsRunning) return ++frames < FrameCap;
		System.Threading.Thread.Sleep(1);
		return true;
	}

	/// <summary>Runs engine frames until done; false past the frame cap.</summary>
	protected static bool RunUntil(System.Func<bool> done)
	{
		for (int frames = 0; !done(); Engine.Step()) if (!Within(ref frames)) return false;
		return true;
	}

	protected static T Make<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}
}
