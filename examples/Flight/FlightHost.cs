// Does the flight game's and mod loader's part: loads the mod, hands it menu values and flies the actors.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class FlightHost
{
	/// <summary>
	/// The arguments are altitude, climb, "up" for gear up, missile distance (0 for none) and
	/// missile speed, and from the sixth on the menu values. The loop runs at most 10 steps of 0.5
	/// s and stops early once the plane dies.
	/// </summary>
	public static void Main(string[] args)
	{
		var mod = Load(AppDomain.CurrentDomain.BaseDirectory, args.Skip(5).Select(float.Parse).ToArray());
		var plane = Spawn(float.Parse(args[0]), float.Parse(args[1]), args[2] == "up");
		var missile = args[3] == "0" ? null : SpawnMissile(plane, float.Parse(args[3]), float.Parse(args[4]));
		for (int step = 1; step <= 10 && plane.alive; step++)
		{
			Step(mod, plane, missile);
			Console.WriteLine($"t={step * 0.5f} altitude={plane.transform.position.y} missile={(missile == null ? "-" : (missile.transform.position.x - plane.transform.position.x).ToString())} timeScale={Time.timeScale} music={(mod.GetComponent<AudioSource>().isPlaying ? "on" : "off")} alive={plane.alive}");
		}
	}

	/// <summary>
	/// The working directory moves to the game folder, so the mod resolves relative paths from
	/// there. Target list and time scale are reset on every call. Menu values go, in order, to the
	/// float settings in the order ModLoaded created them, so there must be no more values than
	/// settings.
	/// </summary>
	public static GameObject Load(string gameFolder, params float[] menuValues)
	{
		Directory.SetCurrentDirectory(gameFolder);
		TargetManager.instance = new TargetManager();
		Time.timeScale = 1f;
		var mod = new GameObject();
		mod.AddComponent<Slowmotion>().ModLoaded();
		for (int i = 0; i < menuValues.Length; i++)
		{
			VTOLAPI.settingsMenu.floatSettings[i](menuValues[i]);
		}
		return mod;
	}

	/// <summary>
	/// The plane always flies along +x at 100. It is added to the target list and becomes the
	/// player's vehicle, and its velocity is set on both the Actor and the Rigidbody.
	/// </summary>
	public static Actor Spawn(float altitude, float climb, bool gearUp)
	{
		var vehicle = new GameObject();
		vehicle.transform.position = new Vector3 { y = altitude };
		vehicle.AddComponent<GearAnimator>().state = gearUp ? GearAnimator.GearStates.Up : GearAnimator.GearStates.Down;
		var plane = vehicle.AddComponent<Actor>();
		plane.velocity = vehicle.AddComponent<Rigidbody>().velocity = new Vector3 { x = 100f, y = climb };
		TargetManager.instance.allActors.Add(plane);
		VTOLAPI.playersVehicle = vehicle;
		return plane;
	}

	/// <summary>
	/// The missile starts distance ahead along x and moves toward -x at speed, so a negative speed
	/// moves it away. Distance 500 and speed 100 close the gap by 100 per 0.5 s step, since the
	/// plane moves +50 and the missile -50.
	/// </summary>
	public static Actor SpawnMissile(Actor plane, float distance, float speed)
	{
		var missile = new GameObject().AddComponent<Actor>();
		missile.transform.position = plane.transform.position + new Vector3 { x = distance };
		missile.velocity = new Vector3 { x = -speed };
		missile.team = Teams.Enemy;
		missile.role = Actor.Roles.Missile;
		TargetManager.instance.allActors.Add(missile);
		return missile;
	}

	// A physics step of 0.5 s.
	public static void Step(GameObject mod, Actor plane, Actor missile)
	{
		// Moves every registered actor, the plane included, by half its velocity.
		TargetManager.instance.allActors.ForEach(actor => actor.transform.position += actor.velocity * 0.5f);
		// The plane dies at or below y = 0, or when the missile is within 10 along x. The &= keeps
		// a dead plane dead.
		plane.alive &= plane.transform.position.y > 0f && (missile == null || missile.transform.position.x - plane.transform.position.x > 10f);
		// The mod's FixedUpdate runs after the positions are updated, so it sees this step's
		// state.
		mod.SendMessage("FixedUpdate");
	}
}
