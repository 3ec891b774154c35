/*
 * Slows game time and plays a song when the player's vehicle is about to hit something, and keeps
 * the song playing after it dies. ModLoaded adds an AudioSource, starts loading song.wav and
 * builds a settings menu whose callbacks write into the tuning fields. Each physics step,
 * FixedUpdate first finds the player's Actor. It then sets aboutToDie from enemy closing times and
 * a forward sphere cast, and sets dead from the actor's alive flag. Finally it starts or stops the
 * music when that state changes and sets Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class Slowmotion : VTOLMOD
{
	/// <summary>
	/// aboutToDie alone drives the time scale, while songe (aboutToDie or dead) drives the music.
	/// </summary>
	public bool aboutToDie;
	public bool lastAboutToDie;

	public bool songe;
	/// <summary>
	/// Holds the previous step's songe so Play and Stop run only when the state flips, not on every
	/// step.
	/// </summary>
	public bool lastSonge;

	public bool dead;

	public Actor player;

	public float radius = 10f;
	public float timeToDie = 5f;
	public float slowSpeed = 0.5f;
	public float musicVolume = 0.8f;

	public string address;

	public AudioSource source;

	public UnityAction<float> timeToDie_changed;
	public UnityAction<float> slowSpeed_changed;
	public UnityAction<float> musicVolume_changed;

	public override void ModLoaded()
	{
		base.ModLoaded();

		// Folder that song.wav is read from, built from the working directory with Windows
		// separators.
		address = Directory.GetCurrentDirectory() + @"\VTOLVR_ModLoader\mods\";
		source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = false;
		source.volume = musicVolume;
		Debug.Log("Added audio source!");
		StartCoroutine(LoadAudioFile());

		Settings settings = new Settings(this);

		settings.CreateCustomLabel("Slow Motion Settings");
		settings.CreateCustomLabel("");

		timeToDie_changed += timeToDie_Setting;
		settings.CreateCustomLabel("How long before impact does time slow down?");
		settings.CreateFloatSetting("(Default = 1)", timeToDie_changed, timeToDie, 0, float.MaxValue, 0.1f);
		settings.CreateCustomLabel("");

		slowSpeed_changed += slowSpeed_Setting;
		settings.CreateCustomLabel("How fast does time go in slow motion?");
		settings.CreateFloatSetting("(Default = 0.1)", slowSpeed_changed, slowSpeed, 0.1f, 1, 0.1f);
		settings.CreateCustomLabel("");

		musicVolume_changed += musicVolume_Setting;
		settings.CreateCustomLabel("Music Volume");
		settings.CreateFloatSetting("(Default = 0.8)", musicVolume_changed, musicVolume, 0, 1, 0.1f);

		VTOLAPI.CreateSettingsMenu(settings);
	}

	public void timeToDie_Setting(float newval)
	{
		timeToDie = newval;
	}

	public void slowSpeed_Setting(float newval)
	{
		slowSpeed = newval;
	}

	public void musicVolume_Setting(float newval)
	{
		musicVolume = newval;
		// Also pushed to the source so a change takes effect on music that is already playing.
		source.volume = musicVolume;
	}

	IEnumerator LoadAudioFile()
	{
		using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(address + "song.wav", AudioType.WAV))
		{
			yield return www.Send();

			if (www.isNetworkError)
			{
				Debug.Log(www.error);
			}
			else
			{
				source.clip = DownloadHandlerAudioClip.GetContent(www);
				Debug.Log("Loaded songe!");
			}
		}
	}

	private void FixedUpdate()
	{
		//checking to see if you are dead or about to die
		//if you are: play the music

		if (player == null)
		{
			// Clearing songe here lets the change check below stop the music, and clearing
			// aboutToDie returns the time scale to 1.
			aboutToDie = false;
			dead = false;
			songe = false;
			if (VTOLAPI.GetPlayersVehicleGameObject() != null)
			{
				player = VTOLAPI.GetPlayersVehicleGameObject().GetComponent<Actor>();
			}
		}
		else
		{
			// Both flags are rebuilt from scratch each step, so slow motion ends as soon as no
			// threat is found.
			dead = false;
			aboutToDie = false;

			foreach (Actor a in TargetManager.instance.allActors)
			{
				if (a != null)
				{
					bool isEnemy = a.team == Teams.Enemy || a.role == Actor.Roles.Missile && a.team == Teams.Enemy;

					if (isEnemy)
					{
						// timeToImpact is the distance along the closing direction divided by the
						// closing speed, e.g. 100 m apart closing at 50 m/s gives 2 s. A positive
						// result means the gap is shrinking.
						float distance = Vector3.Dot(player.transform.position - a.transform.position, (a.velocity - player.velocity).normalized);
						float closingSpeed = (a.velocity - player.velocity).magnitude;
						float timeToImpact = distance / closingSpeed;

						// A negative or zero timeToImpact means the actor is moving away, and zero
						// relative velocity can make timeToImpact NaN, which fails both tests.
						if (timeToImpact < timeToDie && timeToImpact > 0)
						{
							aboutToDie = true;
							break;
						}
					}
				}
			}

			// Ray normalizes its direction, so the cast length comes from the maxDistance argument
			// below: the distance covered in timeToDie seconds, e.g. 200 m/s for 5 s gives 1000 m.
			Ray ray = new Ray(player.transform.position, player.GetComponent<Rigidbody>().velocity * timeToDie);
			RaycastHit sensor;

			// Layer mask 1 limits hits to layer 0, and a hit is ignored unless the gear is up.
			if (Physics.SphereCast(ray, radius, out sensor, player.GetComponent<Rigidbody>().velocity.magnitude * timeToDie, 1) && player.GetComponentInChildren<GearAnimator>().state == GearAnimator.GearStates.Up)
			{
				aboutToDie = true;
			}

			// dead affects only the music, so time runs at normal speed after death unless
			// aboutToDie is also set.
			dead = !player.GetComponent<Actor>().alive;

			songe = aboutToDie || dead;
		}

		if (lastSonge != songe)
		{
			lastSonge = songe;
			if (songe)
			{
				source.Play();
			}
			else
			{
				source.Stop();
			}
		}

		//change the time speed

		if (aboutToDie)
		{
			// The menu keeps slowSpeed between 0.1 and 1, so time never stops fully.
			Time.timeScale = slowSpeed;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}
}
