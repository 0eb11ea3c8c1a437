namespace Utilities
{
	public static class IntUtils
	{
		/// <summary>
		/// Returns x modulo n with the sign of n, so that the result lies between 0 and n - 1 for any x when n is positive (unlike the % operator, which keeps the sign of x).
		/// </summary>
		public static int Mod(this int x, int n)
		{
			// Example: Mod(-7, 3) is 2 where -7 % 3 is -1. An n of 0 throws DivideByZeroException.
			int remainder = x % n;
			return (remainder != 0 && (remainder < 0) != (n < 0)) ? remainder + n : remainder;
		}
	}
}
