using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BelteLor.Utils
{
	/// <summary>
	/// Key/value settings kept in a plain file of "key=value" lines; DataManager.Initialize sets the file.
	/// </summary>
	public static class Prefs
	{
		public static string FilePath { get; set; }

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return Read().TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Dictionary<string, string> values = Read();
			values[key] = value;
			File.WriteAllLines(FilePath, values.Select(kvp => kvp.Key + "=" + kvp.Value));
		}

		private static Dictionary<string, string> Read()
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			if (File.Exists(FilePath))
			{
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int index = line.IndexOf('=');
					values[line.Substring(0, index)] = line.Substring(index + 1);
				}
			}
			return values;
		}
	}
}
