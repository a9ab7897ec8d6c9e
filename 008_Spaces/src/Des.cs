using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Spaces
{
    public class Des
    {
        /// <summary>
        /// Returns the ciphertext as uppercase hex, two characters per byte (byte 0x0A becomes
        /// "0A"). Decrypt expects exactly this form.
        /// </summary>
        public static string Encrypt(string pToEncrypt, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            byte[] inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);

            // The key's ASCII bytes serve as both Key and IV, so sKey must be exactly 8 ASCII
            // characters or these setters throw.
            des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);

            des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);

            //把内存流对象包装成加密流对象
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);

            //Write the byte array into the crypto stream
            //(It will end up in the memory stream)
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // This adds the padding and writes the last block; without it the final partial block
            // never reaches ms.
            cs.FlushFinalBlock();

            //Get the data back from the memory stream, and into a string
            StringBuilder ret = new StringBuilder();
            foreach (byte b in ms.ToArray())
            {
                //Format as hex
                ret.AppendFormat("{0:X2}", b);
            }
            return ret.ToString();
        }

        /// <summary>
        /// 解密
        /// </summary>
        public static string Decrypt(string pToDecrypt, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            //Put the input string into the byte array
            byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
            for (int x = 0; x < pToDecrypt.Length / 2; x++)
            {
                int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                inputByteArray[x] = (byte)i;
            }

            // The key rule is the same as in Encrypt: exactly 8 ASCII characters, used as both key
            // and IV.
            des.Key = ASCIIEncoding.ASCII.GetBytes(sKey);
            des.IV = ASCIIEncoding.ASCII.GetBytes(sKey);

            //把内存流对象包装成解密流对象
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(),
            CryptoStreamMode.Write);

            //Write the byte array into the crypto stream
            //(It will end up in the memory stream)
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // Throws CryptographicException when the key differs from the one used to encrypt or
            // the padding does not check out.
            cs.FlushFinalBlock();

            //Get the data back from the memory stream, and into a string
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }

}
