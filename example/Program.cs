// The start: builds the scene of a mode (default 4, freeplay coins), joins a room, plays frames
// and prints what a player sees.
using System;
using UnityEngine;

/// <summary>
/// Builds the scene for the mode given as the first argument (4 when there is none), joins its
/// room, and plays one frame then one second. It exits with 1 when no car has spawned. Otherwise it
/// pushes the car forward at 20 along z and prints the speed label. In mode 4 it waits 60 s, puts
/// the car on the view and prints score and money. The exit code is 1 if the host logged any error.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		// A non-numeric argument makes int.Parse throw before any scene is built.
		int mode = args.Length > 0 ? int.Parse(args[0]) : 4;
		var scene = GameScene.Build(mode);
		scene.Join();
		EngineHost.Frame();
		EngineHost.Play(1);
		if (scene.Car == null)
		{
			Console.WriteLine("no car spawned");
			return 1;
		}
		Console.WriteLine("car spawned: " + scene.Car.name + " at " + scene.Car.transform.position);
		scene.Car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 20);
		EngineHost.Play(0.5f);
		Console.WriteLine("speed: " + UIObject.instance.speedLabel.text);
		if (mode == 4)
		{
			EngineHost.Play(60);
			scene.Car.transform.position = scene.view.transform.position;
			// Calls the view's OnTriggerEnter directly with the car's trigger collider, so the
			// pickup runs without waiting for a physics contact.
			scene.view.SendMessage("OnTriggerEnter", scene.Car.GetComponent<LerpCar>().trigger);
			EngineHost.Frame();
			Console.WriteLine("coin taken: score " + UIObject.instance.freeplayLable.score.text + ", money " + UIObject.instance.freeplayLable.money.text);
		}
		foreach (var e in EngineHost.Errors)
			Console.WriteLine("error: " + e);
		return EngineHost.Errors.Count == 0 ? 0 : 1;
	}
}
