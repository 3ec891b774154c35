// Plain stand-in of the TaleWorlds game's API: only what src/SlowMotion calls. examples/Campaign is the game.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;

[assembly: InternalsVisibleTo("Campaign")]

namespace TaleWorlds.Core
{
	public class GameType
	{
	}

	public class Game
	{
		public GameType GameType;
	}

	public interface IGameStarter
	{
	}

	public interface IDataStore
	{
	}

	public class InformationMessage
	{
		public readonly string Information;

		public InformationMessage(string information)
		{
			Information = information;
		}
	}
}

namespace TaleWorlds.CampaignSystem
{
	public class Campaign : GameType
	{
		public Campaign()
		{
			CampaignEvents.MissionTickEvent = new MbEvent();
		}
	}

	public class CampaignGameStarter : IGameStarter
	{
		public readonly List<CampaignBehaviorBase> Behaviors = new List<CampaignBehaviorBase>();

		public void AddBehavior(CampaignBehaviorBase behavior) => Behaviors.Add(behavior);
	}

	public abstract class CampaignBehaviorBase
	{
		public abstract void RegisterEvents();

		public abstract void SyncData(IDataStore dataStore);
	}

	public class MbEvent
	{
		private Action<float> listeners = delegate { };

		public void AddNonSerializedListener(object owner, Action<float> action) => listeners += action;

		public void Invoke(float dt) => listeners(dt);
	}

	public static class CampaignEvents
	{
		public static MbEvent MissionTickEvent { get; internal set; }
	}
}

namespace TaleWorlds.MountAndBlade
{
	public abstract class MBSubModuleBase
	{
		protected internal virtual void OnSubModuleLoad()
		{
		}

		protected internal virtual void OnGameStart(Game game, IGameStarter gameStarterObject)
		{
		}
	}

	public static class InformationManager
	{
		/// <summary>
		/// Writes the message to the console, where the real game shows it in its on-screen message
		/// log.
		/// </summary>
		public static void DisplayMessage(InformationMessage message) => Console.WriteLine(message.Information);
	}

	public class Scene
	{
		public float SlowMotionFactor;
		public bool SlowMotionMode;
	}

	public class Mission
	{
		public static Mission Current;
		public readonly Scene Scene = new Scene();
		public readonly InputContext InputManager = new InputContext();
	}
}

namespace TaleWorlds.InputSystem
{
	public enum InputKey
	{
	}

	// Set by the host on each tick.
	public class InputContext
	{
		public InputKey? Pressed, Released;

		public bool IsKeyPressed(InputKey key) => Pressed == key;

		public bool IsKeyReleased(InputKey key) => Released == key;
	}
}
