/*
 * Formats a duration in seconds as a timer string.
 */
using System;

namespace ConcGame
{
	public static class Util
	{
		/// <summary>
		/// Minutes appear only when nonzero and hours are dropped: 75.5 gives "01:15:500", and 9.25
		/// gives "09:250".
		/// </summary>
		public static string GetFormattedTimeString(float secs)
		{
			TimeSpan timeSpan = TimeSpan.FromMilliseconds(secs * 1000f);
			string result;
			if (timeSpan.Minutes > 0)
			{
				result = string.Format("{0:D2}:{1:D2}:{2:D3}", timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
			}
			else
			{
				result = string.Format("{0:D2}:{1:D3}", timeSpan.Seconds, timeSpan.Milliseconds);
			}
			return result;
		}
	}
}
