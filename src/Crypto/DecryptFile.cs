/*
 * Reads files written with a password-derived Rijndael cipher and turns them into an XmlDocument,
 * an array of text lines or a decrypted temp file. Each decrypt method repeats the same setup: a
 * salt is built from the password length, and Rfc2898DeriveBytes with 10000 iterations yields a
 * 32-byte key and then a 32-byte IV. The file is then read through a CryptoStream using the
 * default CBC mode and a 256-bit block. These settings must stay equal to those in EncryptFile, or
 * decryption fails with a padding or XML error. IsEncrypted lets a caller choose between a plain
 * load and these methods by first trying a plain XML parse.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Security.Cryptography;
using System.Windows;
using static Enable_Tool_NG.WriteDebug;
using System.Text;

namespace Enable_Tool_NG.Crypto
{
    internal class DecryptFile
    {
        /// <summary>
        /// Function responsible to decrypt the xml file			  
        /// </summary>
        /// <param name="inputFile"></param>
        /// <returns></returns>
        internal static XmlDocument DecryptXmlFile(string inputFile)
        {
            XmlDocument _xmlFileResult = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities that the
            // decrypted text refers to.
            _xmlFileResult.XmlResolver = null;

            FileInfo _file = new FileInfo(inputFile);

            // The file is opened before the try block, so a missing or locked file throws to the
            // caller instead of returning null. FileShare.Delete lets other code delete the file
            // while it is open, but not read or write it.
            FileStream inputFileStream = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.Delete);

            try
            {
                StringBuilder _sb = new StringBuilder();
                _sb.Append("<FILE_ENCRYPTION_PASSWORD>");

                StringBuilder _sb2 = new StringBuilder();
                // The salt is the password's character count written eight times, each with a
                // leading comma. A 10-character password, for example, would give
                // ",10,10,10,10,10,10,10,10", which is 24 ASCII bytes.
                for (int i = 0; i < 8; i++)
                    _sb2.Append("," + _sb.Length);

                byte[] salt = Encoding.ASCII.GetBytes(_sb2.ToString());

                Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(_sb.ToString(), salt, 10000);

                RijndaelManaged rijndael = new RijndaelManaged();
                // The block size is set before the IV is derived because the IV length is read
                // from it. It must match the encryptor's 256 bits, so the IV is 32 bytes rather
                // than the default 16.
                rijndael.BlockSize = 256;

                // KeySize keeps its default of 256 bits, so the key is the first 32 derived bytes.
                // The IV on the next line continues the same derivation stream, so swapping these
                // two calls would change both values.
                byte[] key = keyDerivation.GetBytes(rijndael.KeySize / 8);

                byte[] iv = keyDerivation.GetBytes(rijndael.BlockSize / 8);

                rijndael.Key = key;
                    rijndael.IV = iv;

                var decryptor = rijndael.CreateDecryptor(key, iv);

                var decryptStream = new CryptoStream(inputFileStream, decryptor, CryptoStreamMode.Read);
                var reader = new StreamReader(decryptStream);
                // The whole plaintext is read into memory. A wrong key or a corrupt file surfaces
                // here as a CryptographicException on the final padding, which the catch turns
                // into null.
                var decryptedText = reader.ReadToEnd();
                decryptStream.Close();
                inputFileStream.Close();
                _xmlFileResult.LoadXml(decryptedText);
                return _xmlFileResult;
            }
            catch (Exception)
            {
                // Any failure, including malformed XML from LoadXml, closes the file and returns
                // null, so callers must check for null.
                inputFileStream.Close();
            }

            return null;
        }


        /// <summary>
        /// Function responsible to decrypt the p file			  
        /// </summary>
        /// <param name="inputFile"></param>
        /// <returns></returns>
        internal static string[] DecryptPFile(string inputFile)
        {
            try
            {
                string extension = Path.GetExtension(inputFile);
                // The comparison is ordinal and case-sensitive, so only a lowercase ".p" is
                // decrypted. Every other file, including ".P", is read as plain text below.
                if (extension.Equals(".p"))
                {
                    StringBuilder _sb = new StringBuilder();
                    _sb.Append("<FILE_ENCRYPTION_PASSWORD>");

                    StringBuilder _sb2 = new StringBuilder();
                    for (int i = 0; i < 8; i++)
                        _sb2.Append("," + _sb.Length);

                    byte[] salt = Encoding.ASCII.GetBytes(_sb2.ToString());

                    Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(_sb.ToString(), salt, 10000);

                    RijndaelManaged rijndael = new RijndaelManaged();
                    rijndael.BlockSize = 256;

                    byte[] key = keyDerivation.GetBytes(rijndael.KeySize / 8);

                    byte[] iv = keyDerivation.GetBytes(rijndael.BlockSize / 8);

                    rijndael.Key = key;
                    rijndael.IV = iv;

                    FileStream inputFileStream = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.Delete);

                    var decryptor = rijndael.CreateDecryptor(key, iv);

                    var decryptStream = new CryptoStream(inputFileStream, decryptor, CryptoStreamMode.Read);
                    var reader = new StreamReader(decryptStream);
                    var decryptedText = reader.ReadToEnd();
                    // Both CRLF and LF endings split lines and empty entries are dropped, so blank
                    // lines vanish and array indexes do not follow the file's line numbers. For
                    // example, "a\r\n\r\nb" gives {"a","b"}.
                    string[] lineArray = decryptedText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    decryptStream.Close();
                    return lineArray;
                }
                StreamReader sr = new StreamReader(inputFile);
                string[] linesArray = sr.ReadToEnd().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                sr.Close();
                return linesArray;
            }
            catch (Exception ex)
            {
                // Errors from either branch are logged and turned into null.
                DeveloperMessage("Catching decryption error: \n" + ex.ToString());
            }

            return null;

        }


        /// <summary>
        /// Responsible function to permit the manual decrypt of files XML			  
        /// </summary>
        /// <param name="inputFile"></param>
        /// <returns></returns>
        internal static XmlDocument DecryptEncryptedXmlFilesManually(string inputFile)
        {
            try
            {
                string extension = Path.GetExtension(inputFile);
                // Only a lowercase ".xml" extension is decrypted. Other files get an empty
                // XmlDocument, whereas a failure returns null, so callers can tell the two cases
                // apart.
                if (extension.Equals(".xml"))
                {
                    StringBuilder _sb = new StringBuilder();
                    _sb.Append("<FILE_ENCRYPTION_PASSWORD>");

                    StringBuilder _sb2 = new StringBuilder();
                    for (int i = 0; i < 8; i++)
                        _sb2.Append("," + _sb.Length);

                    byte[] salt = Encoding.ASCII.GetBytes(_sb2.ToString());

                    Rfc2898DeriveBytes keyDerivation = new Rfc2898DeriveBytes(_sb.ToString(), salt, 10000);

                    RijndaelManaged rijndael = new RijndaelManaged();
                    rijndael.BlockSize = 256;

                    byte[] key = keyDerivation.GetBytes(rijndael.KeySize / 8);

                    byte[] iv = keyDerivation.GetBytes(rijndael.BlockSize / 8);

                    rijndael.Key = key;
                    rijndael.IV = iv;

                    FileStream _fileToBeDecrypt = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.Delete);

                    var decryptor = rijndael.CreateDecryptor(key, iv);

                    var decryptStream = new CryptoStream(_fileToBeDecrypt, decryptor, CryptoStreamMode.Read);
                    XmlDocument _readerFile = new XmlDocument();
                    _readerFile.XmlResolver = null;
                    var _readcrypt = new StreamReader(decryptStream);
                    var decryptedText = _readcrypt.ReadToEnd();
                    decryptStream.Close();
                    _readerFile.LoadXml(decryptedText);
                    return _readerFile;
                }
                return new XmlDocument();
            }
            catch (Exception ex)
            {
                DeveloperMessage("Catching decryption error: \n" + ex.ToString());
            }
            return null;
        }


        /// <summary>
        /// Responsible function to permit the manual decrypt of files			  
        /// </summary>
        /// <param name="inputFile"></param>
        /// <returns></returns>
        internal static string DecryptEEFFile(string inputFile)
        {

            MemoryStream memStream = new MemoryStream();
            FileInfo _file = new FileInfo(inputFile);
            FileStream _fileToBeDecrypt = null;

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
                rijndael.BlockSize = 256;

                byte[] key = keyDerivation.GetBytes(rijndael.KeySize / 8);

                byte[] iv = keyDerivation.GetBytes(rijndael.BlockSize / 8);

                rijndael.Key = key;
                rijndael.IV = iv;

                _fileToBeDecrypt = new FileStream(inputFile, FileMode.Open, FileAccess.Read, FileShare.Delete);

                var decryptor = rijndael.CreateDecryptor(key, iv);

                var decryptStream = new CryptoStream(_fileToBeDecrypt, decryptor, CryptoStreamMode.Read);
                // The random GUID name gives a fresh path on each call. The decrypted file is left
                // on disk for the caller, which owns it and must delete it.
                string pathTosave = GetTempFilePathWithExtension(".dfu");

                // If the path already exists, nothing is written, but that path is still returned.
                if (!File.Exists(pathTosave))
                {
                    using (FileStream fs = File.Create(pathTosave))
                    {
                        int data;
                        // This copies one byte at a time until ReadByte returns -1 at the end of
                        // the decrypted data. A padding error from a wrong key is thrown during
                        // the last reads, after part of the output has already been written.
                        while ((data = decryptStream.ReadByte()) != -1)
                        {
                            fs.WriteByte((byte)data);
                        }
                    }
                }


               decryptStream.Close();
                return pathTosave;
            }
            catch (Exception ex)
            {
                // The file stream is still null if the failure came before it was opened. In every
                // failure case the method returns an empty string, not null.
                _fileToBeDecrypt?.Close();
                DeveloperMessage("Catching decryption error: \n" + ex.ToString());
            }

            return "";
        }


        /// <summary>
        /// Returns a new unique file path in the temp folder with the given extension			  
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        internal static string GetTempFilePathWithExtension(string extension)
        {
            // This only builds the path and creates nothing on disk, so uniqueness rests on the
            // random GUID, shown in its default 36-character form before the extension.
            var path = Path.GetTempPath();
            Guid guid = Guid.NewGuid();
            var fileName = guid.ToString() + extension;
            return Path.Combine(path, fileName);
        }

        /// <summary>
        /// Guess if parsing the file will cause an exception, meaning the file is encrypted			  
        /// </summary>
        /// <param name="_xmlFilePath"></param>
        /// <returns></returns>
        internal static bool IsEncrypted(string _xmlFilePath)
        {
            XmlDocument _xmlfile = new XmlDocument();
            _xmlfile.XmlResolver = null;
            try
            {
                // Any load failure counts as encrypted, so a missing file or a plain file with
                // broken XML also returns true.
                _xmlfile.Load(_xmlFilePath);
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }
    }
}
