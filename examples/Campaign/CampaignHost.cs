// Does the campaign game's part: loads the module that SubModule.xml names, starts a game, runs mission ticks.
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;

public static class CampaignHost
{
	/// <summary>
	/// Each argument is one tick's key, in the form Tick reads, and the mission's slow-motion state
	/// is printed after each tick.
	/// </summary>
	public static void Main(string[] args)
	{
		Start(AppDomain.CurrentDomain.BaseDirectory, new Campaign());
		for (int tick = 1; tick <= args.Length; tick++)
		{
			Tick(args[tick - 1]);
			Console.WriteLine($"tick {tick}: slow motion {(Mission.Current.Scene.SlowMotionMode ? "on" : "off")}, factor {Mission.Current.Scene.SlowMotionFactor}");
		}
	}

	/// <summary>
	/// Reads the DLL and class names from the module's SubModule.xml and loads the assembly by its
	/// name without extension. The working directory then becomes bin/Win64_Shipping_Client,
	/// created if absent, before OnSubModuleLoad, so the submodule resolves relative paths from
	/// there. Behaviors can register only after OnGameStart has added them to the starter.
	/// </summary>
	public static CampaignGameStarter Start(string gameFolder, GameType gameType)
	{
		var module = new XmlDocument();
		module.Load(Path.Combine(gameFolder, "Modules/SlowMotion/SubModule.xml"));
		string dll = Path.GetFileNameWithoutExtension(module.SelectSingleNode("//DLLName/@value").Value);
		var subModule = (MBSubModuleBase)Assembly.Load(dll).CreateInstance(module.SelectSingleNode("//SubModuleClassType/@value").Value);
		Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(gameFolder, "bin/Win64_Shipping_Client")).FullName);
		subModule.OnSubModuleLoad();
		var starter = new CampaignGameStarter();
		subModule.OnGameStart(new Game { GameType = gameType }, starter);
		starter.Behaviors.ForEach(behavior => behavior.RegisterEvents());
		Mission.Current = new Mission();
		return starter;
	}

	public static void Tick(string key)
	{
		// "." means no key. Otherwise the first character is '+' for a press or '-' for a release,
		// and the rest is the key code: "+47" sets Pressed to 47 and Released to null.
		InputKey? code = key == "." ? null : (InputKey?)int.Parse(key.Substring(1));
		Mission.Current.InputManager.Pressed = key[0] == '+' ? code : null;
		Mission.Current.InputManager.Released = key[0] == '-' ? code : null;
		// Runs every listener the behaviors added, with a fixed step of 0.02 s.
		CampaignEvents.MissionTickEvent.Invoke(0.02f);
	}
}
