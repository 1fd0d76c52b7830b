using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES (CBC, PKCS7) with the key and IV taken from the bytes of a key string, MD5 hex digests and
/// Base64 text, for the API traffic and the encrypted prefs files.
/// </summary>
public class FGCrypt
{
	public static string AesEncryptBase64(string text, string key)
	{
		return Convert.ToBase64String(AesEncrypt(Encoding.UTF8.GetBytes(text), key, 256));
	}

	public static string AesDecryptBase64(string text, string key)
	{
		return Encoding.UTF8.GetString(AesDecrypt(Convert.FromBase64String(text), key, 256));
	}

	public static byte[] AesEncrypt(byte[] data, string key, int keySize)
	{
		using(Aes aes = CreateAes(key, keySize))
		using(ICryptoTransform encryptor = aes.CreateEncryptor())
		{
			return encryptor.TransformFinalBlock(data, 0, data.Length);
		}
	}

	public static byte[] AesDecrypt(byte[] data, string key, int keySize)
	{
		using(Aes aes = CreateAes(key, keySize))
		using(ICryptoTransform decryptor = aes.CreateDecryptor())
		{
			return decryptor.TransformFinalBlock(data, 0, data.Length);
		}
	}

	public static string GetMD5HashString(string text)
	{
		return GetMD5HashString(Encoding.UTF8.GetBytes(text));
	}

	public static string GetMD5HashString(byte[] data)
	{
		using(MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(data);
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			for(int i = 0; i < hash.Length; i++)
				sb.Append(hash[i].ToString("x2"));
			return sb.ToString();
		}
	}

	public static string Base64Encrypt(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
	}

	// The key is the key string's UTF-8 bytes, zero-padded or cut to keySize bits; the IV is the
	// key's first 16 bytes.
	static Aes CreateAes(string key, int keySize)
	{
		byte[] keyBytes = new byte[keySize / 8];
		byte[] source = Encoding.UTF8.GetBytes(key);
		Array.Copy(source, keyBytes, Math.Min(source.Length, keyBytes.Length));
		byte[] iv = new byte[16];
		Array.Copy(keyBytes, iv, iv.Length);

		Aes aes = Aes.Create();
		aes.KeySize = keySize;
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = keyBytes;
		aes.IV = iv;
		return aes;
	}
}
