/*
 * Runs the example twice on one data folder and checks what the second run finds: the puzzle, its
 * chains and the options, chains dropped when the puzzle's digits changed, and a fresh start from
 * unreadable files. The save file is also read directly by setting Application.persistentDataPath,
 * a static value, which is why the class joins the persistentDataPath collection: xUnit runs the
 * tests of one collection one at a time.
 */
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
    // saving and continuing: two runs of the start in a row with the same data folder
    [Collection("persistentDataPath")]
    public class SaveTests
    {
        /// <summary>
        /// Loads the deciphered save file, writes it back to JSON and reads totalPlayTime from that
        /// by its serialized name; the invariant culture reads the dot separator the same on every
        /// machine, and the pattern also accepts an exponent.
        /// </summary>
        private static double TotalPlayTime(string folder)
        {
            Application.persistentDataPath = folder;
            string json = JsonUtility.ToJson(StorageUtilities.LoadFromFile<SaveData>("/data_save.pgs", true));
            return double.Parse(Regex.Match(json, "\"totalPlayTime\":([0-9.E+-]+)").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void SecondRunContinuesThePuzzleItsChainsAndTheOptions()
        {
            string folder = ExampleRun.NewDataFolder();
            // quit ends the first run after a chain from X to 2, one music- step and the automouse
            // toggle.
            new ExampleRun(folder, "down 0 0;move 0 2;up;click options;wait 1;click music-;click automouse;click back;wait 1;quit");
            double firstPlayTime = TotalPlayTime(folder);
            ExampleRun second = new ExampleRun(folder, "click options;wait 1;ui");

            Assert.Equal("1/8", ExampleRun.Field(second.Snapshots[0], "puzzle"));
            Assert.Equal("X>1>2\n5 4 3", ExampleRun.Board(second.Snapshots[0]));
            Assert.Equal("40%", ExampleRun.Field(second.Snapshots[0], "done"));
            Assert.Contains("text music text: 90%", second.Output);
            Assert.Contains("text automouse text: On", second.Output);
            // The saved play time must have grown by more than two seconds over the second run.
            Assert.True(TotalPlayTime(folder) > firstPlayTime + 2);
        }

        [Fact]
        public void SavedChainsOfAPuzzleWhoseTextChangedAreDropped()
        {
            string folder = ExampleRun.NewDataFolder();
            string pack = Path.Combine(folder, "pack.json");
            // A one-row pack: the root, then 1, 2, 3; the second version changes only the last
            // digit to 4.
            File.WriteAllText(pack, "{\"puzzles\":[{\"rows\":1,\"cols\":4,\"data\":[-1,1,2,3]}]}");
            new ExampleRun(folder, "down 0 0;move 0 2;up", "--pack", pack);
            File.WriteAllText(pack, "{\"puzzles\":[{\"rows\":1,\"cols\":4,\"data\":[-1,1,2,4]}]}");
            ExampleRun second = new ExampleRun(folder, "", "--pack", pack);

            Assert.Equal("X 1 2 4", ExampleRun.Board(second.Snapshots[0]));
            Assert.Equal("0%", ExampleRun.Field(second.Snapshots[0], "done"));
        }

        [Fact]
        public void UnreadableFilesStartFresh()
        {
            string folder = ExampleRun.NewDataFolder();
            new ExampleRun(folder, "down 0 0;move 0 2;up;down 0 2;move 1 0;up");
            // Both files are overwritten with text that is not valid save data, after the first
            // run drew chains.
            File.WriteAllText(Path.Combine(folder, "data_save.pgs"), "garbage");
            File.WriteAllText(Path.Combine(folder, "data_local.pgs"), "garbage");
            ExampleRun second = new ExampleRun(folder, "");

            Assert.Equal("1/8", ExampleRun.Field(second.Snapshots[0], "puzzle"));
            Assert.Equal("0%", ExampleRun.Field(second.Snapshots[0], "done"));
        }
    }
}
