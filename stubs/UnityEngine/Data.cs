// Stand-in for the Unity engine: PlayerPrefs (in memory, written to a file on Save), Resources
// (text files beside the game's assembly), WWW (a real HTTP GET or POST) and the coroutine yields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>From GAME_DATA_PATH, else a folder under the temp folder.</summary>
		public static string persistentDataPath
		{
			get
			{
				// Unity gives a fixed folder for each app; here the folder comes from the
				// environment and is created on every read.
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Path.GetTempPath(), "game-data");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// This is a writable field fixed at "1.0" here, whereas Unity's Application.version is a
		/// read-only property taken from the build settings.
		/// </summary>
		public static string version = "1.0";
	}

	/// <summary>
	/// Only ints and strings are kept, with no float methods as Unity has, and nothing reaches disk
	/// except through Save, whereas Unity also writes when the application quits.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					Reload();
				}
				return values;
			}
		}

		/// <summary>Host side: drops what is in memory and reads what the last Save wrote.</summary>
		public static void Reload()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath))
			{
				return;
			}
			foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
			{
				JsonElement v = p.Value.GetProperty("v");
				switch (p.Value.GetProperty("t").GetString())
				{
					case "i": values[p.Name] = v.GetInt32(); break;
					default: values[p.Name] = v.GetString(); break;
				}
			}
		}

		public static void Save()
		{
			var data = Values.ToDictionary(kv => kv.Key, kv => new Dictionary<string, object> { { "t", kv.Value is int ? "i" : "s" }, { "v", kv.Value } });
			File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? string.Empty;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>Reads Resources/&lt;path&gt;.* beside the game's assembly as a TextAsset, or null.</summary>
		public static Object Load(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
			if (file == null)
			{
				return null;
			}
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : System.Collections.IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !predicate(); }
		}
	}

	public class WWWForm
	{
		internal readonly MultipartFormDataContent content = new MultipartFormDataContent();

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			ByteArrayContent part = new ByteArrayContent(contents);
			part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType ?? "application/octet-stream");
			content.Add(part, fieldName, fileName ?? fieldName);
		}
	}

	/// <summary>A real HTTP request (file:// too), done in the background and read by the game's frames.</summary>
	public sealed class WWW : CustomYieldInstruction
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly Task task;
		private byte[] data = new byte[0];

		public string error { get; private set; }

		public WWW(string url) : this(url, (WWWForm)null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			task = Task.Run(async () =>
			{
				try
				{
					Uri uri = new Uri(url);
					if (uri.IsFile)
					{
						data = File.ReadAllBytes(uri.LocalPath);
						return;
					}
					HttpResponseMessage response = form == null ? await client.GetAsync(uri) : await client.PostAsync(uri, form.content);
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
					{
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					error = e.GetBaseException().Message;
				}
			});
		}

		/// <summary>Waits a little for the reply, so that a run is the same whatever the machine's speed.</summary>
		public bool isDone
		{
			// Blocks the caller for up to ten seconds waiting for the reply, whereas Unity's
			// isDone only reports progress and never waits.
			get { return task.Wait(TimeSpan.FromSeconds(10)); }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public byte[] bytes
		{
			get { return isDone ? data : new byte[0]; }
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(bytes); }
		}
	}
}
