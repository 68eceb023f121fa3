namespace SBS.Math
{
	public static class SBSMath
	{
		// The fractional part, always in [0, 1): Frac(1.25) = 0.25, Frac(-0.25) = 0.75.
		public static float Frac(float value)
		{
			return value - (float)System.Math.Floor(value);
		}
	}
}
