// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt: an int kept XOR-masked in memory with a per-value key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Holds an int masked with a key chosen when the value is set; reads give the plain value back.
	/// The default value (key 0, masked 0) reads as 0.
	/// </summary>
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IFormattable
	{
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredInt(int pValue)
		{
			currentCryptoKey = ObscuredKeys.NextKey();
			hiddenValue = pValue ^ currentCryptoKey;
		}

		private int Plain
		{
			get { return hiddenValue ^ currentCryptoKey; }
		}

		public static implicit operator ObscuredInt(int pValue)
		{
			return new ObscuredInt(pValue);
		}

		public static implicit operator int(ObscuredInt pValue)
		{
			return pValue.Plain;
		}

		public static ObscuredInt operator ++(ObscuredInt pValue)
		{
			return new ObscuredInt(pValue.Plain + 1);
		}

		public static ObscuredInt operator --(ObscuredInt pValue)
		{
			return new ObscuredInt(pValue.Plain - 1);
		}

		public bool Equals(ObscuredInt pOther)
		{
			return Plain == pOther.Plain;
		}

		public override bool Equals(object pObject)
		{
			return pObject is ObscuredInt && Equals((ObscuredInt)pObject);
		}

		public override int GetHashCode()
		{
			return Plain.GetHashCode();
		}

		public override string ToString()
		{
			return Plain.ToString();
		}

		public string ToString(string pFormat)
		{
			return Plain.ToString(pFormat);
		}

		public string ToString(string pFormat, IFormatProvider pProvider)
		{
			return Plain.ToString(pFormat, pProvider);
		}
	}

	/// <summary>
	/// Source of the masking keys of the obscured values.
	/// </summary>
	internal static class ObscuredKeys
	{
		private static readonly Random random = new Random();

		public static int NextKey()
		{
			lock (random)
			{
				return random.Next(1, int.MaxValue);
			}
		}
	}
}
