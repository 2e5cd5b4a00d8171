/*
 * Encrypts asset file names into lowercase hex and decrypts downloaded data through one AES-CBC
 * routine with a fixed key and IV, so a given name always maps to the same hex.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

// アセットバンドル等のファイル名とデータの暗号化・復号（AES-128-CBC、鍵とIVはプロジェクト固定）
// ファイル名 : UTF8 → AES → 小文字16進（ファイル名・URLにそのまま使える）
// データ     : AES（PKCS7）の暗号文をそのまま
// ※ 配信サーバー側も同じ鍵・IV・符号化でファイルを置くこと
public static class Encrypt_Decrypt
{
	static readonly byte[] key = Encoding.ASCII.GetBytes ("NBPT_AssetKey_01");
	static readonly byte[] iv = Encoding.ASCII.GetBytes ("NBPT_AssetIV__01");

	public static string EncryptionString(string text)
	{
		// PKCS7 pads to whole 16-byte blocks: a 5-byte name gives 32 hex characters, and a 16-byte
		// name gives 64.
		byte[] bytes = Transform (Encoding.UTF8.GetBytes (text), true);
		StringBuilder sb = new StringBuilder (bytes.Length * 2);
		foreach (byte b in bytes) {
			sb.Append (b.ToString ("x2"));
		}
		return sb.ToString ();
	}

	public static byte[] Decryption(byte[] data)
	{
		// Ciphertext whose padding does not check out makes TransformFinalBlock throw.
		return Transform (data, false);
	}

	static byte[] Transform(byte[] data, bool encrypt)
	{
		using (Aes aes = Aes.Create ()) {
			aes.Key = key;
			aes.IV = iv;
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			using (ICryptoTransform t = encrypt ? aes.CreateEncryptor () : aes.CreateDecryptor ()) {
				return t.TransformFinalBlock (data, 0, data.Length);
			}
		}
	}
}
