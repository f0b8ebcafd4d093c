using Protocol;
using UnityEngine;
using System.Text;

public class ChatCoder
{
	public ChatCoder()
	{
	}

	/// <summary>
	/// Encodes at most data.Length characters of str into data, starting at 0.
	/// </summary>
	public void EncodeString(string str,byte[] data)
	{
		Encoding.UTF8.GetBytes(str,0,System.Math.Min(data.Length,str.Length),data,0);
	}
	public string DecodeString(byte[] stringData)
	{
		// Decodes only the first GetCStringSize bytes.
		return Encoding.UTF8.GetString(stringData,0,JALVEDOR.Text.GetCStringSize(stringData));
	}
}
