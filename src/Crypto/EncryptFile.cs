/*
 * Writes files and strings in the encrypted form that DecryptFile and Decrypt read back. The two
 * file methods derive a 32-byte key and a 32-byte IV from a password with Rfc2898DeriveBytes and
 * set a 256-bit block. They then stream the input through a CryptoStream in 1024-byte chunks into
 * the output file. Encrypt and Decrypt form a separate pair for short strings: the key comes from
 * PasswordDeriveBytes with no salt, the IV is fixed at 16 bytes and the block is the default 128
 * bits, with the ciphertext carried as base64.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Management;
using System.Security.Cryptography;

namespace Enable_Tool_NG.Crypto
{
    internal class EncryptFile
    {
        #region Internal Methods =====================================

        /// <summary>
        /// Encrypts a xml file
        /// </summary>
        internal static void EncryptXmlFile(string inputFile, string fileOutput)
        {
            // Every exception is swallowed by the empty catch, so a missing input or an unwritable
            // output gives the caller no signal and can leave an empty or partial output file.
            try
            {
                StringBuilder _sb = new StringBuilder();
                _sb.Append("<FILE_ENCRYPTION_PASSWORD>");

                StringBuilder _sb2 = new StringBuilder();
                for (int i = 0; i < 8; i++)
                    _sb2.Append("," + _sb.Length);

                byte[] salt = Encoding.ASCII.GetBytes(_sb2.ToString());

                Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(_sb.ToString(), salt, 10000);

                RijndaelManaged rijndael = new RijndaelManaged();
                // keysize (256) serves here as the block size, so it must equal the 256 that
                // DecryptFile sets. Changing the constant would also change the key length used by
                // Encrypt and Decrypt.
                rijndael.BlockSize = keysize;

                byte[] key = keyDerivation.GetBytes(rijndael.KeySize / 8);

                byte[] iv = keyDerivation.GetBytes(rijndael.BlockSize / 8);

                rijndael.Key = key;
                rijndael.IV = iv;

                // FileMode.Create truncates an existing file, so the output path must differ from
                // inputFile, or the source is emptied before it is read.
                FileStream outputFileStream = new FileStream(fileOutput, FileMode.Create);

                CryptoStream cryptoStream = new CryptoStream(outputFileStream, rijndael.CreateEncryptor(key, iv), CryptoStreamMode.Write);

                byte[] buffer = new byte[1024];

                FileStream inputFileStream = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.Delete);

                int read = inputFileStream.Read(buffer, 0, buffer.Length);

                // Read returns 0 only at the end of the file, so the loop copies the whole input.
                // A read of fewer than 1024 bytes simply writes that many.
                while (read > 0)
                {
                    cryptoStream.Write(buffer, 0, read);
                    read = inputFileStream.Read(buffer, 0, buffer.Length);
                }

                // This pads with the default PKCS7 scheme and writes the last block, so even an
                // empty input produces one full 32-byte block.
                cryptoStream.FlushFinalBlock();
                cryptoStream.Close();
                outputFileStream.Close();
                inputFileStream.Close();
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Encrypts a p file from a string input
        /// </summary>
        internal static void EncryptPFileFromString(string content, string fileOutput)
        {
            try
            {
                StringBuilder _sb = new StringBuilder();
                _sb.Append("<FILE_ENCRYPTION_PASSWORD>");

                StringBuilder _sb2 = new StringBuilder();
                for (int i = 0; i < 8; i++)
                    _sb2.Append("," + _sb.Length);

                byte[] salt = Encoding.ASCII.GetBytes(_sb2.ToString());

                Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(_sb.ToString(), salt, 10000);

                RijndaelManaged rijndael = new RijndaelManaged();
                rijndael.BlockSize = keysize;

                byte[] key = keyDerivation.GetBytes(rijndael.KeySize / 8);

                byte[] iv = keyDerivation.GetBytes(rijndael.BlockSize / 8);

                rijndael.Key = key;
                rijndael.IV = iv;

                FileStream outputFileStream = new FileStream(fileOutput, FileMode.Create);

                CryptoStream cryptoStream = new CryptoStream(outputFileStream, rijndael.CreateEncryptor(key, iv), CryptoStreamMode.Write);

                byte[] buffer = new byte[1024];



                // The content is encoded as UTF-8, which matches the StreamReader in DecryptPFile
                // because it reads UTF-8 by default.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(content);
                MemoryStream ms = new MemoryStream(bytes);



                // The MemoryStream is chunked in the same way as a file, so a 2500-byte string is
                // written as 1024, 1024 and 452 bytes.
                int read = ms.Read(buffer, 0, buffer.Length);

                while (read > 0)
                {
                    cryptoStream.Write(buffer, 0, read);
                    read = ms.Read(buffer, 0, buffer.Length);
                }

                cryptoStream.FlushFinalBlock();
                cryptoStream.Close();
                outputFileStream.Close();
                ms.Close();
            }
            catch (Exception)
            {
                // A failed write reaches the caller, which reports it
                throw;
            }
        }



        /// <summary>
        /// A size in bits: it is the block size of the file ciphers and the key length of the
        /// string cipher, 32 bytes in both uses.
        /// </summary>
        const int keysize = 256;

        /// <summary>
        /// Credential of the database user, encrypted with Encrypt()
        /// </summary>
        internal const string SQL_CredentialForOpen = "owJeAn7dFVye2AuGwNHJJLml2YHllraT3YzrF9pUJ/V=";
        /// <summary>
        /// Sixteen ASCII characters give a 16-byte IV, matching RijndaelManaged's default 128-bit
        /// block used by Encrypt and Decrypt. With a fixed key and IV, the same plaintext always
        /// yields the same ciphertext.
        /// </summary>
        private static readonly byte[] initVectorBytes = Encoding.ASCII.GetBytes("pknhtfvgyhkokl34");

        /// <summary>
        /// Encrypts a string and returns it as base64
        /// </summary>
        internal static string Encrypt(string plainText)
        {
            StringBuilder _sb2 = new StringBuilder();
            // The password is ";16" written eight times, giving ";16;16;16;16;16;16;16;16".
            // Decrypt must build the identical string.
            for (int i = 0; i < 8; i++)
                _sb2.Append(";" + 16);

            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            // With a null salt, PasswordDeriveBytes gives the same key on every call, which is
            // what lets Decrypt reproduce it.
            using (PasswordDeriveBytes password = new PasswordDeriveBytes(_sb2.ToString(), null))
            {
                byte[] keyBytes = password.GetBytes(keysize / 8);
                using (RijndaelManaged symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                            {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                cryptoStream.FlushFinalBlock();
                                // The ciphertext length is the plaintext length rounded up to the
                                // next multiple of 16, so 5 bytes become 16 and 16 bytes become
                                // 32.
                                byte[] cipherTextBytes = memoryStream.ToArray();
                                return Convert.ToBase64String(cipherTextBytes);
                            }
                        }
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Reverses Encrypt: the base64 text is decoded, run through the same key and fixed IV, and
        /// returned as UTF-8 text. Invalid base64 throws a FormatException and a wrong key or
        /// altered text throws a CryptographicException, and neither is caught here.
        /// </summary>
        internal static string Decrypt(string cipherText)
        {
            StringBuilder _sb2 = new StringBuilder();
            for (int i = 0; i < 8; i++)
                _sb2.Append(";" + 16);

            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            using (PasswordDeriveBytes password = new PasswordDeriveBytes(_sb2.ToString(), null))
            {
                byte[] keyBytes = password.GetBytes(keysize / 8);
                using (RijndaelManaged symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
                    {
                        using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                        {
                            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                // A ciphertext is never shorter than its plaintext, so a buffer of
                                // the ciphertext's length is large enough. Only decryptedByteCount
                                // bytes are decoded, so the unused trailing zeros are dropped.
                                byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                                int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }


    }
}
