using System.Globalization;

namespace Melrotia.Localization
{
	/// <summary>
	/// Looks up localized text by namespace and key, e.g. Get("BelteLor.App.General", "btnOK").
	/// </summary>
	public interface ITextManager
	{
		CultureInfo CurrentCulture { get; set; }
		string Get<T>(string key, params object[] values) where T: class;
		string Get<T>(CultureInfo culture, string key, params object[] values) where T: class;
		string Get(string nameSpace, string key, params object[] values);
		string Get(CultureInfo culture, string nameSpace, string key, params object[] values);
	}
}
