/*
 * Runs the example with the options menu open and reads its listings and snapshots to check the
 * menu's sounds, its volume, cell size, display and theme controls, and that the puzzle under the
 * menu ignores drags. Controls are clicked with short waits between clicks, and the ui listings
 * taken before and after are compared.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    // the options menu through the start
    public class OptionsTests
    {
        /// <summary>
        /// Two commands, so snapshot 1 is the click that opens the menu and snapshot 2 has it open.
        /// </summary>
        private const string open = "click options;wait 1;";

        private static string Repeat(string command, int times)
        {
            // Each repetition is followed by a 0.1 second wait, so Repeat("click music-", 9) gives
            // eighteen commands.
            return string.Concat(Enumerable.Repeat(command + ";wait 0.1;", times));
        }

        [Fact]
        public void MenuOpensWithItsSoundIgnoresThePuzzleAndClosesByBackOrCancel()
        {
            // Snapshots 3 to 5 are a drag from 0,0 to 0,2 made while the menu is open; the board
            // after them is unchanged. Index 6 is key cancel and index 10 click back, both closing
            // the menu with the back sound.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), open + "down 0 0;move 0 2;up;key cancel;wait 1;" + open + "click back;wait 1");

            Assert.Equal("[open-menu]", ExampleRun.Field(run.Snapshots[1], "sounds"));
            Assert.Equal("OPTIONS", ExampleRun.Field(run.Snapshots[2], "screen"));
            Assert.Equal("X 1 2\n5 4 3", ExampleRun.Board(run.Snapshots[5]));
            Assert.Equal("[back]", ExampleRun.Field(run.Snapshots[6], "sounds"));
            Assert.Equal("GAME", ExampleRun.Field(run.Snapshots[7], "screen"));
            Assert.Equal("OPTIONS", ExampleRun.Field(run.Snapshots[9], "screen"));
            Assert.Equal("[back]", ExampleRun.Field(run.Snapshots[10], "sounds"));
            Assert.Equal("GAME", ExampleRun.Field(run.Last, "screen"));
        }

        [Fact]
        public void VolumesStepByTenAndMuteTheListenerAtZero()
        {
            // One click of music- takes 100% to 90%, nine more reach 0%, and ten clicks of
            // effects- bring effects to 0%.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), open + "ui;click music-;wait 0.1;ui;" + Repeat("click music-", 9) + Repeat("click effects-", 10) + "ui");
            string[] listings = run.Listings;

            Assert.Contains("text music text: 100%", listings[0]);
            // At the maximum the + button is not interactable; at 0% the - button is not
            // interactable, as listings[2] shows.
            Assert.Contains("button music+ (not interactable)", listings[0]);
            Assert.Contains("listener=1.00", listings[0]);
            Assert.Contains("text music text: 90%", listings[1]);
            // Music at 90% is listed as -0.9dB; at 0% effects reads -80.0dB and the listener 0.00.
            Assert.Contains("music=-0.9dB", listings[1]);
            Assert.Contains("text music text: 0%", listings[2]);
            Assert.Contains("text effects text: 0%", listings[2]);
            Assert.Contains("button music- (not interactable)", listings[2]);
            Assert.Contains("effects=-80.0dB", listings[2]);
            Assert.Contains("listener=0.00", listings[2]);
        }

        [Fact]
        public void MaximumCellSizeStepsAndSetsTheCameraSize()
        {
            // Two clicks of cellsize- take the size from 10 to 8, one step a click, and the camera
            // size grows from 2.50 to 3.17.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), open + "ui;click cellsize-;wait 0.1;click cellsize-;wait 0.1;ui");
            string[] listings = run.Listings;

            Assert.Contains("text cellsize text: 10", listings[0]);
            Assert.Contains("button cellsize+ (not interactable)", listings[0]);
            Assert.Contains("camera size=2.50", listings[0]);
            Assert.Contains("text cellsize text: 8", listings[1]);
            Assert.Contains("camera size=3.17", listings[1]);
        }

        [Fact]
        public void DisplayModeTogglesAndResolutionsStep()
        {
            // The first display click lists Fullscreen at 1920x1080; after resolution- lists 1600
            // x 900, the second click lists Windowed with the engine at 1280x720.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), open + "click display;wait 0.2;ui;click resolution-;wait 0.2;ui;click display;wait 0.2;ui");
            string[] listings = run.Listings;

            Assert.Contains("text display text: Fullscreen", listings[0]);
            Assert.Contains("engine screen=1920x1080 fullscreen", listings[0]);
            Assert.Contains("text resolution text: 1600 x 900", listings[1]);
            Assert.Contains("text display text: Windowed", listings[2]);
            Assert.Contains("engine screen=1280x720 windowed", listings[2]);
        }

        [Fact]
        public void ThemesCycleAndThePuzzleReloadsInItsThemeWhenTheMenuCloses()
        {
            // From Dark, theme- lists Custom 5, and two theme+ clicks then reach Light; alttheme+
            // lists Wine and swap+ lists Every 2 puzzles.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), open + "click theme-;wait 0.1;ui;click theme+;wait 0.1;click theme+;wait 0.1;click alttheme+;wait 0.1;click swap+;wait 0.1;ui;"
                + "click swap-;wait 0.1;click swap-;wait 0.1;ui;click back;wait 2");
            string[] listings = run.Listings;

            Assert.Contains("text theme text: Custom 5", listings[0]);
            Assert.Contains("text theme text: Light", listings[1]);
            Assert.Contains("text alttheme text: Wine", listings[1]);
            Assert.Contains("text swap text: Every 2 puzzles", listings[1]);
            // Two swap- clicks reach Disabled, and the alternate theme then lists Off.
            Assert.Contains("text swap text: Disabled", listings[2]);
            Assert.Contains("text alttheme text: Off", listings[2]);
            Assert.Equal("Dark", ExampleRun.Field(run.Snapshots[0], "theme"));
            // The theme and background are compared between the start and the end, after click
            // back and a two second wait.
            Assert.Equal("Light", ExampleRun.Field(run.Last, "theme"));
            Assert.NotEqual(ExampleRun.Field(run.Snapshots[0], "bg"), ExampleRun.Field(run.Last, "bg"));
        }
    }
}
