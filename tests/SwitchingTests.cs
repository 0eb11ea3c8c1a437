/*
 * Drives the game through ExampleRun with scripted input on packs of one-row puzzles, then checks
 * the snapshots and output it records while moving between puzzles. WritePack and Seed write the
 * pack and earlier progress into the run's folder, so they must come before the ExampleRun
 * constructor. Snapshot 0 is the state before the script, and each later index follows one script
 * step, so index 5 follows the fifth command. The tests set the static
 * Application.persistentDataPath, so the class sits in a named xUnit collection, and xUnit doesn't
 * run tests of one collection in parallel.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
    // moving between puzzles, through the start with packs of small puzzles
    [Collection("persistentDataPath")]
    public class SwitchingTests
    {
        /// <summary>
        /// Drags from column 0 to column 2 of the single row, which completes a pack puzzle;
        /// dragging only to column 1 leaves it at 50%, as the restart test shows.
        /// </summary>
        private const string solve = "down 0 0;move 0 2;up;";

        // a pack of puzzles "X 1 2"
        private static string WritePack(string folder, int count)
        {
            string file = Path.Combine(folder, "pack.json");
            // Every puzzle is the same one-row, three-column layout repeated count times, so the
            // same drag solves each of them.
            File.WriteAllText(file, "{\"puzzles\":[" + string.Join(",", Enumerable.Repeat("{\"rows\":1,\"cols\":3,\"data\":[-1,1,2]}", count)) + "]}");
            return file;
        }

        // saved data as an earlier run would leave it, written by the game's own storage classes
        private static void Seed(string folder, int highestPuzzleCompleted, int puzzleToPlayOnLaunch)
        {
            // Points the storage classes at this folder before writing, so a run started on the
            // folder reads these files.
            Application.persistentDataPath = folder;
            // Fields missing from the JSON keep the defaults JsonUtility gives them.
            StorageUtilities.SaveToFile(JsonUtility.FromJson<SaveData>("{\"highestPuzzleCompleted\":" + highestPuzzleCompleted + "}"), "/data_save.pgs", true, false);
            StorageUtilities.SaveToFile(JsonUtility.FromJson<LocalData>("{\"puzzleToPlayOnLaunch\":" + puzzleToPlayOnLaunch + "}"), "/data_local.pgs", true, false);
        }

        private static int Count(string text, string part)
        {
            // Regex.Escape makes part match literally, and matches don't overlap, so "aa" counts
            // once in "aaa".
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        [Fact]
        public void PressOnACompletedPuzzleMovesToTheNextInTheOtherTheme()
        {
            string folder = ExampleRun.NewDataFolder();
            // Steps 1–3 solve puzzle 1, step 4 waits, step 5 presses on the completed board, and
            // step 7 waits for the switch.
            ExampleRun run = new ExampleRun(folder, solve + "wait 1;down 0 0;up;wait 1", "--pack", WritePack(folder, 3));

            Assert.Equal("1/3", ExampleRun.Field(run.Snapshots[0], "puzzle"));
            Assert.Equal("Dark", ExampleRun.Field(run.Snapshots[0], "theme"));
            // The counter sound already plays on the press itself, snapshot 5.
            Assert.Contains("level-counter", ExampleRun.Field(run.Snapshots[5], "sounds"));
            Assert.Equal("2/3", ExampleRun.Field(run.Last, "puzzle"));
            Assert.Equal("Light", ExampleRun.Field(run.Last, "theme"));
            // Switching theme must also change the background colour.
            Assert.NotEqual(ExampleRun.Field(run.Snapshots[0], "bg"), ExampleRun.Field(run.Last, "bg"));
            Assert.Equal("X 1 2", ExampleRun.Board(run.Last));
        }

        [Fact]
        public void NextAndPreviousAreLockedUntilPuzzlesAreCompleted()
        {
            string folder = ExampleRun.NewDataFolder();
            // Snapshot 2 is the first refused next; step 9 is refused again on the unsolved puzzle
            // 2, and step 10 returns to 1/3.
            ExampleRun run = new ExampleRun(folder, "click previous;click next;" + solve + "wait 1.5;click next;wait 1;click next;click previous;wait 1",
                "--pack", WritePack(folder, 3));

            Assert.Contains("previous is not clickable", run.Output);
            Assert.Equal(2, Count(run.Output, "next is not clickable"));
            Assert.Equal("2/3", ExampleRun.Field(run.Snapshots[8], "puzzle"));
            Assert.Equal("1/3", ExampleRun.Field(run.Last, "puzzle"));
        }

        [Fact]
        public void NextAndPreviousWrapAroundOnceEveryPuzzleIsCompleted()
        {
            string folder = ExampleRun.NewDataFolder();
            string next = "wait 1;click next;wait 1;";
            // Three solves, each followed by a next, take the run from 1 to 2 to 3 and then wrap
            // to 1; the final previous wraps from 1 back to 3.
            ExampleRun run = new ExampleRun(folder, solve + next + solve + next + solve + next + "click previous;wait 1", "--pack", WritePack(folder, 3));

            // Count - 3 is the wait that ends the third next, before click previous and the last
            // wait.
            Assert.Equal("1/3", ExampleRun.Field(run.Snapshots[run.Snapshots.Count - 3], "puzzle"));
            Assert.Equal("3/3", ExampleRun.Field(run.Last, "puzzle"));
        }

        [Fact]
        public void HoldingNextSwitchesFasterWithCounterSounds()
        {
            string folder = ExampleRun.NewDataFolder();
            string pack = WritePack(folder, 30);
            // puzzleToPlayOnLaunch 0 starts the run at 1/30, just as 499 gives 500/501 below.
            Seed(folder, 29, 0);
            ExampleRun run = new ExampleRun(folder, "hold next 2;wait 1", "--pack", pack);

            int reached = int.Parse(ExampleRun.Field(run.Last, "puzzle").Split('/')[0]);
            // Two seconds of holding must land anywhere from puzzle 8 to 12, a range rather than
            // one number.
            Assert.InRange(reached, 8, 12);
            // Snapshot 1 covers the whole hold and must hold at least five counter sounds.
            Assert.True(Count(ExampleRun.Field(run.Snapshots[1], "sounds"), "level-counter") >= 5);
        }

        [Fact]
        public void RestartClearsTheChainsWithItsSoundOnlyWhenThereWasProgress()
        {
            string folder = ExampleRun.NewDataFolder();
            // Dragging to column 1 covers one of the two numbered cells, so snapshot 4 reads 50%;
            // the first restart (5) clears it with a sound, and the second (6) has nothing to
            // clear and stays silent.
            ExampleRun run = new ExampleRun(folder, "wait 1;down 0 0;move 0 1;up;click restart;click restart", "--pack", WritePack(folder, 3));

            Assert.Equal("50%", ExampleRun.Field(run.Snapshots[4], "done"));
            Assert.Equal("0%", ExampleRun.Field(run.Snapshots[5], "done"));
            Assert.Equal("[restart]", ExampleRun.Field(run.Snapshots[5], "sounds"));
            Assert.Equal("[]", ExampleRun.Field(run.Last, "sounds"));
            Assert.Equal("1/3", ExampleRun.Field(run.Last, "puzzle"));
        }

        [Fact]
        public void DemoShowsItsScreenAfterTheLastPuzzleAndStartsAgain()
        {
            string folder = ExampleRun.NewDataFolder();
            // Both puzzles are solved and passed, and the ui step lists the demo screen, so the
            // second-to-last snapshot shows DEMO; the final 7 s wait then returns to puzzle 1,
            // unsolved.
            ExampleRun run = new ExampleRun(folder, solve + "wait 1;down 0 0;up;wait 1;" + solve + "wait 1;down 0 0;up;wait 1.5;ui;wait 7",
                "--pack", WritePack(folder, 2), "--demo");

            Assert.Equal("DEMO", ExampleRun.Field(run.Snapshots[run.Snapshots.Count - 2], "screen"));
            Assert.Contains("text demo text: Thank you for playing the demo!", run.Output);
            Assert.Equal("GAME", ExampleRun.Field(run.Last, "screen"));
            Assert.Equal("1/2", ExampleRun.Field(run.Last, "puzzle"));
            Assert.Equal("0%", ExampleRun.Field(run.Last, "done"));
        }

        [Fact]
        public void EndingCreditsShowOnceAfterPuzzle500AndThenPuzzle501StartsInTheSpecialColours()
        {
            string folder = ExampleRun.NewDataFolder();
            string pack = WritePack(folder, 501);
            // puzzleToPlayOnLaunch 499 opens puzzle 500, which snapshot 0 confirms; snapshot 6
            // follows the press and release after solving it.
            Seed(folder, 498, 499);
            ExampleRun run = new ExampleRun(folder, solve + "wait 1;down 0 0;up;wait 3;key cancel;wait 2", "--pack", pack);

            Assert.Equal("500/501", ExampleRun.Field(run.Snapshots[0], "puzzle"));
            Assert.Equal("CREDITS", ExampleRun.Field(run.Snapshots[6], "screen"));
            Assert.Equal("credits-song", ExampleRun.Field(run.Snapshots[6], "music"));
            Assert.Equal("GAME", ExampleRun.Field(run.Last, "screen"));
            Assert.Equal("501/501", ExampleRun.Field(run.Last, "puzzle"));

            Assert.Equal("#0E2822", ExampleRun.Field(run.Last, "bg"));

            // Points storage back at this folder before reading what the run saved.
            Application.persistentDataPath = folder;
            Assert.Contains("\"hasViewedEndingCredits\":true", JsonUtility.ToJson(StorageUtilities.LoadFromFile<SaveData>("/data_save.pgs", true)));

            // a colour-blind theme A is not replaced by the special colours
            StorageUtilities.SaveToFile(JsonUtility.FromJson<ThemesData>("{\"colorTheme\":\"Deuteranopia\"}"), "/data_themes.json", false, true);
            // A new run on the same folder reads the saved theme, and its background must not be
            // the special colour.
            Assert.Equal("#202024", ExampleRun.Field(new ExampleRun(folder, "wait 1", "--pack", pack).Last, "bg"));
        }
    }
}
