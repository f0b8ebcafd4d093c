using System;

namespace JALVEDOR.ZenriTia.Security
{
	/// <summary>
	/// Reads the game's encrypted data files (the store list, StoreAndroid.xdat). The file's cipher
	/// is not part of this build and no plain copy is shipped, so the store list stays unreadable:
	/// SopBillManager finds no store file and takes its own branch for that.
	/// </summary>
	public class ZenriTiaFileEncryptor
	{
		/// <summary>
		/// Always refuses: the contents of an encrypted file are not given out.
		/// </summary>
		public void DecryptFile(byte[] pBytes, string pFileName, out string pText)
		{
			pText = null;
			throw new NotSupportedException("cannot read the encrypted file " + pFileName + ": its cipher is not part of this build");
		}
	}
}
