// Plain stand-in of the Unity engine, the flight game and its mod loader: only what src/Slowmotion.cs calls.
// examples/Flight is the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Time
	{
		public static float timeScale = 1f;
	}

	public struct Vector3
	{
		public float x, y, z;

		public float magnitude => (float)Math.Sqrt(Dot(this, this));

		public Vector3 normalized => magnitude == 0f ? this : this * (1f / magnitude);

		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3 { x = a.x + b.x, y = a.y + b.y, z = a.z + b.z };

		public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1f;

		public static Vector3 operator *(Vector3 a, float d) => new Vector3 { x = a.x * d, y = a.y * d, z = a.z * d };
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
	}

	public static class Physics
	{
		// The only collider is flat ground at y = 0.
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float distance = (ray.origin.y - radius) / -ray.direction.y;
			return ray.origin.y > radius && distance >= 0f && distance <= maxDistance;
		}
	}

	public class GameObject
	{
		private readonly List<Component> components = new List<Component>();
		public readonly Transform transform;

		public GameObject()
		{
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component => (T)components.Find(component => component is T);

		public void SendMessage(string methodName)
		{
			foreach (Component component in components)
			{
				component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
			}
		}
	}

	public class Component
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;

		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

		/// <summary>
		/// Searches only this object, whereas Unity also searches the children.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component => GetComponent<T>();
	}

	public class Transform : Component
	{
		public Vector3 position;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public class MonoBehaviour : Component
	{
		/// <summary>
		/// Runs the routine to its end at once, ignoring what it yields, whereas Unity steps a
		/// coroutine across frames.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			while (routine.MoveNext())
			{
			}
		}
	}

	public class AudioSource : Component
	{
		public bool playOnAwake, loop;
		public float volume;
		public AudioClip clip;

		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = clip != null;

		public void Stop() => isPlaying = false;
	}

	public class AudioClip
	{
	}

	public enum AudioType
	{
		WAV
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.Networking
{
	public static class UnityWebRequestMultimedia
	{
		public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest { url = uri };
	}

	public class UnityWebRequest : IDisposable
	{
		public string url, error;
		public bool isNetworkError;

		/// <summary>
		/// Reads the local file synchronously and returns itself, whereas Unity starts an
		/// asynchronous request and returns an AsyncOperation.
		/// </summary>
		public UnityWebRequest Send()
		{
			try
			{
				File.ReadAllBytes(new Uri(url).LocalPath);
			}
			catch (Exception e)
			{
				isNetworkError = true;
				error = e.Message;
			}
			return this;
		}

		public void Dispose()
		{
		}
	}

	public static class DownloadHandlerAudioClip
	{
		/// <summary>
		/// Gives a new empty clip without decoding any data, unlike Unity.
		/// </summary>
		public static AudioClip GetContent(UnityWebRequest www) => new AudioClip();
	}
}

public class VTOLMOD : MonoBehaviour
{
	public virtual void ModLoaded()
	{
	}
}

public class Settings
{
	public readonly List<UnityAction<float>> floatSettings = new List<UnityAction<float>>();

	public Settings(VTOLMOD mod)
	{
	}

	public void CreateCustomLabel(string text)
	{
	}

	public void CreateFloatSetting(string name, UnityAction<float> callback, float currentValue, float min, float max, float increment)
	{
		floatSettings.Add(value => callback(Math.Min(Math.Max(value, min), max)));
	}
}

public static class VTOLAPI
{
	public static Settings settingsMenu;
	public static GameObject playersVehicle;

	public static void CreateSettingsMenu(Settings settings) => settingsMenu = settings;

	public static GameObject GetPlayersVehicleGameObject() => playersVehicle;
}

public enum Teams
{
	Allied,
	Enemy
}

public class Actor : MonoBehaviour
{
	public enum Roles
	{
		None,
		Missile
	}

	public Teams team;
	public Roles role;
	public Vector3 velocity;
	public bool alive = true;
}

public class TargetManager
{
	public static TargetManager instance;
	public readonly List<Actor> allActors = new List<Actor>();
}

public class GearAnimator : MonoBehaviour
{
	public enum GearStates
	{
		Up,
		Down
	}

	public GearStates state;
}
