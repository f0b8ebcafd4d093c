// Stand-in for the game's servers: reading and writing the fixed, NUL-terminated text buffers of the client's
// message classes.
using System;
using System.Text;

namespace StandInServer
{
	/// <summary>Text in fixed byte buffers, always leaving at least one 0 byte as the client requires.</summary>
	public static class WireText
	{
		/// <summary>Writes pText as UTF-8 into pBuffer, cut to leave room for the terminating 0; the rest is zeroed.</summary>
		public static void Write(byte[] pBuffer, string pText, Encoding pEncoding = null)
		{
			Array.Clear(pBuffer, 0, pBuffer.Length);
			if (string.IsNullOrEmpty(pText))
			{
				return;
			}
			byte[] bytes = (pEncoding ?? Encoding.UTF8).GetBytes(pText);
			Array.Copy(bytes, pBuffer, Math.Min(bytes.Length, pBuffer.Length - 1));
		}

		/// <summary>The text before the first 0 byte (all of it when there is none).</summary>
		public static string Read(byte[] pBuffer, Encoding pEncoding = null)
		{
			if (pBuffer == null)
			{
				return string.Empty;
			}
			int end = Array.IndexOf(pBuffer, (byte)0);
			if (end < 0)
			{
				end = pBuffer.Length;
			}
			return (pEncoding ?? Encoding.UTF8).GetString(pBuffer, 0, end);
		}
	}
}
