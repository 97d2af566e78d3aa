using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Helper
{
	/*
	 encrypt and decrypt a given text using a given key (password)
	 the output of encrypt is a base64 string.
	*/
	public static class StringCipher
	{
		// This constant determines the number of iterations for the password bytes generation function.
		private const int DerivationIterations = 1000;
		/// <summary>
		/// Key and block size in bits. Decrypt uses Keysize / 8 = 32 bytes as the length of both
		/// the salt and the IV prefix, so this must match the 32 bytes Encrypt writes for each.
		/// </summary>
		private const int Keysize = 256;
		// This constant is used to determine the keysize of the encryption algorithm in bits.
		// We divide this by 8 within the code below to get the equivalent number of bytes.

		public static string Encrypt(string plainText, string passPhrase)
		{
			// Salt and IV is randomly generated each time, but is preprended to encrypted cipher text
			// so that the same Salt and IV values can be used when decrypting.  
			byte[] saltStringBytes = Generate256BitsOfRandomEntropy();
			// The IV is 32 bytes because BlockSize is 256 bits, and CBC needs an IV exactly one
			// block long.
			byte[] ivStringBytes = Generate256BitsOfRandomEntropy();
			byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
			using (var passwordDeriveBytes = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
			{
				byte[] keyBytes = passwordDeriveBytes.GetBytes(256 / 8);
				using (var symmetricKey = new RijndaelManaged())
				{
					// A 256-bit block makes this Rijndael rather than AES. Decrypt must set the
					// same block size, mode and padding, or the data cannot be read back.
					symmetricKey.BlockSize = 256;
					symmetricKey.Mode = CipherMode.CBC;
					symmetricKey.Padding = PaddingMode.PKCS7;
					using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
					{
						using (var memoryStream = new MemoryStream())
						{
							using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
							{
								cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
								// FlushFinalBlock writes the PKCS7 padding block before
								// memoryStream is read. Example: 5 plaintext bytes pad to 32, so
								// the output is 32 salt + 32 IV + 32 = 96 bytes, or 128 Base64
								// characters. Even empty plaintext yields one full padding block.
								cryptoStream.FlushFinalBlock();
								// Create the final bytes as a concatenation of the random salt bytes, the random iv bytes and the cipher bytes.
								byte[] cipherTextBytes = saltStringBytes;
								cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
								cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
								memoryStream.Close();
								cryptoStream.Close();
								return Convert.ToBase64String(cipherTextBytes);
							}
						}
					}
				}
			}
		}

		public static string Decrypt(string cipherText, string passPhrase)
		{
			// An empty string returns "" without any decryption. Encrypt never produces "", since
			// its output always holds the salt and IV.
			if (cipherText.Length == 0)
			{
				return "";
			}
			// Get the complete stream of bytes that represent:
			// [32 bytes of Salt] + [32 bytes of IV] + [n bytes of CipherText]
			byte[] cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
			// Get the saltbytes by extracting the first 32 bytes from the supplied cipherText bytes.
			byte[] saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
			// Get the IV bytes by extracting the next 32 bytes from the supplied cipherText bytes.
			byte[] ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
			// Get the actual cipher text bytes by removing the first 64 bytes from the cipherText string.
			byte[] cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();
			// The key can only be rebuilt from the stored salt with the same passphrase and
			// DerivationIterations as Encrypt. A wrong passphrase usually fails the padding check
			// and throws CryptographicException.
			using (var passwordDeriveBytes = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
			{
				byte[] keyBytes = passwordDeriveBytes.GetBytes(256 / 8);
				using (var symmetricKey = new RijndaelManaged())
				{
					symmetricKey.BlockSize = 256;
					symmetricKey.Mode = CipherMode.CBC;
					symmetricKey.Padding = PaddingMode.PKCS7;
					using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
					{
						using (var memoryStream = new MemoryStream(cipherTextBytes))
						{
							using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
							{
								// Plaintext is never longer than its ciphertext, so this buffer is
								// big enough. Only decryptedByteCount bytes are decoded.
								byte[] plainTextBytes = new byte[cipherTextBytes.Length];
								int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
								memoryStream.Close();
								cryptoStream.Close();
								return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
							}
						}
					}
				}
			}
		}

		private static byte[] Generate256BitsOfRandomEntropy()
		{
			var randomBytes = new byte[32]; // 32 Bytes will give us 256 bits.
			using (var rngCsp = new RNGCryptoServiceProvider())
			{
				// Fill the array with cryptographically secure random bytes.
				rngCsp.GetBytes(randomBytes);
			}
			return randomBytes;
		}
	}
}
