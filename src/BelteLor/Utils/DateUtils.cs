using System;

namespace BelteLor.Utils
{
	public static class DateUtils
	{
		private static readonly DateTime cUnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static double DateTimeToUnixTimeStamp(DateTime dateTime)
		{
			return (dateTime.ToUniversalTime() - cUnixEpoch).TotalSeconds;
		}

		public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
		{
			return cUnixEpoch.AddSeconds(unixTimeStamp).ToLocalTime();
		}
	}
}
