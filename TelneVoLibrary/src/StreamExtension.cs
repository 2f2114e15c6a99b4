using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace TelneVo.Library;

/// <summary>
/// Whole-stream transforms. Each reads its source from the present position to the end and
/// returns a new memory stream at position 0.
/// </summary>
public static class StreamExtension
{
    /// <summary>
    /// The bytes from the present position to the end.
    /// </summary>
    public static byte[] ReadBytes(this Stream stream)
    {
        using (var buffer = new MemoryStream())
        {
            stream.CopyTo(buffer);
            return buffer.ToArray();
        }
    }

    /// <summary>
    /// The GZip-compressed form of the stream.
    /// </summary>
    public static MemoryStream Zip(this Stream stream)
    {
        var result = new MemoryStream();

        using (var zip = new GZipStream(result, CompressionMode.Compress, true))
        {
            stream.CopyTo(zip);
        }

        result.Position = 0;
        return result;
    }

    /// <summary>
    /// The stream decompressed from GZip; data that is not GZip throws.
    /// </summary>
    public static MemoryStream Unzip(this Stream stream)
    {
        var result = new MemoryStream();

        using (var zip = new GZipStream(stream, CompressionMode.Decompress, true))
        {
            zip.CopyTo(result);
        }

        result.Position = 0;
        return result;
    }

    /// <summary>
    /// The stream encrypted with AES-256 (CBC, PKCS7) under a key derived from the key text
    /// (PBKDF2, 10000 rounds): 16 salt bytes, 16 IV bytes, then the cipher text.
    /// </summary>
    public static MemoryStream Encrypt(this Stream stream, string key)
    {
        var result = new MemoryStream();

        using (var derive = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(key), newRandomBytes(16), 10000))
        using (var aes = Aes.Create())
        {
            aes.Key = derive.GetBytes(32);
            aes.GenerateIV();
            result.Write(derive.Salt, 0, derive.Salt.Length);
            result.Write(aes.IV, 0, aes.IV.Length);

            using (var crypto = new CryptoStream(result, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                stream.CopyTo(crypto);
                crypto.FlushFinalBlock();
                result = new MemoryStream(result.ToArray());
            }
        }

        return result;
    }

    private static byte[] newRandomBytes(int count)
    {
        var bytes = new byte[count];

        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }

        return bytes;
    }
}
