using UnityEngine;

namespace DALTETEC.Core
{
	/// <summary>
	/// A failed assert logs an error and the game goes on.
	/// </summary>
	public static class Asserts
	{
		public static void Assert(bool condition)
		{
			Assert(condition, "Assertion failed.");
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				Debug.LogError(message);
			}
		}
	}
}
