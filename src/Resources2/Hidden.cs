/*
 * Text accessors that never return a value: every method shown throws NotSupportedException
 * whenever it is called.
 */
using System;

namespace Resources2
{
	// The hidden texts are not available: no decoder, no plain text.
	internal partial class Literals
	{
		private static readonly string[] Cache = new string[820];

		/// <summary>
		/// Any id, start or length ends in the same exception, so no text can be read through this
		/// method.
		/// </summary>
		private static string anu(int id, int start, int length)
		{
			throw new NotSupportedException("hidden text is not available");
		}
	}
}

namespace b.a
{
	internal static class dj
	{
		internal static string bqr() => throw new NotSupportedException("hidden text is not available");
		internal static string bea() => throw new NotSupportedException("hidden text is not available");
		internal static string bqq() => throw new NotSupportedException("hidden text is not available");
	}
}
