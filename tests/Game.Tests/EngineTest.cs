using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty engine: no objects, clock at zero.</summary>
public abstract class EngineTest
{
	protected EngineTest() { Engine.Reset(); }

	protected static T Make<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}
}
