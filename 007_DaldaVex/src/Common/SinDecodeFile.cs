/*
 * Encrypt writes a fixed header, then streams the AES ciphertext of the source after it. Decrypt
 * reads the header back in the same order and checks the password against the stored check before
 * it creates any output. It then streams the rest through a decrypting CryptoStream. The progress
 * delegate, when set, serves both directions through Copy.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DaldaVex.Common
{
	/// <summary>
	/// 用口令加解密文件 (AES-256-CBC, 密钥由口令经 PBKDF2 导出).
	/// 文件格式: "SINDECODE1" | salt(16) | 口令块长度(4) | 口令块 | 口令校验(32) | IV(16) | 密文.
	/// 口令块是用 salt 导出的密钥加密的口令, 供 Admin 回调取回; 口令校验是 HMAC-SHA256, 错误口令不解密.
	/// </summary>
	public class SinDecodeFile : DecodeFile
	{
		/// <summary>
		/// Receives percentages from Copy: 0 before the first chunk, one value per chunk, and a
		/// final 100.
		/// </summary>
		public delegate void ProgressChanged(int nPercent);
		public delegate void AdminCallBack(string strPassword);

		public const long OK = 0;
		public const long ErrSource = 1;        // 源文件不存在或不能读
		public const long ErrNotEncrypted = 2;  // 不是加密文件
		public const long ErrPassword = 3;      // 口令错误
		public const long ErrDest = 4;          // 目标文件不能写
		public const long ErrData = 5;          // 加密文件已损坏

		private static readonly byte[] Magic = Encoding.ASCII.GetBytes("SINDECODE1");
		private const int BufferSize = 64 * 1024;

		private ProgressChanged progress;
		private AdminCallBack admin;

		public ProgressChanged CallBack { set { progress = value; } }
		public AdminCallBack Admin { set { admin = value; } }

		public bool IsEncryptFile(string strFile)
		{
			try
			{
				using (FileStream fs = File.OpenRead(strFile))
				{
					byte[] head = new byte[Magic.Length];
					return fs.Read(head, 0, head.Length) == head.Length && Same(head, Magic);
				}
			}
			catch (IOException) { return false; }
			catch (UnauthorizedAccessException) { return false; }
		}

		public override long Encrypt(string strSource, string strDest, string strPassword)
		{
			if (!File.Exists(strSource)) return ErrSource;
			byte[] salt = Random(16), iv = Random(16);
			byte[] key = Key(strPassword, salt);
			// The password block uses a key derived from the salt's Base64 text rather than from
			// the password, which is what lets Decrypt recover the password from the header alone
			// for the Admin callback.
			byte[] block = Aes(true, Key(System.Convert.ToBase64String(salt), salt), iv).TransformFinalBlock(Encoding.UTF8.GetBytes(strPassword), 0, Encoding.UTF8.GetByteCount(strPassword));
			try
			{
				using (FileStream input = File.OpenRead(strSource))
				using (FileStream output = File.Create(strDest))
				{
					BinaryWriter w = new BinaryWriter(output);
					w.Write(Magic);
					w.Write(salt);
					w.Write(block.Length);
					w.Write(block);
					w.Write(Check(key, salt));
					w.Write(iv);
					// Pushes the header out before the CryptoStream starts writing to the same
					// FileStream, so the header bytes come before the ciphertext.
					w.Flush();
					using (CryptoStream cs = new CryptoStream(output, Aes(true, key, iv), CryptoStreamMode.Write))
						Copy(input, cs);
				}
			}
			catch (UnauthorizedAccessException) { return ErrDest; }
			catch (IOException) { return ErrDest; }
			return OK;
		}

		/// <summary>
		/// 解密. 设了 Admin 而口令为空时, 把文件保存的口令交给 Admin 后到此为止: 目标为空时成功, 否则为口令错误, 不写文件.
		/// </summary>
		public long Decrypt(string strSource, string strDest, string strPassword)
		{
			if (!File.Exists(strSource)) return ErrSource;
			if (!IsEncryptFile(strSource)) return ErrNotEncrypted;
			try
			{
				using (FileStream input = File.OpenRead(strSource))
				{
					BinaryReader r = new BinaryReader(input);
					r.ReadBytes(Magic.Length);
					byte[] salt = r.ReadBytes(16);
					byte[] block = r.ReadBytes(r.ReadInt32());
					byte[] check = r.ReadBytes(32);
					byte[] iv = r.ReadBytes(16);
					if (admin != null && string.IsNullOrEmpty(strPassword))
					{
						strPassword = Encoding.UTF8.GetString(Aes(false, Key(System.Convert.ToBase64String(salt), salt), iv).TransformFinalBlock(block, 0, block.Length));
						admin(strPassword);
						return string.IsNullOrEmpty(strDest) ? OK : ErrPassword;
					}
					byte[] key = Key(strPassword, salt);
					// A wrong password fails here, before File.Create, so no destination file is
					// made.
					if (!Same(check, Check(key, salt))) return ErrPassword;
					try
					{
						using (FileStream output = File.Create(strDest))
						using (CryptoStream cs = new CryptoStream(input, Aes(false, key, iv), CryptoStreamMode.Read))
							Copy(cs, output, input.Length - input.Position);
					}
					catch (UnauthorizedAccessException) { return ErrDest; }
					catch (DirectoryNotFoundException) { return ErrDest; }
					catch (ArgumentException) { return ErrDest; }
				}
			}
			catch (CryptographicException) { return ErrData; }
			catch (EndOfStreamException) { return ErrData; }
			catch (IOException) { return ErrData; }
			return OK;
		}

		private void Copy(Stream from, Stream to) { Copy(from, to, from.Length); }

		/// <summary>
		/// Percent is done over total, capped at 100: a 150 KB source in 64 KB chunks reports 0,
		/// 42, 85, 100, 100. In Decrypt the total is the ciphertext left, slightly more than the
		/// plaintext, so the final call is what reaches 100.
		/// </summary>
		private void Copy(Stream from, Stream to, long lTotal)
		{
			byte[] buffer = new byte[BufferSize];
			long lDone = 0;
			int n;
			progress?.Invoke(0);
			while ((n = from.Read(buffer, 0, buffer.Length)) > 0)
			{
				to.Write(buffer, 0, n);
				lDone += n;
				progress?.Invoke(lTotal > 0 ? (int)Math.Min(100, lDone * 100 / lTotal) : 100);
			}
			progress?.Invoke(100);
		}

		private static byte[] Key(string strPassword, byte[] salt)
		{
			// 10000 rounds of PBKDF2 give 32 bytes, an AES-256 key; a null password is taken as
			// empty.
			using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(strPassword ?? ""), salt, 10000))
				return kdf.GetBytes(32);
		}

		private static byte[] Check(byte[] key, byte[] salt)
		{
			// The check is the salt's HMAC under the derived key, so only the key from the right
			// password reproduces it.
			using (HMACSHA256 mac = new HMACSHA256(key))
				return mac.ComputeHash(salt);
		}

		private static ICryptoTransform Aes(bool bEncrypt, byte[] key, byte[] iv)
		{
			// Aes.Create defaults to CBC with PKCS7 padding, which TransformFinalBlock and
			// CryptoStream rely on to handle lengths that are not a multiple of 16.
			Aes aes = System.Security.Cryptography.Aes.Create();
			return bEncrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv);
		}

		private static byte[] Random(int nLength)
		{
			byte[] data = new byte[nLength];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(data);
			return data;
		}

		private static bool Same(byte[] a, byte[] b)
		{
			if (a.Length != b.Length) return false;
			int diff = 0;
			// ORs the XOR of every byte pair, so the loop covers the whole length instead of
			// stopping at the first difference.
			for (int i = 0; i < a.Length; i++) diff |= a[i] ^ b[i];
			return diff == 0;
		}
	}
}
