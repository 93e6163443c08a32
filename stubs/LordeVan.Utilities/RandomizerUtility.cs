// Stands in for LordeVan.Utilities.RandomizerUtility of the maker's utility library (not served by any registry).
using System;
using System.Security.Cryptography;

namespace LordeVan.Utilities
{
    public static class RandomizerUtility
    {
        private static readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

        /// <summary>A random int from 0 to int.MaxValue.</summary>
        public static int GetNonNegativeRandomInt()
        {
            byte[] bytes = new byte[4];
            lock (rng)
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
        }
    }
}
