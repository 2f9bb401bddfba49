using System;
using System.ComponentModel;

namespace BelteLor.Utils
{
	public static class EnumExtensions
	{
		/// <summary>
		/// The [Description] text of an enum value, e.g. "owner_only" for VideoUploadType.OwnerOnly.
		/// </summary>
		public static string GetEnumDescription(this object source, Enum value)
		{
			return ((DescriptionAttribute)Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute))).Description;
		}
	}
}
