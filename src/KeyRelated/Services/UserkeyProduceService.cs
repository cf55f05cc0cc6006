/*
 * Encrypts and decrypts strings with AES-CBC and PKCS7 padding using the configured key and IV,
 * with ciphertext carried as Base64. It also makes short numeric codes from random GUID bytes.
 */
using PelnoVex.KeyRelated.Configs;
using PelnoVex.KeyRelated.Interfaces;
using System;
using System.Security.Cryptography;
using System.Text;

namespace PelnoVex.KeyRelated.Services
{
    public class UserkeyProduceService : ICodeProduceService
    {
        private readonly KeyInfo _keyInfo;

        public UserkeyProduceService(KeyInfo keyInfo)
        {
            _keyInfo = keyInfo;
        }

        public string AesDecrypt(string code)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            // Key and IV are the UTF-8 bytes of the config strings. 16, 24 or 32 ASCII characters
            // give AES-128/192/256, and the IV must be 16 bytes; other lengths make this call
            // throw.
            var decryptor = aes.CreateDecryptor(Encoding.UTF8.GetBytes(_keyInfo.Key), Encoding.UTF8.GetBytes(_keyInfo.IV));
            byte[] inputbyte = null;
            byte[] outputbyte = null;
            try
            {
                // Invalid Base64 or a padding failure is thrown again as a plain Exception whose
                // message has the "解密出錯:" prefix.
                inputbyte = Convert.FromBase64String(code);
                outputbyte = decryptor.TransformFinalBlock(inputbyte, 0, inputbyte.Length);
            }
            catch (Exception error)
            {
                throw new Exception("解密出錯:" + error.Message);
            }

            return Encoding.UTF8.GetString(outputbyte);
        }

        public string AesEncrypt(string code)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            var encryptor = aes.CreateEncryptor(Encoding.UTF8.GetBytes(_keyInfo.Key), Encoding.UTF8.GetBytes(_keyInfo.IV));
            var inputbyte = Encoding.UTF8.GetBytes(code);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(inputbyte, 0, inputbyte.Length));
        }

        public string ProductCode(int count)
        {
            // Reads the first four GUID bytes as an Int32, drops the sign and keeps the first
            // count digits. For example, 123456789 with count 4 gives "1234"; a count larger than
            // the number of digits throws.
            return Math.Abs(BitConverter.ToInt32(Guid.NewGuid().ToByteArray(), 0)).ToString().Substring(0, count);
        }
    }
}
