using Protocol;
using UnityEngine;
using System.Text;

public class ChatCoder
{
	public ChatCoder()
	{
	}

	/// <summary>
	/// Encodes the leading characters of str whose UTF-8 bytes fit in data, starting at 0.
	/// </summary>
	public void EncodeString(string str,byte[] data)
	{
		int count = System.Math.Min(data.Length,str.Length);
		while (Encoding.UTF8.GetByteCount(str.Substring(0,count)) > data.Length) count--;
		Encoding.UTF8.GetBytes(str,0,count,data,0);
	}
	public string DecodeString(byte[] stringData)
	{
		// Decodes up to the first 0 byte, or the whole buffer when it holds none.
		int size = JALVEDOR.Text.GetCStringSize(stringData);
		return Encoding.UTF8.GetString(stringData,0,size < 0 ? stringData.Length : size);
	}
}
