/*
 * Converts a COM FILETIME, split into two signed 32-bit halves, into a UTC DateTime.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

namespace DD.Cleanup.classes
{
	public static class FILETIMEExtensions
	{
		public static DateTime ToDateTime(this FILETIME filetime)
		{
			// The low half goes through uint so that a set top bit is not sign-extended, which
			// would otherwise subtract 2^32 from the combined tick count.
			return DateTime.FromFileTimeUtc((((long)filetime.dwHighDateTime) << 32) + (uint)filetime.dwLowDateTime);
		}
	}
}
