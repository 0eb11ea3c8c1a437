namespace Utilities
{
	/// <summary>
	/// Pseudo-random number generator (xorshift32) that gives the same sequence for the same seed on every platform and runtime, unlike System.Random or UnityEngine.Random.
	/// </summary>
	public class ConsistentRandom
	{
		private uint state;

		public ConsistentRandom(int seed)
		{
			unchecked
			{
				// Scramble the seed so that neighbouring seeds give unrelated sequences (the finalizer of MurmurHash3).
				uint s = (uint)seed * 0x9E3779B9u + 0x7F4A7C15u;
				s ^= s >> 16;
				s *= 0x85EBCA6Bu;
				s ^= s >> 13;
				s *= 0xC2B2AE35u;
				s ^= s >> 16;
				state = s == 0u ? 0x6D2B79F5u : s; // xorshift must never be in the all-zero state
			}
		}

		/// <summary>
		/// Returns a number from 0 to maxExclusive - 1, or 0 if maxExclusive is 0 or less.
		/// </summary>
		public int Next(int maxExclusive)
		{
			if (maxExclusive <= 0)
			{
				return 0;
			}

			unchecked
			{
				// Changing these shifts changes every sequence for every seed; a nonzero state
				// always stays nonzero.
				state ^= state << 13;
				state ^= state >> 17;
				state ^= state << 5;
				// Maps the 32-bit state to [0, maxExclusive) by multiply-and-shift instead of
				// modulo. Example: state 0x80000000 and maxExclusive 10 give 5.
				return (int)(((ulong)state * (ulong)maxExclusive) >> 32);
			}
		}
	}
}
