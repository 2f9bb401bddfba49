using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Melrotia.Localization
{
	/// <summary>
	/// Texts of one language, read from an XML stream of &lt;ns name="..."&gt;&lt;text key="..."&gt; elements.
	/// </summary>
	public class TextManager : ITextManager
	{
		private Dictionary<string, string> mTexts = new Dictionary<string, string>();

		public TextManager(Stream stream)
		{
			CurrentCulture = CultureInfo.CurrentCulture;
			foreach (XElement ns in XDocument.Load(stream).Root.Elements("ns"))
			{
				foreach (XElement text in ns.Elements("text"))
				{
					mTexts[(string)ns.Attribute("name") + "/" + (string)text.Attribute("key")] = text.Value;
				}
			}
		}

		public static ITextManager Current { get; set; }

		public CultureInfo CurrentCulture { get; set; }

		public string Get<T>(string key, params object[] values) where T: class
		{
			return Get(CurrentCulture, typeof(T).FullName, key, values);
		}

		public string Get<T>(CultureInfo culture, string key, params object[] values) where T: class
		{
			return Get(culture, typeof(T).FullName, key, values);
		}

		public string Get(string nameSpace, string key, params object[] values)
		{
			return Get(CurrentCulture, nameSpace, key, values);
		}

		public string Get(CultureInfo culture, string nameSpace, string key, params object[] values)
		{
			string text = mTexts[nameSpace + "/" + key];
			return values != null && values.Length > 0 ? string.Format(culture, text, values) : text;
		}
	}
}
