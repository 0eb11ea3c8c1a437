/*
 * Drives the example process with scripted commands to check the credits screen: its song and
 * black background, the order of its three text pages, its return to the options menu with the
 * game's song, the back button that input reveals for a while, and whether the back key would
 * leave the app. Snapshot indices count commands from the start's own snapshot at 0, and each ui
 * command also takes an index.
 */
using Xunit;

namespace Tests
{
    // the credits and the back key through the start
    public class CreditsTests
    {
        /// <summary>
        /// Three commands, so the credits screen has opened by Snapshots[3] in every test that
        /// starts with this prefix.
        /// </summary>
        private const string openCredits = "click options;wait 1;click credits;";

        [Fact]
        public void CreditsRollWithTheirSongAndCloseByThemselves()
        {
            // Listings are taken at 7, 19 and 27 seconds into the credits; after 37 seconds the
            // credits have closed on their own and the options menu is back.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), openCredits + "wait 7;ui;wait 12;ui;wait 8;ui;wait 10");
            string[] listings = run.Listings;

            Assert.Equal("CREDITS", ExampleRun.Field(run.Snapshots[3], "screen"));
            Assert.Equal("credits-song", ExampleRun.Field(run.Snapshots[3], "music"));
            Assert.Equal("#000000", ExampleRun.Field(run.Snapshots[4], "bg"));
            Assert.Contains("text credits roll: Cardinal Chains", listings[0]);
            Assert.Contains("text thank you: Thank you for playing!", listings[1]);
            Assert.DoesNotContain("credits roll", listings[1]);
            Assert.Contains("text copyright:", listings[2]);
            Assert.Equal("OPTIONS", ExampleRun.Field(run.Last, "screen"));
            Assert.Equal("game-song", ExampleRun.Field(run.Last, "music"));
        }

        [Fact]
        public void InputShowsTheBackButtonForThreeSecondsAndItCloses()
        {
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), openCredits + "wait 3;ui;hover 0 0;wait 0.5;ui;wait 3.5;ui;hover 1 1;wait 0.5;click credits-back;wait 2");
            string[] listings = run.Listings;

            Assert.Contains("button credits-back (not interactable)", listings[0]);
            Assert.Contains("cursor=hidden", listings[0]);
            // The newline right after the name tells the interactable button apart from the
            // listing that ends in "(not interactable)".
            Assert.Contains("button credits-back\n", listings[1]);
            Assert.Contains("cursor=visible", listings[1]);
            // 3.5 seconds after the hover is past the three seconds, so the button is not
            // interactable again.
            Assert.Contains("button credits-back (not interactable)", listings[2]);
            // Count - 2 is the click on credits-back, because the final wait 2 takes the last
            // index.
            Assert.Equal("[back]", ExampleRun.Field(run.Snapshots[run.Snapshots.Count - 2], "sounds"));
            Assert.Equal("OPTIONS", ExampleRun.Field(run.Last, "screen"));
        }

        [Fact]
        public void BackKeyLeavesTheAppOnlyOnTheGameScreenAndElseGoesBack()
        {
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), "ui;" + openCredits + "wait 2;ui;key cancel;wait 2;ui;key cancel;wait 1;ui");
            string[] listings = run.Listings;

            Assert.Contains("backLeavesApp=true", listings[0]);
            Assert.Contains("backLeavesApp=false", listings[1]);
            // Index 5 is the wait 2 after the credits open; index 7 is the first key cancel and
            // index 8 the wait after it.
            Assert.Equal("CREDITS", ExampleRun.Field(run.Snapshots[5], "screen"));
            Assert.Equal("[back]", ExampleRun.Field(run.Snapshots[7], "sounds"));
            Assert.Contains("backLeavesApp=false", listings[2]);
            Assert.Equal("OPTIONS", ExampleRun.Field(run.Snapshots[8], "screen"));
            Assert.Contains("backLeavesApp=true", listings[3]);
            Assert.Equal("GAME", ExampleRun.Field(run.Last, "screen"));
        }
    }
}
