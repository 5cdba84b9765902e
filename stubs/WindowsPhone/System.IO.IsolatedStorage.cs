// Stand-in for the Windows Phone SDK: IsolatedStorageSettings and System.Net.HttpUtility.
// The settings are loaded when the phone starts the app and saved when it closes, as JSON in the folder
// ISOLATED_STORAGE_DIR (default: ~/.isolatedstorage/<app>). They keep string values, as the app stores.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
	public sealed class IsolatedStorageSettings
	{
		readonly Dictionary<string, object> values;
		readonly string file;

		IsolatedStorageSettings(string file)
		{
			this.file = file;
			values = File.Exists(file)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)).ToDictionary(v => v.Key, v => (object)v.Value)
				: new Dictionary<string, object>();
		}

		public static IsolatedStorageSettings ApplicationSettings { get; private set; }

		/// <summary>Throws KeyNotFoundException for a key that is not there.</summary>
		public object this[string key]
		{
			get => values[key];
			set => values[key] = value;
		}

		/// <summary>Throws ArgumentException for a key that is there already.</summary>
		public void Add(string key, object value) => values.Add(key, value);

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(values.ToDictionary(v => v.Key, v => Convert.ToString(v.Value))));
		}

		internal static void Load(string appName)
		{
			var folder = Environment.GetEnvironmentVariable("ISOLATED_STORAGE_DIR");
			if (string.IsNullOrEmpty(folder))
				folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".isolatedstorage", appName);
			ApplicationSettings = new IsolatedStorageSettings(Path.Combine(folder, "ApplicationSettings.json"));
		}
	}
}

namespace System.Net
{
	public static class HttpUtility
	{
		public static string UrlEncode(string str) => WebUtility.UrlEncode(str);
	}
}
