/*
 * Converts the storage classes to files or bytes and back: objects are serialized with
 * JsonUtility, encoded as UTF-8 and, when asked, XORed with a repeating key before being written
 * under Application.persistentDataPath, and loading reverses those steps. Every load and save
 * catches and logs exceptions, so callers get a default object, false or an empty array instead.
 * UpdateValue and SaveToFileIfDirty share a dirty flag with the caller so that files are written
 * only after a change.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Storage
{
    /// <summary>
    /// General utilities for loading and saving files.
    /// </summary>
    public static class StorageUtilities
    {
        /// <summary>
        /// Applied cyclically by XORCipher; the same key serves ciphering and deciphering.
        /// </summary>
        private static readonly byte[] cipherKey = Encoding.UTF8.GetBytes("CIPHER_KEY_PLACEHOLDER");

        //Methods for saving and loading save game files
        public static T LoadFromFile<T>(string saveFileName, bool useDecipher) where T : new()
        {
            // Starting from a new instance lets fields that are missing from the JSON keep their
            // defaults, since FromJsonOverwrite only sets the fields it finds.
            T savegame = new T();

            if(!string.IsNullOrEmpty(saveFileName))
            {
                try
                {
                    // The file name is appended directly, so it must bring its own leading
                    // separator.
                    string path = Application.persistentDataPath + saveFileName;

                    // With no file, such as on first launch, the defaults are returned.
                    if(File.Exists(path))
                    {
                        byte[] storedData = File.ReadAllBytes(path);

                        if(useDecipher)
                        {
                            // Deciphers the read buffer in place before it is decoded as text.
                            XORCipher(storedData);
                        }

                        JsonUtility.FromJsonOverwrite(System.Text.Encoding.UTF8.GetString(storedData, 0, storedData.Length), savegame);
                    }
                }
                catch(Exception e)
                {
                    // Read and parse failures are logged, not thrown.
                    Debug.LogException(e);
                }
            }

            if(savegame == null)
                return new T(); //Return sanitized version on 'corruption'

            return savegame;
        }

        /// <summary>
        /// Same steps as LoadFromFile, for an in-memory buffer; a null buffer gives defaults.
        /// </summary>
        public static T LoadFromBytes<T>(byte[] data, bool useDecipher) where T : new()
        {
            T savegame = new T();

            if (data != null)
            {
                try
                {
                    if (useDecipher)
                    {
                        // Deciphering happens in place, so the caller's array is changed by this
                        // call.
                        XORCipher(data);
                    }

                    JsonUtility.FromJsonOverwrite(System.Text.Encoding.UTF8.GetString(data, 0, data.Length), savegame);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            if (savegame == null)
                return new T();

            return savegame;
        }

        /// <summary>
        /// Returns true only after the file write finished; null data or an empty name returns
        /// false without touching disk.
        /// </summary>
        public static bool SaveToFile<T>(T savegame, string saveFileName, bool useCipher, bool prettyPrint)
        {
            bool success = false;

            if(savegame != null && !string.IsNullOrEmpty(saveFileName))
            {
                try
                {
                    string jsonText = JsonUtility.ToJson(savegame, prettyPrint);
                    byte[] unencodedData = System.Text.Encoding.UTF8.GetBytes(jsonText);
                    
                    if (useCipher)
                    {
                        XORCipher(unencodedData);
                    }

                    // WriteAllBytes replaces any existing file as a whole.
                    File.WriteAllBytes(Application.persistentDataPath + saveFileName, unencodedData);
                    success = true;
                }
                catch(Exception e)
                {
                    Debug.LogException(e);
                }
            }

            return success;
        }

        /// <summary>
        /// The flag is cleared only when the write succeeded, so a failed write is attempted again
        /// on the next save.
        /// </summary>
        public static void SaveToFileIfDirty<T>(T savegame, string saveFileName, ref bool dirtyFlag, bool useCipher, bool prettyPrint)
        {
            if(dirtyFlag == true)
            {
                if(SaveToFile(savegame, saveFileName, useCipher, prettyPrint))
                {
                    dirtyFlag = false;
                }
            }
        }

        /// <summary>
        /// Returns an empty array rather than null when the object is null or serialization fails.
        /// </summary>
        public static byte[] ConvertToBytes<T>(T savegame, bool useCipher, bool prettyPrint)
        {
            byte[] data = null;

            if (savegame != null)
            {
                try
                {
                    string jsonText = JsonUtility.ToJson(savegame, prettyPrint);
                    byte[] unencodedData = System.Text.Encoding.UTF8.GetBytes(jsonText);

                    if (useCipher)
                    {
                        XORCipher(unencodedData);
                    }

                    data = unencodedData;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            return data == null ? new byte[0] : data;
        }
        
        /// <summary>
        /// Compares with Equals and assigns only on a difference, so setting 1.0 over a stored 1.0
        /// leaves the flag as it was; it never clears the flag.
        /// </summary>
        public static void UpdateValue<T>(ref T storedValue, T newValue, ref bool dirtyFlag) where T : struct
        {
            if(storedValue.Equals(newValue) == false)
            {
                storedValue = newValue;
                dirtyFlag = true;
            }
        }

        /// <summary>
        /// XOR is its own inverse, so the same pass both ciphers and deciphers; byte i is combined
        /// with key byte i modulo the key length.
        /// </summary>
        private static void XORCipher(byte[] content)
        {
            if (content != null)
            {
                for (int i = 0; i < content.Length; ++i)
                {
                    content[i] = (byte)(content[i] ^ cipherKey[i % cipherKey.Length]);
                }
            }
        }
    }
}
