/*
 * Encrypts and decrypts strings with AES in ECB mode with PKCS7 padding, using a key string fixed
 * in code. Encoding turns UTF-8 bytes into Base64 ciphertext. Decoding reverses this and reads the
 * plaintext as ASCII with NUL characters removed. A decryption failure is logged and returns an
 * empty string. Invalid Base64 and every encoding error reach the caller.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace DaldaNex.Helper
{
    public class AESSecurity
    {
        public static string AESDecode(string text)
        {
            string key = "AES_KEY_16_BYTES";
            string decodeText = string.Empty;
            // This runs outside the try, so invalid Base64 throws a FormatException to the caller
            // rather than returning empty.
            byte[] textByte =
                Convert.FromBase64String(text);
            try
            {
                RijndaelManaged aes = new RijndaelManaged();
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                aes.BlockSize = 128;
                byte[] keyBytes = Encoding.UTF8.GetBytes(key);

                //解密密钥~必须为 字节型数组 keyByte.KeySize / 8 大小byte8
                byte[] keyByte = new byte[16];
                int len = keyBytes.Length;
                if (len > keyByte.Length) len = keyByte.Length;
                System.Array.Copy(keyBytes, keyByte, len);
                aes.Key = keyByte;
                ICryptoTransform transform = aes.CreateDecryptor();
                byte[] plainText = transform.TransformFinalBlock(textByte, 0, textByte.Length);
                // ASCII turns any byte above 127 into '?', so text with non-ASCII characters does
                // not survive a round trip through AESEncode.
                decodeText = Encoding.ASCII.GetString(plainText);
                decodeText = decodeText.Replace("\0", "");
            }
            catch (Exception e)
            {
                // After logging, decodeText is still empty, and that empty string is returned.
                Global.Log.Error("AES Decode failed,the reason is:" + e.Message.ToString());
            }
            return decodeText;
        }

        public static string AESEncode(string text)
        {
            string key = "AES_KEY_16_BYTES";
            byte[] textBytes = Encoding.UTF8.GetBytes(text);
            RijndaelManaged RijndaelCSP = new RijndaelManaged();
            RijndaelCSP.KeySize = 128;
            RijndaelCSP.Mode = CipherMode.ECB;
            RijndaelCSP.Padding = PaddingMode.PKCS7;
            RijndaelCSP.Key = Encoding.UTF8.GetBytes(key);
            RijndaelManagedTransform rijndaelTransform = RijndaelCSP.CreateEncryptor() as RijndaelManagedTransform;
            byte[] Rijndael_Encrypt = rijndaelTransform.TransformFinalBlock(textBytes, 0, textBytes.Length);
            // The ciphertext is returned as Base64, which is the form AESDecode expects as input.
            string textResult = Convert.ToBase64String(Rijndael_Encrypt);
            return textResult;
        }
    }
}
