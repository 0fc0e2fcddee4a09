using System;
using System.Security.Cryptography;

namespace HashCalculator
{
	// Password hashing with PBKDF2; the salt and the iteration count are stored beside each hash.
	public static class HashCalculator
	{
		private const int HashSize = 32;
		private const int SaltSize = 16;

		// A fresh random salt on every read.
		public static byte[] Salt
		{
			get
			{
				byte[] salt = new byte[SaltSize];
				using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
				{
					generator.GetBytes(salt);
				}
				return salt;
			}
		}

		public static short IterationsNumber
		{
			get { return 10000; }
		}

		public static byte[] CalculateHash(string password, byte[] salt, short iterationsNumber)
		{
			using (Rfc2898DeriveBytes hash = new Rfc2898DeriveBytes(password, salt, iterationsNumber))
			{
				return hash.GetBytes(HashSize);
			}
		}

		public static void ClearBuffer(byte[] buffer)
		{
			Array.Clear(buffer, 0, buffer.Length);
		}
	}
}
