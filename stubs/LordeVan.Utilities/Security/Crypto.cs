// Stands in for LordeVan.Utilities.Security.Crypto of the maker's utility library (not served by any registry).
// Passwords: scrypt (RFC 7914; N=16384, r=8, p=1, 32-byte random salt, 32-byte key), written as
// "$s2$N$r$p$base64(salt)$base64(key)" (the Scrypt.NET encoding). A salted hash can't be compared by equality:
// ScryptCheck(password, hash) re-derives the key with the hash's own salt and parameters.
// Tokens: createToken() gives 32 random bytes as hex; createTokenHash(token) is its SHA-256 (hex), the value stored
// and looked up in the database, so it is deterministic.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LordeVan.Utilities.Security
{
    public static class Crypto
    {
        private const string SCRYPT_PREFIX = "$s2$";
        private const int SCRYPT_N = 16384;
        private const int SCRYPT_R = 8;
        private const int SCRYPT_P = 1;
        private const int SALT_BYTES = 32;
        private const int KEY_BYTES = 32;
        private const int TOKEN_BYTES = 32;

        private static readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

        /// <summary>Salted scrypt hash of a password.</summary>
        public static string ScryptHash(string password)
        {
            if (password == null) throw new ArgumentNullException(nameof(password));
            byte[] salt = RandomBytes(SALT_BYTES);
            byte[] key = Scrypt(Encoding.UTF8.GetBytes(password), salt, SCRYPT_N, SCRYPT_R, SCRYPT_P, KEY_BYTES);
            return $"{SCRYPT_PREFIX}{SCRYPT_N}${SCRYPT_R}${SCRYPT_P}${Convert.ToBase64String(salt)}${Convert.ToBase64String(key)}";
        }

        /// <summary>True if the password gives the hash (made by ScryptHash); false for a null, empty or malformed hash.</summary>
        public static bool ScryptCheck(string password, string hashedPassword)
        {
            if (password == null || string.IsNullOrEmpty(hashedPassword) || !hashedPassword.StartsWith(SCRYPT_PREFIX, StringComparison.Ordinal))
                return false;
            string[] parts = hashedPassword.Substring(SCRYPT_PREFIX.Length).Split('$');
            if (parts.Length != 5)
                return false;
            try
            {
                int n = int.Parse(parts[0]), r = int.Parse(parts[1]), p = int.Parse(parts[2]);
                byte[] salt = Convert.FromBase64String(parts[3]);
                byte[] expected = Convert.FromBase64String(parts[4]);
                if (n < 2 || (n & (n - 1)) != 0 || r < 1 || p < 1 || expected.Length == 0)
                    return false;
                byte[] actual = Scrypt(Encoding.UTF8.GetBytes(password), salt, n, r, p, expected.Length);
                int diff = 0;
                for (int i = 0; i < expected.Length; i++)
                    diff |= expected[i] ^ actual[i];
                return diff == 0;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        /// <summary>A new random token (hex), e.g. for a password reset link.</summary>
        public static string createToken()
        {
            return ToHex(RandomBytes(TOKEN_BYTES));
        }

        /// <summary>SHA-256 of the token (hex, lower case): what is stored for a token.</summary>
        public static string createTokenHash(string token)
        {
            if (token == null) throw new ArgumentNullException(nameof(token));
            using (var sha = SHA256.Create())
            {
                return ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(token)));
            }
        }

        #region scrypt (RFC 7914)

        private static byte[] Scrypt(byte[] password, byte[] salt, int n, int r, int p, int dkLen)
        {
            int blockSize = 128 * r;
            byte[] b = Pbkdf2Sha256(password, salt, 1, p * blockSize);
            uint[] x = new uint[32 * r];
            uint[] v = new uint[32 * r * n];
            uint[] scratch = new uint[32 * r];
            for (int i = 0; i < p; i++)
            {
                Buffer.BlockCopy(b, i * blockSize, x, 0, blockSize);
                if (!BitConverter.IsLittleEndian) SwapWords(x);
                RoMix(x, v, scratch, n, r);
                if (!BitConverter.IsLittleEndian) SwapWords(x);
                Buffer.BlockCopy(x, 0, b, i * blockSize, blockSize);
            }
            return Pbkdf2Sha256(password, b, 1, dkLen);
        }

        private static void RoMix(uint[] x, uint[] v, uint[] scratch, int n, int r)
        {
            int words = 32 * r;
            for (int i = 0; i < n; i++)
            {
                Array.Copy(x, 0, v, i * words, words);
                BlockMix(x, scratch, r);
            }
            for (int i = 0; i < n; i++)
            {
                int j = (int)(x[(2 * r - 1) * 16] & (uint)(n - 1));
                for (int k = 0; k < words; k++)
                    x[k] ^= v[j * words + k];
                BlockMix(x, scratch, r);
            }
        }

        private static void BlockMix(uint[] b, uint[] y, int r)
        {
            uint[] t = new uint[16];
            Array.Copy(b, (2 * r - 1) * 16, t, 0, 16);
            for (int i = 0; i < 2 * r; i++)
            {
                for (int k = 0; k < 16; k++)
                    t[k] ^= b[i * 16 + k];
                Salsa208(t);
                // even blocks go to the first half, odd ones to the second
                int dest = (i % 2 == 0 ? i / 2 : r + i / 2) * 16;
                Array.Copy(t, 0, y, dest, 16);
            }
            Array.Copy(y, 0, b, 0, 32 * r);
        }

        private static uint R(uint a, int b) => (a << b) | (a >> (32 - b));

        private static void Salsa208(uint[] b)
        {
            uint x0 = b[0], x1 = b[1], x2 = b[2], x3 = b[3], x4 = b[4], x5 = b[5], x6 = b[6], x7 = b[7],
                 x8 = b[8], x9 = b[9], x10 = b[10], x11 = b[11], x12 = b[12], x13 = b[13], x14 = b[14], x15 = b[15];
            for (int i = 0; i < 8; i += 2)
            {
                x4 ^= R(x0 + x12, 7); x8 ^= R(x4 + x0, 9); x12 ^= R(x8 + x4, 13); x0 ^= R(x12 + x8, 18);
                x9 ^= R(x5 + x1, 7); x13 ^= R(x9 + x5, 9); x1 ^= R(x13 + x9, 13); x5 ^= R(x1 + x13, 18);
                x14 ^= R(x10 + x6, 7); x2 ^= R(x14 + x10, 9); x6 ^= R(x2 + x14, 13); x10 ^= R(x6 + x2, 18);
                x3 ^= R(x15 + x11, 7); x7 ^= R(x3 + x15, 9); x11 ^= R(x7 + x3, 13); x15 ^= R(x11 + x7, 18);
                x1 ^= R(x0 + x3, 7); x2 ^= R(x1 + x0, 9); x3 ^= R(x2 + x1, 13); x0 ^= R(x3 + x2, 18);
                x6 ^= R(x5 + x4, 7); x7 ^= R(x6 + x5, 9); x4 ^= R(x7 + x6, 13); x5 ^= R(x4 + x7, 18);
                x11 ^= R(x10 + x9, 7); x8 ^= R(x11 + x10, 9); x9 ^= R(x8 + x11, 13); x10 ^= R(x9 + x8, 18);
                x12 ^= R(x15 + x14, 7); x13 ^= R(x12 + x15, 9); x14 ^= R(x13 + x12, 13); x15 ^= R(x14 + x13, 18);
            }
            b[0] += x0; b[1] += x1; b[2] += x2; b[3] += x3; b[4] += x4; b[5] += x5; b[6] += x6; b[7] += x7;
            b[8] += x8; b[9] += x9; b[10] += x10; b[11] += x11; b[12] += x12; b[13] += x13; b[14] += x14; b[15] += x15;
        }

        private static void SwapWords(uint[] words)
        {
            for (int i = 0; i < words.Length; i++)
            {
                uint w = words[i];
                words[i] = (w >> 24) | ((w >> 8) & 0xFF00) | ((w << 8) & 0xFF0000) | (w << 24);
            }
        }

        private static byte[] Pbkdf2Sha256(byte[] password, byte[] salt, int iterations, int dkLen)
        {
            byte[] result = new byte[dkLen];
            using (var hmac = new HMACSHA256(password))
            {
                int blocks = (dkLen + 31) / 32;
                byte[] input = new byte[salt.Length + 4];
                Buffer.BlockCopy(salt, 0, input, 0, salt.Length);
                for (int i = 1; i <= blocks; i++)
                {
                    input[salt.Length] = (byte)(i >> 24);
                    input[salt.Length + 1] = (byte)(i >> 16);
                    input[salt.Length + 2] = (byte)(i >> 8);
                    input[salt.Length + 3] = (byte)i;
                    byte[] u = hmac.ComputeHash(input);
                    byte[] t = (byte[])u.Clone();
                    for (int c = 1; c < iterations; c++)
                    {
                        u = hmac.ComputeHash(u);
                        for (int k = 0; k < t.Length; k++) t[k] ^= u[k];
                    }
                    Buffer.BlockCopy(t, 0, result, (i - 1) * 32, Math.Min(32, dkLen - (i - 1) * 32));
                }
            }
            return result;
        }

        #endregion

        private static byte[] RandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            lock (rng)
            {
                rng.GetBytes(bytes);
            }
            return bytes;
        }

        private static string ToHex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }
    }
}
