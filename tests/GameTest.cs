// Each test starts from an empty engine, room and prefs, and fails on any exception a script threw.
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		EngineHost.Clear();
		UnityEngine.Random.InitState(1);
	}

	public virtual void Dispose()
	{
		Assert.Empty(EngineHost.Errors);
	}

	// Builds the example's scene of a mode, joins its room and plays the first frame (the spawn).
	protected static GameScene Spawn(int mode)
	{
		var scene = GameScene.Build(mode);
		scene.Join();
		EngineHost.Frame();
		return scene;
	}

	// Unity's resume call (pause false) keeps the room; only a pause leaves it.
	protected static void OnlyPauseLeavesRoom(GameObject view)
	{
		view.SendMessage("OnApplicationPause", false);
		EngineHost.Frame();
		Assert.True(PhotonNetwork.inRoom);
		view.SendMessage("OnApplicationPause", true);
		EngineHost.Frame();
		Assert.False(PhotonNetwork.connected);
	}
}
