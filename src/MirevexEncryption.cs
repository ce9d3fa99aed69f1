using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The studio's encryption of saved text: a persistent object (IPersistent.encryption) hands the text it saves to
/// Encrypt and the text it loads to Decrypt. AES with a key made from the object's pass phrase; the encrypted text is
/// Base64 of a fresh random IV followed by the cipher text.
/// </summary>
public class MirevexEncryption
{
	private const int IV_SIZE = 16;

	private readonly byte[] _key;

	public MirevexEncryption(string passPhrase)
	{
		_key = SHA256.HashData(Encoding.UTF8.GetBytes(passPhrase));
	}

	public string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = _key;
			byte[] iv = aes.IV;
			return Convert.ToBase64String([.. iv, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv)]);
		}
	}

	public string Decrypt(string text)
	{
		byte[] data = Convert.FromBase64String(text);
		using (Aes aes = Aes.Create())
		{
			aes.Key = _key;
			return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(IV_SIZE), data.AsSpan(0, IV_SIZE)));
		}
	}
}
