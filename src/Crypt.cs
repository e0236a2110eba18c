/*
 * Encrypts and decrypts strings with AES-128 in CBC mode with PKCS7 padding, using a key and IV
 * fixed in the class. Encrypt and Decrypt set up a RijndaelManaged instance and pass its key and
 * IV to the stream helpers. The helpers do the work through a CryptoStream over a MemoryStream,
 * with StreamWriter and StreamReader handling the text as UTF-8. Because the key and IV are
 * constants, bytes written in one run can be decrypted in another.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;

public class Crypt {

	/// <summary>
	/// Each value must encode to 16 bytes in UTF-8 to fit the 128-bit key and block size.
	/// </summary>
	const string	AesIV  = @"AES_IV_16_BYTES_";	      // 16byte
	const string	AesKey = @"AES_KEY_16BYTES_";         // 16byte

	//-------------------------
	//	データの暗号化
	//-------------------------
    public static byte[] Encrypt(string text)
    {
        byte[]	enc;
        using (var aesManaged = new RijndaelManaged()) {
            aesManaged.BlockSize    = 128;
            aesManaged.KeySize      = 128;
            aesManaged.Padding      = PaddingMode.PKCS7;
            aesManaged.Mode         = CipherMode.CBC;
            aesManaged.Key          = Encoding.UTF8.GetBytes(AesKey);
            aesManaged.IV           = Encoding.UTF8.GetBytes(AesIV);

            // The helper builds its own cipher object, whose default mode and padding (CBC, PKCS7)
            // match the settings made here.
            enc                     = EncryptStringToBytes(text, aesManaged.Key, aesManaged.IV);
        }

        return enc;
    }

    //-------------------------
    //	データの復号
    //-------------------------
    public static string Decrypt(byte[] crypt)
    {
        string	text;
        using (var aesManaged = new RijndaelManaged()) {
            aesManaged.BlockSize    = 128;
            aesManaged.KeySize      = 128;
            aesManaged.Padding      = PaddingMode.PKCS7;
            aesManaged.Mode         = CipherMode.CBC;
            aesManaged.Key          = Encoding.UTF8.GetBytes(AesKey);
            aesManaged.IV           = Encoding.UTF8.GetBytes(AesIV);

            text                    = DecryptStringFromBytes(crypt, aesManaged.Key, aesManaged.IV);
        }

        return text;
    }

    //===========================
    //	文字列から暗号
    //===========================
    public static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
    {
        // Null or empty input throws instead of producing an empty cipher.
        if (plainText == null || plainText.Length <= 0) {
            throw new System.ArgumentNullException("plainText");
        }
        if (Key == null || Key.Length <= 0) {
            throw new System.ArgumentNullException("Key");
        }
        if (IV == null || IV.Length <= 0) {
            throw new System.ArgumentNullException("Key");
        }

        byte[] encrypted;

        using (var rijAlg = new RijndaelManaged()) {
            rijAlg.Key  = Key;
            rijAlg.IV   = IV;

            var encryptor   = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

            using (var msEncrypt = new MemoryStream()) {
                using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write)) {
                    // The writer must be disposed before the MemoryStream is read, because
                    // disposing it flushes the CryptoStream, which writes the final padded block.
                    using (var swEncrypt = new StreamWriter(csEncrypt)) {
                        swEncrypt.Write(plainText);
                    }
                    encrypted   = msEncrypt.ToArray();
                }
            }
        }

        return encrypted;
    }

    //===========================
    //	暗号から文字列
    //===========================
    static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
    {
        // Cipher text with a partial block or bad padding makes the read below throw a
        // CryptographicException.
        if (cipherText == null || cipherText.Length <= 0) {
            throw new System.ArgumentNullException("cipherText");
        }
        if (Key == null || Key.Length <= 0) {
            throw new System.ArgumentNullException("Key");
        }
        if (IV == null || IV.Length <= 0) {
            throw new System.ArgumentNullException("Key");
        }

        string plaintext    = null;

        using (var rijAlg = new RijndaelManaged()) {
            rijAlg.Key  = Key;
            rijAlg.IV   = IV;

            var decryptor   = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

            using (var msDecrypt = new MemoryStream(cipherText)) {
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read)) {
                    using (var srDecrypt = new StreamReader(csDecrypt)) {
                        // ReadToEnd decodes the bytes as UTF-8 by default, matching the
                        // StreamWriter used for encryption.
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }
        }

        return plaintext;
    }

 }
