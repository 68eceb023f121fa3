namespace SBS.Core
{
	/// <summary>
	/// The same asserts as DALTETEC.Core.Asserts.
	/// </summary>
	public static class Asserts
	{
		public static void Assert(bool condition)
		{
			DALTETEC.Core.Asserts.Assert(condition);
		}

		public static void Assert(bool condition, string message)
		{
			DALTETEC.Core.Asserts.Assert(condition, message);
		}
	}
}
