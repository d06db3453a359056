// Stand-in for the Unity engine, not the engine itself: stored preferences, resources, sound and the
// UI image, with only the members that the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Kept in a file under the user's local application-data folder, so values survive a restart.
	/// </summary>
	public static class PlayerPrefs
	{
		private static string filePath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PlayerPrefs", "prefs.txt"); }
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return load().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			string path = filePath;
			Dictionary<string, int> prefs = load();
			prefs[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pref in prefs)
			{
				lines.Add(pref.Key + "=" + pref.Value);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines);
		}

		public static void DeleteAll()
		{
			if (File.Exists(filePath)) File.Delete(filePath);
		}

		private static Dictionary<string, int> load()
		{
			string path = filePath;
			Dictionary<string, int> prefs = new Dictionary<string, int>();
			if (!File.Exists(path)) return prefs;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] keyAndValue = line.Split('=');
				prefs[keyAndValue[0]] = int.Parse(keyAndValue[1]);
			}
			return prefs;
		}
	}

	public class Sprite
	{
		public string name;
	}

	public static class Resources
	{
		/// <summary>
		/// Reads Resources/&lt;path&gt;.png from the folder beside the game's assembly; null where it is missing.
		/// </summary>
		public static T Load<T>(string path) where T : Sprite, new()
		{
			if (!File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png"))) return null;
			T sprite = new T();
			sprite.name = Path.GetFileName(path);
			return sprite;
		}
	}

	/// <summary>
	/// There is no sound device: playing writes a line naming the sound's object.
	/// </summary>
	public class AudioSource : Component
	{
		public void Play()
		{
			Console.WriteLine("sound: " + gameObject.name);
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool raycastTarget = true;
	}
}
