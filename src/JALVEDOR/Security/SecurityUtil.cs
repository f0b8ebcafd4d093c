/*
 * Provides an RC4-style stream cipher over a caller's buffers and MD5 digests of byte ranges. The
 * cipher uses one static 256-entry box that is rebuilt from the key at the start of every call, so
 * the output depends only on the key and input. The MD5 overloads without a hasher share one
 * static instance.
 */
using System.Security.Cryptography;

namespace JALVEDOR.Security
{
    public static class SecurityUtil
    {
        private static int[] rc4Box=new int[256];
        private static MD5 defaultMD5=MD5.Create();

        public static int RC4(byte[] pInput, int pInputOffset, int pInputCount, byte[] pKey, byte[] pOutput, int pOutputOffset=0)
        {
            int t, tmp;
            int j=0;
            for (int i=0; i<256; i++){
                rc4Box[i]=i;
            }

            for (int i=0; i<256; i++){
                // An empty key makes i%pKey.Length divide by zero and throw.
                j=(pKey[i%pKey.Length] + rc4Box[i] + j) % 256;

                tmp=rc4Box[i];
                rc4Box[i]=rc4Box[j];
                rc4Box[j]=tmp;
            }

            // The keystream depends only on the key and position, so running the output through
            // again with the same key restores the input.
            for (int i=0; i<pInputCount; i++){
                t=i%256;
                j=(rc4Box[t]+j) % 256;

                tmp=rc4Box[t];
                rc4Box[t]=rc4Box[j];
                rc4Box[j]=tmp;

                // pOutput must hold at least pOutputOffset+pInputCount bytes, and the input range
                // must fit in the same way, or indexing throws.
                pOutput[i + pOutputOffset] = (byte)(pInput[i + pInputOffset]^rc4Box[(rc4Box[t] + rc4Box[j])%256]);
            }

            // Reports how many bytes were written, which always equals the requested count.
            return pInputCount;
        }

        public static byte[] GetMd5Hash(byte[] pInput, int pOffset, int pCount)
        {
            return GetMd5Hash(defaultMD5, pInput, pOffset, pCount);
        }

        public static byte[] GetMd5Hash(byte[] pInput)
        {
            return GetMd5Hash(defaultMD5, pInput, 0, pInput.Length);
        }

        public static byte[] GetMd5Hash(MD5 md5Hash, byte[] pInput, int pOffset, int pCount)
        {
            return md5Hash.ComputeHash(pInput, pOffset, pCount);
        }
    }
}
