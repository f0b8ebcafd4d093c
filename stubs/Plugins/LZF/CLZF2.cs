// Stand-in for the CLZF2 LZF compression class: compress/decompress in the LZF block format,
// written from the format (literal runs of 1-32 bytes; back references of 3-264 bytes within 8 KiB).
using System;

/// <summary>
/// LZF block format. A control byte below 32 starts a run of (control + 1) literal bytes. Otherwise
/// the top three bits hold (length - 2), 7 meaning "add the next byte", and the low five bits with
/// the following byte hold (offset - 1) back from the output position.
/// Both methods write into the given buffer and return the number of bytes written, or 0 when the
/// buffer is too small; decompress returns -1 for data that does not follow the format.
/// </summary>
public static class CLZF2
{
	private const int HashLog = 14;
	private const int HashSize = 1 << HashLog;
	private const int MaxLiteral = 32;
	private const int MaxOffset = 1 << 13;
	private const int MaxBackReference = 264;

	public static int lzf_compress(byte[] pInput, ref byte[] pOutput)
	{
		int inputLength = pInput.Length;
		int outputLength = pOutput.Length;
		int[] lastSeen = new int[HashSize];
		for (int i = 0; i < HashSize; i++)
			lastSeen[i] = -1;

		int inputPos = 0;
		int outputPos = 0;
		int literalStart = 0;

		while (inputPos + 2 < inputLength)
		{
			int hash = Hash(pInput, inputPos);
			int candidate = lastSeen[hash];
			lastSeen[hash] = inputPos;

			int offset = inputPos - candidate - 1;
			if (candidate >= 0 && offset < MaxOffset
				&& pInput[candidate] == pInput[inputPos]
				&& pInput[candidate + 1] == pInput[inputPos + 1]
				&& pInput[candidate + 2] == pInput[inputPos + 2])
			{
				int maxLength = Math.Min(MaxBackReference, inputLength - inputPos);
				int length = 3;
				while (length < maxLength && pInput[candidate + length] == pInput[inputPos + length])
					length++;

				if (!FlushLiterals(pInput, literalStart, inputPos, pOutput, ref outputPos))
					return 0;

				int lengthCode = length - 2;
				if (lengthCode < 7)
				{
					if (outputPos + 2 > outputLength)
						return 0;
					pOutput[outputPos++] = (byte)((lengthCode << 5) | (offset >> 8));
				}
				else
				{
					if (outputPos + 3 > outputLength)
						return 0;
					pOutput[outputPos++] = (byte)((7 << 5) | (offset >> 8));
					pOutput[outputPos++] = (byte)(lengthCode - 7);
				}
				pOutput[outputPos++] = (byte)offset;

				for (int i = 1; i < length && inputPos + i + 2 < inputLength; i++)
					lastSeen[Hash(pInput, inputPos + i)] = inputPos + i;
				inputPos += length;
				literalStart = inputPos;
			}
			else
			{
				inputPos++;
			}
		}

		if (!FlushLiterals(pInput, literalStart, inputLength, pOutput, ref outputPos))
			return 0;
		return outputPos;
	}

	public static int lzf_decompress(byte[] pInput, ref byte[] pOutput)
	{
		int inputLength = pInput.Length;
		int outputLength = pOutput.Length;
		int inputPos = 0;
		int outputPos = 0;

		while (inputPos < inputLength)
		{
			int control = pInput[inputPos++];
			if (control < MaxLiteral)
			{
				int count = control + 1;
				if (inputPos + count > inputLength)
					return -1;
				if (outputPos + count > outputLength)
					return 0;
				Buffer.BlockCopy(pInput, inputPos, pOutput, outputPos, count);
				inputPos += count;
				outputPos += count;
			}
			else
			{
				int length = control >> 5;
				if (length == 7)
				{
					if (inputPos >= inputLength)
						return -1;
					length += pInput[inputPos++];
				}
				length += 2;
				if (inputPos >= inputLength)
					return -1;
				int source = outputPos - (((control & 0x1f) << 8) | pInput[inputPos++]) - 1;
				if (source < 0)
					return -1;
				if (outputPos + length > outputLength)
					return 0;
				// Byte by byte: a reference may overlap the bytes it produces.
				for (int i = 0; i < length; i++)
					pOutput[outputPos++] = pOutput[source++];
			}
		}
		return outputPos;
	}

	private static int Hash(byte[] pInput, int pPos)
	{
		int value = (pInput[pPos] << 16) | (pInput[pPos + 1] << 8) | pInput[pPos + 2];
		uint mixed = unchecked((uint)value * 2654435761u);
		return (int)(mixed >> (32 - HashLog));
	}

	private static bool FlushLiterals(byte[] pInput, int pStart, int pEnd, byte[] pOutput, ref int pOutputPos)
	{
		while (pStart < pEnd)
		{
			int count = Math.Min(MaxLiteral, pEnd - pStart);
			if (pOutputPos + 1 + count > pOutput.Length)
				return false;
			pOutput[pOutputPos++] = (byte)(count - 1);
			Buffer.BlockCopy(pInput, pStart, pOutput, pOutputPos, count);
			pOutputPos += count;
			pStart += count;
		}
		return true;
	}
}
