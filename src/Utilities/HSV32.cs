using System;
using UnityEngine;


namespace Utilities
{
	/// <summary>
	/// A compact colour as hue (H, in whole degrees from 0 to 359), saturation (S), value or brightness (V) and alpha (A), each from 0 to 255.
	/// Converts implicitly from and to Color and Color32 (rounding to the nearest), and to and from <see cref="HSV"/>.
	/// </summary>
	[System.Serializable]
	public struct HSV32 : IEquatable<HSV32>
	{
		public short H;
		public byte S;
		public byte V;
		public byte A;

		public HSV32(short h, byte s, byte v, byte a)
		{
			H = h;
			S = s;
			V = v;
			A = a;
		}

		public static implicit operator HSV32(Color32 rgb)
		{
			// Every conversion goes through HSV, so rounding and hue wrapping happen there.
			return (HSV)rgb;
		}

		public static implicit operator Color32(HSV32 hsv)
		{
			return (HSV)hsv;
		}

		public static implicit operator HSV32(Color rgb)
		{
			return (HSV)rgb;
		}

		public static implicit operator Color(HSV32 hsv)
		{
			return (HSV)hsv;
		}

		public static bool operator ==(HSV32 a, HSV32 b)
		{
			return a.H == b.H && a.S == b.S && a.V == b.V && a.A == b.A;
		}

		public static bool operator !=(HSV32 a, HSV32 b)
		{
			return !(a == b);
		}

		public bool Equals(HSV32 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is HSV32 other && this == other;
		}

		public override int GetHashCode()
		{
			// Casting H to ushort stops a negative hue from sign-extending over the other bits; S
			// and V fill the low 16 bits and A is XORed into the top byte.
			return ((ushort)H << 16 | S << 8 | V) ^ (A << 24);
		}
	}
}
