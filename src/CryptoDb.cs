/*
 * Keeps an in-memory name/value store where both names and values are held encrypted, with typed
 * setters and getters and XML file load and save. Every setter and getter first encrypts the name.
 * Key and IV stay fixed for the process, so equal names give equal ciphertext, and lookups compare
 * encrypted keys directly. Values are stored as strings and converted when read. SaveToFile
 * decrypts every entry into an XML string handed to EncryptFile, and LoadFromFile reads a file
 * back through DecryptFile and feeds each element into Set, merging with what is already stored.
 */
using Enable_Tool_NG;
using Enable_Tool_NG.Crypto;
using Enable_Tool_NG.Properties;
using Enable_Tool_NG.Tabs_Operations;
using Enable_Tool_NG.xDialog;

using MetroFramework.Controls;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;


namespace Enable_Tool_NG
{
    internal static class CryptoDb
    {
        /// <summary>
        /// Outcome of Set. Set never returns NOT_FOUND, but its name, "NOT_FOUND", is the text
        /// GetString returns for a missing entry, and GetList tests against it.
        /// </summary>
        internal enum Result
        {
            UPDATED,
            NEW,
            NOT_FOUND
        }


        /// <summary>
        /// Pairs of encrypted name and encrypted value. Set keeps names unique and moves an updated
        /// pair to the end, so list order is the order of last write, which SaveToFile keeps.
        /// </summary>
        private static volatile List<KeyValuePair<String, String>> _entries = new List<KeyValuePair<string, string>>();

        #region Methods

        #region setters

        /// <summary>
        /// Matching is exact on the plain name, because different names encrypt differently: "Port"
        /// and "port" make two separate entries.
        /// </summary>
        internal static Result Set(string _name, string _value)
        {
            string encryptedValue = Encrypt(_value);
            string encryptedName = Encrypt(_name);

            int existingIndex = _entries.FindIndex(entry => entry.Key.Equals(encryptedName));
            if (existingIndex >= 0)
            {
                // Remove-then-append rather than replacing in place, so the updated pair ends up
                // last in the list.
                _entries.RemoveAt(existingIndex);
                _entries.Add(new KeyValuePair<string, string>(encryptedName, encryptedValue));
                return Result.UPDATED;
            }

            _entries.Add(new KeyValuePair<string, string>(encryptedName, encryptedValue));
            return Result.NEW;
        }

        /// <summary>
        /// The invariant culture makes the stored text always use a dot, e.g. 1.5 is stored as
        /// "1.5" whatever the regional settings; otherwise this works like the string overload.
        /// </summary>
        internal static Result Set(string _name, double _number)
        {
            string encryptedValue = Encrypt(_number.ToString(CultureInfo.InvariantCulture));
            string encryptedName = Encrypt(_name);

            int existingIndex = _entries.FindIndex(entry => entry.Key.Equals(encryptedName));
            if (existingIndex >= 0)
            {
                _entries.RemoveAt(existingIndex);
                _entries.Add(new KeyValuePair<string, string>(encryptedName, encryptedValue));
                return Result.UPDATED;
            }

            _entries.Add(new KeyValuePair<string, string>(encryptedName, encryptedValue));
            return Result.NEW;
        }

        /// <summary>
        /// Stores "true" or "false"; GetBool accepts these and also "1".
        /// </summary>
        internal static Result Set(string _name, bool _state)
        {
            string encryptedValue = Encrypt(_state ? "true" : "false");
            string encryptedName = Encrypt(_name);

            int existingIndex = _entries.FindIndex(entry => entry.Key.Equals(encryptedName));
            if (existingIndex >= 0)
            {
                _entries.RemoveAt(existingIndex);
                _entries.Add(new KeyValuePair<string, string>(encryptedName, encryptedValue));
                return Result.UPDATED;
            }

            _entries.Add(new KeyValuePair<string, string>(encryptedName, encryptedValue));
            return Result.NEW;
        }

        #endregion setters

        #region getters

