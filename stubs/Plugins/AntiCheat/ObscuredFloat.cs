// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredFloat: a float whose bits are kept XOR-masked in memory.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Holds the bits of a float masked with a key chosen when the value is set; reads give the
	/// plain value back. The default value reads as 0.
	/// </summary>
	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IFormattable
	{
		private int currentCryptoKey;
		private int hiddenValue;

		private ObscuredFloat(float pValue)
		{
			currentCryptoKey = ObscuredKeys.NextKey();
			hiddenValue = BitConverter.SingleToInt32Bits(pValue) ^ currentCryptoKey;
		}

		private float Plain
		{
			get { return BitConverter.Int32BitsToSingle(hiddenValue ^ currentCryptoKey); }
		}

		public static implicit operator ObscuredFloat(float pValue)
		{
			return new ObscuredFloat(pValue);
		}

		public static implicit operator float(ObscuredFloat pValue)
		{
			return pValue.Plain;
		}

		public bool Equals(ObscuredFloat pOther)
		{
			return Plain.Equals(pOther.Plain);
		}

		public override bool Equals(object pObject)
		{
			return pObject is ObscuredFloat && Equals((ObscuredFloat)pObject);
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
}
