using LordeVan.MiddleTier.Enums;
using System;
using System.Security.Cryptography;
using System.Text;

namespace LordeVan.MiddleTier.Utilities
{
	/// <summary>
	/// The Windows CryptoAPI scheme of the older clients, in managed code: the key is the MD5 hash of the passphrase
	/// (CryptDeriveKey), the cipher RC4; the cipher text is written either as one character per byte (ASCII) or as
	/// hexadecimal digits (HEX). A null passphrase is the empty passphrase.
	/// </summary>
	public static class WinAPICryptUtility
	{
		/// <summary>
		/// Code page 28591 (ISO-8859-1) maps every byte 0-255 to one character and back, so
		/// ASCII-mode cipher text survives the string round trip; characters above U+00FF in data
		/// become '?'.
		/// </summary>
		private static readonly Encoding ANSI = Encoding.GetEncoding(28591);

		public static string Encrypt(string data, string passphrase, EncryptionEnums.ENCRYPTION_TYPE type)
		{
			if (data == null) return null;

			byte[] cipher = RC4(DeriveKey(passphrase), ANSI.GetBytes(data));

			// Any type other than HEX writes one character per cipher byte.
			return type == EncryptionEnums.ENCRYPTION_TYPE.HEX ? ToHex(cipher) : ANSI.GetString(cipher);
		}

		public static string Decrypt(string data, string passphrase, EncryptionEnums.ENCRYPTION_TYPE type)
		{
			if (data == null) return null;

			byte[] cipher = type == EncryptionEnums.ENCRYPTION_TYPE.HEX ? FromHex(data) : ANSI.GetBytes(data);

			return ANSI.GetString(RC4(DeriveKey(passphrase), cipher));
		}

		private static byte[] DeriveKey(string passphrase)
		{
			using (MD5 md5 = MD5.Create())
			{
				return md5.ComputeHash(ANSI.GetBytes(passphrase ?? String.Empty));
			}
		}

		private static byte[] RC4(byte[] key, byte[] input)
		{
			byte[] s = new byte[256];
			for (int i = 0; i < 256; i++) s[i] = (byte)i;

			for (int i = 0, j = 0; i < 256; i++)
			{
				// MD5 yields 16 bytes, so the key repeats every 16 positions.
				j = (j + s[i] + key[i % key.Length]) & 0xFF;
				byte swap = s[i]; s[i] = s[j]; s[j] = swap;
			}

			byte[] output = new byte[input.Length];
			for (int n = 0, i = 0, j = 0; n < input.Length; n++)
			{
				i = (i + 1) & 0xFF;
				j = (j + s[i]) & 0xFF;
				byte swap = s[i]; s[i] = s[j]; s[j] = swap;
				output[n] = (byte)(input[n] ^ s[(s[i] + s[j]) & 0xFF]);
			}
			return output;
		}

		private static string ToHex(byte[] bytes)
		{
			StringBuilder sb = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes) sb.Append(b.ToString("X2"));
			return sb.ToString();
		}

		private static byte[] FromHex(string hex)
		{
			hex = hex.Trim();
			// Surrounding whitespace is trimmed first; then two digits are needed per byte, so
			// "0A1" fails here before any digit is parsed.
			if (hex.Length % 2 != 0) throw new FormatException("The encrypted value is not a hexadecimal string");

			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			return bytes;
		}
	}
}
