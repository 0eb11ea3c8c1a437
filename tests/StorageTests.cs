/*
 * Saves and loads a small serializable sample, with a private [SerializeField] field and a public
 * one, through StorageUtilities in a fresh temporary folder. It shares the persistentDataPath
 * collection with the save tests because both set the static path.
 */
using System.IO;
using System.Text;
using Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
    // saving and loading through StorageUtilities in a temporary persistentDataPath
    [Collection("persistentDataPath")]
    public class StorageTests
    {
        [System.Serializable]
        private class Sample
        {
            [SerializeField] private int puzzle = 0;
            public string name = string.Empty;

            public int Puzzle { get { return puzzle; } set { puzzle = value; } }
        }

        [Fact]
        public void CipheredFileRoundTripsAndIsNotPlainText()
        {
            Application.persistentDataPath = ExampleRun.NewDataFolder();
            bool dirty = true;
            // After writing, SaveToFileIfDirty clears the dirty flag passed by ref.
            StorageUtilities.SaveToFileIfDirty(new Sample { Puzzle = 42, name = "chains" }, "/sample.pgs", ref dirty, useCipher: true, prettyPrint: false);

            Assert.False(dirty);
            string stored = Encoding.UTF8.GetString(File.ReadAllBytes(Application.persistentDataPath + "/sample.pgs"));
            // The ciphered bytes do not contain the name as plain text.
            Assert.DoesNotContain("chains", stored);
            Sample loaded = StorageUtilities.LoadFromFile<Sample>("/sample.pgs", useDecipher: true);
            Assert.Equal(42, loaded.Puzzle);
            Assert.Equal("chains", loaded.name);
        }

        [Fact]
        public void MissingOrUnreadableFileLoadsFresh()
        {
            Application.persistentDataPath = ExampleRun.NewDataFolder();
            // A missing file and text that is not JSON both load a default Sample with Puzzle 0.
            Assert.Equal(0, StorageUtilities.LoadFromFile<Sample>("/missing.pgs", useDecipher: true).Puzzle);

            File.WriteAllText(Application.persistentDataPath + "/broken.pgs", "{ not json");
            Assert.Equal(0, StorageUtilities.LoadFromFile<Sample>("/broken.pgs", useDecipher: false).Puzzle);
        }
    }
}