        /// <summary>
        /// Returns the first entry with this name whose text parses as a double. A missing name or
        /// an unparsable value ends in ArgumentException.
        /// </summary>
        internal static double GetDouble(string _name)
        {
            try
            {
                string encryptedName = Encrypt(_name);
                foreach (KeyValuePair<string, string> entry in _entries)
                {
                    if (!entry.Key.Equals(encryptedName))
                    {
                        continue;
                    }

                    string plainValue = Decrypt(entry.Value);
                    double number;
                    // Commas become dots first, so "2,5" and "2.5" both give 2.5, but "1,000"
                    // becomes "1.000" and gives 1, since NumberStyles.Float allows no group
                    // separators.
                    if (double.TryParse(plainValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        return number;
                    }
                }
                // This throw is caught just below, logged, and the same message thrown again at
                // the end. The caller therefore receives ArgumentException for this case and for
                // any other exception, including the one raised when Decrypt returns null.
                throw new ArgumentException("did not find " + _name);
            }
            catch (Exception)
            {
                WriteDebug.DeveloperMessage("Catching in getDouble(): " + _name);
            }
            throw new ArgumentException("did not find " + _name);
        }

        /// <summary>
        /// Collects values stored as name0, name1, name2 and so on, counting up from 0; if none
        /// exist, it returns the single value under the bare name, or an empty list. Any exception
        /// also yields an empty list.
        /// </summary>
        internal static List<string> GetList(string _name)
        {
            try
            {
                List<string> foundValues = new List<string>();
                int index = 0;
                string value;

                // The bound only caps the number of lookups at the entry count. The index advances
                // only on a hit, so if name0 is missing, the same lookup repeats until the cap and
                // nothing is collected.
                for (int attempt = 0; attempt < _entries.Count; attempt++)
                {
                    value = GetString(_name + index.ToString());
                    // An empty value counts as missing, as does the NOT_FOUND text.
                    if (value != Result.NOT_FOUND.ToString() && value != "")
                    {
                        foundValues.Add(value);
                        index++;
                    }
                    else if (foundValues.Count != 0)
                    {
                        // The first gap after a hit ends the list: with perm0, perm1 and perm3
                        // stored, the result holds the two values of perm0 and perm1.
                        return foundValues;
                    }
                }

                if (foundValues.Count != 0)
                {
                    return foundValues;
                }

                // No indexed entries were found, so fall back to the bare name, giving a list of
                // zero or one values.
                value = GetString(_name);
                if (value != Result.NOT_FOUND.ToString() && value != "")
                {
                    foundValues.Add(value);
                }
                return foundValues;
            }
            catch (Exception _ex)
            {
                WriteDebug.DeveloperMessage("Catching in getList(): " + _ex.ToString());
                return new List<string>();
            }
        }

        /// <summary>
        /// Returns the decrypted value of the matching entry. A missing name or an exception gives
        /// the text "NOT_FOUND", while a value Decrypt cannot read comes back as null.
        /// </summary>
        internal static string GetString(string _name)
        {
            try
            {
                string encryptedName = Encrypt(_name);
                foreach (KeyValuePair<string, string> entry in _entries)
                {
                    if (entry.Key.Equals(encryptedName))
                    {
                        return Decrypt(entry.Value);
                    }
                }
                return Result.NOT_FOUND.ToString();
            }
            catch (Exception _ex)
            {
                WriteDebug.DeveloperMessage("Catching in getString(): " + _ex.ToString());
                return Result.NOT_FOUND.ToString();
            }
        }

        /// <summary>
        /// True only when the stored text is "1" or "true" in any letter case; a missing name or
        /// any other text gives false.
        /// </summary>
        internal static bool GetBool(string _name)
        {
            string encryptedName = Encrypt(_name);
            foreach (KeyValuePair<string, string> entry in _entries)
            {
                if (!entry.Key.Equals(encryptedName))
                {
                    continue;
                }

                string plainValue = Decrypt(entry.Value);
                if (plainValue.Equals("1") || plainValue.ToLower().Equals("true"))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion getters

        #region encryption and decryption

        /// <summary>
        /// Key length in bits; 256 / 8 gives the 32 bytes requested from PasswordDeriveBytes.
        /// </summary>
        private const int KEYSIZE = 256;
        /// <summary>
        /// Built once per process from the local time in the pattern yyyyMMdd_HHmmss!, which is 16
        /// ASCII characters, the 16-byte IV needed for the 128-bit Rijndael block. Because of this,
        /// ciphertext differs between runs but stays the same within one run, which lookups by
        /// encrypted name rely on.
        /// </summary>
        private static readonly byte[] InitVectorBytes = Encoding.ASCII.GetBytes(DateTime.Now.ToString("yyyyMMdd_HHmmss!"));

        /// <summary>
        /// Derives the key from a fixed passphrase with no salt, so each call yields the same key.
        /// With the fixed IV, equal text always gives equal Base64 output. The default PKCS7
        /// padding rounds up to whole 16-byte blocks: a 5-byte name gives 16 bytes, which is 24
        /// Base64 characters.
        /// </summary>
        private static string Encrypt(string _plainText)
        {
            StringBuilder passPhrase = new StringBuilder();
            // Decrypt builds the passphrase the same way, and the two must stay identical or no
            // stored value can be read back.
            for (int i = 0; i < 8; i++)
            {
                passPhrase.Append(";" + 16);
            }

            byte[] plainTextBytes = Encoding.UTF8.GetBytes(_plainText);
            using (PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase.ToString(), null))
            {
                byte[] keyBytes = password.GetBytes(KEYSIZE / 8);
                using (RijndaelManaged symmetricKey = new RijndaelManaged())
                {
                    symmetricKey.Mode = CipherMode.CBC;
                    using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, InitVectorBytes))
                    using (MemoryStream memoryStream = new MemoryStream())
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        // Writes the padded final block; without it the last bytes would be
                        // missing from memoryStream.
                        cryptoStream.FlushFinalBlock();
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// Reverses Encrypt with the same passphrase, key and IV. Any failure, such as input that
        /// is not Base64 or does not decrypt, returns null instead of throwing.
        /// </summary>
        private static string Decrypt(string _cipherText)
        {
            try
            {
                StringBuilder passPhrase = new StringBuilder();
                for (int i = 0; i < 8; i++)
                {
                    passPhrase.Append(";" + 16);
                }

                byte[] cipherTextBytes = Convert.FromBase64String(_cipherText);
                using (PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase.ToString(), null))
                {
                    byte[] keyBytes = password.GetBytes(KEYSIZE / 8);
                    using (RijndaelManaged symmetricKey = new RijndaelManaged())
                    {
                        symmetricKey.Mode = CipherMode.CBC;
                        using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, InitVectorBytes))
                        using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes))
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Plaintext is never longer than its ciphertext, so this buffer size
                            // is enough, and the count returned by Read limits the decoded text.
                            byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion encryption and decryption

        #region file handling

        /// <summary>
        /// Writes every entry as one element under a sessionSetup root, then passes the XML text to
        /// EncryptFile to write the file. Returns false on any exception.
        /// </summary>
        internal static bool SaveToFile(string _filename)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    Indent = true,
                    Encoding = Encoding.Default
                };
                StringBuilder xmlContent = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(xmlContent, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("sessionSetup");
                    foreach (KeyValuePair<string, string> entry in _entries)
                    {
                        // The decrypted name becomes the tag. A name that is not a valid XML
                        // element name makes the writer throw, and the catch reports false.
                        writer.WriteElementString(Decrypt(entry.Key), Decrypt(entry.Value));
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                EncryptFile.EncryptPFileFromString(xmlContent.ToString(), _filename);
                return true;
            }
            catch (Exception _ex)
            {
                WriteDebug.DeveloperMessage("catching in saveToFile(): " + _ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Merges a session file into the store: names in the file overwrite existing entries, and
        /// other entries are kept. Returns false after a message box if the file is missing, and
        /// false if reading fails.
        /// </summary>
        internal static bool LoadFromFile(string _filename)
        {
            try
            {
                if (!File.Exists(_filename))
                {
                    Messagebox.AskQuestion(_filename, Resources.str_Session_Setup_Missing, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }

                // Existence is checked on the full path, but DecryptFile receives only the name
                // part, without its directory.
                string fileName = new FileInfo(_filename).Name;
                XmlDocument document = DecryptFile.DecryptXmlFile(fileName);
                using (XmlReader reader = new XmlNodeReader(document))
                {
                    XElement root = XElement.Load(reader);
                    foreach (XElement element in root.Elements())
                    {
                        // Descendants includes every nested level, not just direct children.
                        IEnumerable<XElement> children = element.Descendants();
                        if (!children.Any())
                        {
                            Set(element.Name.ToString(), element.Value);
                        }
                        else
                        {
                            int elementCount = 0;
                            foreach (XElement child in children)
                            {
                                // Each descendant becomes an entry named parent plus child:
                                // <perm><a>x</a><b>y</b></perm> stores perma = x and permb = y.
                                // Two children with the same name leave one entry holding the last
                                // value, yet both are counted.
                                Set(element.Name.ToString() + child.Name.ToString(), child.Value);
                                elementCount++;
                            }
                            // The parent itself is stored with a count text, e.g. "2 elements in
                            // list" for the example above.
                            Set(element.Name.ToString(), elementCount.ToString() + " elements in list");
                        }
                    }
                    return true;
                }
            }
            catch (Exception _ex)
            {
                WriteDebug.DeveloperMessage("catching in readFromFile(): " + _ex.ToString());
            }
            return false;
        }

        #endregion file handling

        #endregion Methods

    }
}
