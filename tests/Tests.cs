/*
 * Drives both hosts against the game folder the tests run from and captures console output to
 * check messages. Campaign tests write the module's Config.xml before each start and record the
 * slow-motion state after every tick. Flight tests load the mod, spawn a plane and an optional
 * missile, and take two 0.5 s steps. All tests share static state such as Mission.Current,
 * Time.timeScale, VTOLAPI and the working directory, which is why parallel runs are turned off.
 */
using System;
using System.IO;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class HostTests
{
	protected static readonly string game = AppDomain.CurrentDomain.BaseDirectory;
	protected readonly StringWriter output = new StringWriter();

	protected HostTests()
	{
		// xUnit builds a new instance per test, so each test reads only its own output.
		Console.SetOut(output);
	}
}

public class CampaignTests : HostTests
{
	// Gives the slow motion after each tick: + on, - off.
	private string Run(string attributes, params string[] keys)
	{
		string config = Path.Combine(game, "Modules/SlowMotion/Config.xml");
		// Deleting first means null attributes leave no config at all, which is the unreadable
		// case.
		File.Delete(config);
		if (attributes != null)
		{
			File.WriteAllText(config, "<Config " + attributes + " />");
		}
		CampaignHost.Start(game, new Campaign());
		string states = "";
		foreach (string key in keys)
		{
			CampaignHost.Tick(key);
			states += Mission.Current.Scene.SlowMotionMode ? "+" : "-";
		}
		return states;
	}

	[Fact]
	public void CampaignStart_AddsTheBehaviour_OtherGamesGetNone()
	{
		Assert.Single(CampaignHost.Start(game, new Campaign()).Behaviors);
		Assert.Contains("Loaded SlowMotion", output.ToString());
		// A plain GameType, not a Campaign, gets no behavior.
		Assert.Empty(CampaignHost.Start(game, new GameType()).Behaviors);
	}

	[Fact]
	public void Settings_AreReadByPosition_WithACommaFactor()
	{
		// The test expects the values to be taken by position: 'true' as the toggle, '0,25' as the
		// factor 0.25 and 30 as the key, so two presses of 30 give on, then off.
		Assert.Equal("+-", Run("key='true' toggle='0,25' factor='30'", "+30", "+30"));
		Assert.Equal(0.25f, Mission.Current.Scene.SlowMotionFactor);
	}

	[Fact]
	public void UnreadableConfig_ShowsTheMessage_AndKeepsTheDefaults()
	{
		// Without a config, key 47 in hold mode and a factor of 0.5 are expected.
		Assert.Equal("+-", Run(null, "+47", "-47"));
		Assert.Equal(0.5f, Mission.Current.Scene.SlowMotionFactor);
		Assert.Contains("Could not load cfg?", output.ToString());
	}

	[Theory]
	[InlineData("false")]
	[InlineData("False")]
	public void HoldMode_SlowsFromKeyDownToKeyUp(string toggle)
	{
		// "." is a tick with no key, so the state holds: off before the press and on until the
		// release.
		Assert.Equal("-++-", Run("toggle='" + toggle + "' factor='0.75' key='47'", ".", "+47", ".", "-47"));
		Assert.Equal(0.75f, Mission.Current.Scene.SlowMotionFactor);
	}

	[Fact]
	public void ToggleMode_EachPressFlipsTheMissionsSlowMotion()
	{
		// Releases do nothing and each press flips. A fresh mission starts off and one press turns
		// it on, so the flip acts on the current mission's own flag.
		Assert.Equal("++-+", Run("toggle='true' factor='0.5' key='47'", "+47", "-47", "+47", "+47"));
		Mission.Current = new Mission();
		CampaignHost.Tick("+47");
		Assert.True(Mission.Current.Scene.SlowMotionMode);
	}
}

public class FlightTests : HostTests
{
	private GameObject mod;
	private Actor plane, missile;

	private AudioSource Source => mod.GetComponent<AudioSource>();

	private void Fly(float altitude, float climb, bool gearUp, float distance = 0f, float speed = 0f)
	{
		// Loads with no menu values. The two steps cover 1 s.
		mod = FlightHost.Load(game);
		plane = FlightHost.Spawn(altitude, climb, gearUp);
		missile = distance == 0f ? null : FlightHost.SpawnMissile(plane, distance, speed);
		FlightHost.Step(mod, plane, missile);
		FlightHost.Step(mod, plane, missile);
	}

	[Fact]
	public void Load_AddsTheSourceWithTheSong_AndHandsOnTheMenu()
	{
		mod = FlightHost.Load(game);
		Assert.Equal(0.8f, Source.volume);
		Assert.NotNull(Source.clip);
		Assert.Equal(3, VTOLAPI.settingsMenu.floatSettings.Count);
	}

	[Fact]
	public void Load_WithoutTheSong_LogsTheError()
	{
		// The temporary folder has no song, so the clip stays null and the error names song.wav.
		mod = FlightHost.Load(Path.GetTempPath());
		Assert.Null(Source.clip);
		Assert.Contains("song.wav", output.ToString());
	}

	[Fact]
	public void MenuValues_ChangeTimeToDie_SlowSpeed_AndVolume()
	{
		// The values go in order to the time to die, the slow speed and the volume. The slow speed
		// of 0 comes back as 0.1, clamped by its setting's range.
		mod = FlightHost.Load(game, 2f, 0f, 0.4f);
		Assert.Equal(2f, mod.GetComponent<Slowmotion>().timeToDie);
		Assert.Equal(0.1f, mod.GetComponent<Slowmotion>().slowSpeed);
		Assert.Equal(0.4f, Source.volume);
	}

	[Theory]
	[InlineData(100f, true)]
	[InlineData(-300f, false)]
	public void EnemyMissile_SlowsTimeOnlyWhenClosing(float speed, bool slow)
	{
		// With speed 100 the gap shrinks from 500 to 400 to 300. With -300 the missile moves +150
		// per step, so the gap grows to 600, then 700.
		Fly(1000f, 0f, true, 500f, speed);
		Assert.Equal(slow ? 0.5f : 1f, Time.timeScale);
		Assert.Equal(slow, Source.isPlaying);
	}

	[Theory]
	[InlineData(true, 0.5f)]
	[InlineData(false, 1f)]
	public void GroundAhead_SlowsTimeOnlyWithTheGearUp(bool gearUp, float timeScale)
	{
		// The plane descends from 100 to 50 over the two steps, still alive with the ground ahead.
		Fly(100f, -50f, gearUp);
		Assert.Equal(timeScale, Time.timeScale);
	}

	[Fact]
	public void Music_PlaysWhenDead_AtNormalTime_AndStopsWithoutAPlayer()
	{
		// The plane is at 5 after the first step and at -20 after the second, so it dies on the
		// second.
		Fly(30f, -50f, false);
		Assert.False(plane.alive);
		Assert.True(Source.isPlaying);
		Assert.Equal(1f, Time.timeScale);
		VTOLAPI.playersVehicle = null;
		// With no player left, the next step is expected to stop the music.
		mod.GetComponent<Slowmotion>().player = null;
		FlightHost.Step(mod, plane, missile);
		Assert.False(Source.isPlaying);
	}
}
