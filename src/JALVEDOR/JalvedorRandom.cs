/*
 * Wraps System.Random so a seed, either the constructor default or one passed to SetSeed, fixes
 * the whole number sequence. value yields a float in [0,1), and the Range overloads map draws into
 * a half-open span.
 */
using System;

namespace JALVEDOR
{
    public class JalvedorRandom
    {
        private Random rand;
        public JalvedorRandom(int pSeed=195948557)
        {
            rand=new Random(pSeed);
        }
        public float value
        {
            get{
                return (float)rand.NextDouble();
            }
        }

        public void SetSeed(int pSeed)
        {
            rand=new Random(pSeed);
        }

        // Start inclusive, end exclusive.
        public int Range(int pStart, int pEnd)
        {
            return rand.Next(pStart, pEnd);
        }

        // Start inclusive, end exclusive.
        public float Range(float pStart, float pEnd)
        {
            // For example, Range(2f, 5f) with a draw of 0.5 gives 0.5*3+2 = 3.5.
            return (float)((rand.NextDouble()*(pEnd-pStart))+pStart);
        }
    }
}
