using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the save text with AES and a 16-character key, and encodes it to Base64. The random IV
/// is written before the cipher text. Text that was not written this way throws on the way back.
/// </summary>
public static class TEncryptor
{
	public static string encryptAndEncodeToBase64(string text, string key) {
		using (Aes aes = createAes(key)) {
			aes.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes(text);
			byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
			byte[] all = new byte[aes.IV.Length + cipher.Length];
			aes.IV.CopyTo(all, 0);
			cipher.CopyTo(all, aes.IV.Length);
			return Convert.ToBase64String(all);
		}
	}
	
	public static string decryptAndDecodeFromBase64(string text, string key) {
		byte[] all = Convert.FromBase64String(text);
		using (Aes aes = createAes(key)) {
			byte[] iv = new byte[aes.BlockSize / 8];
			if (all.Length <= iv.Length) {
				throw new CryptographicException("Save text too short");
			}
			Array.Copy(all, iv, iv.Length);
			aes.IV = iv;
			byte[] plain = aes.CreateDecryptor().TransformFinalBlock(all, iv.Length, all.Length - iv.Length);
			return Encoding.UTF8.GetString(plain);
		}
	}
	
	private static Aes createAes(string key) {
		Aes aes = Aes.Create();
		aes.Key = Encoding.UTF8.GetBytes(key);
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		return aes;
	}
}
