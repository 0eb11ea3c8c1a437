/*
 * Resizes the window with screen commands, then checks the listings, snapshots and output for
 * orientation, camera fit, minimum size and quitting.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    // window size, orientation and quitting through the start
    public class WindowTests
    {
        private static float CameraSize(string listing)
        {
            // InvariantCulture parses the decimal point the same way on any machine locale.
            return float.Parse(Regex.Match(listing, @"camera size=(\S+)").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void TallWindowTurnsTheGameToPortraitFadingInFromBlackAndBack()
        {
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), "ui;screen 720 1280;wait 0.1;ui;wait 1;ui;click options;wait 1;click theme-;wait 0.1;click edit;wait 1;ui;"
                + "screen 1280 720;wait 1;ui");
            string[] listings = run.Listings;

            // Landscape shows a rotation of -90, and portrait at 720x1280 shows 0.
            Assert.Contains("rotation=-90 music", listings[0]);
            Assert.Contains("ui=landscapeLeft digits=LandscapeLeft", listings[0]);
            Assert.Contains("rotation=0 music", listings[1]);
            Assert.Contains("ui=portrait digits=Portrait", listings[1]);
            // 0.1 s after the turn the fade-in is at alpha 0.10, and 1 s later it is full.
            Assert.Contains("alpha=0.10", listings[1]);
            Assert.Contains("alpha=1.00", listings[2]);
            Assert.Contains("text portrait preview theme: Custom 5", listings[3]);
            Assert.DoesNotContain("landscape preview", listings[3]);
            Assert.Contains("rotation=-90 music", listings[4]);
            Assert.Contains("text landscape preview theme: Custom 5", listings[4]);
        }

        [Fact]
        public void CameraFitsALongPuzzleInEitherOrientation()
        {
            string folder = ExampleRun.NewDataFolder();
            string pack = Path.Combine(folder, "pack.json");
            File.WriteAllText(pack, "{\"puzzles\":[{\"rows\":1,\"cols\":20,\"data\":[-1," + string.Join(",", Enumerable.Repeat(1, 19)) + "]}]}");
            ExampleRun run = new ExampleRun(folder, "ui;screen 720 1280;wait 0.1;ui", "--pack", pack);
            string[] listings = run.Listings;

            // Read as half the view's height, 10.1 to 13 gives 20.2 to 26 units for the twenty
            // cells.
            Assert.InRange(CameraSize(listings[0]), 10.1f, 13f);
            // Multiplying by 2 and the 720/1280 aspect gives the portrait view's width; a size of
            // 20 gives 22.5.
            Assert.InRange(CameraSize(listings[1]) * 2f * 720f / 1280f, 20.1f, 26f);
        }

        [Fact]
        public void WindowSmallerThanTheMinimumIsSetBack()
        {
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), "screen 100 600;wait 0.2;ui");

            // A window 100 wide is widened to 240, and the height of 600 is kept.
            Assert.Contains("engine screen=240x600 windowed", run.Output);
        }

        [Fact]
        public void QuitWorksOnlyOnceTheUIHasFadedInAndSavesFirst()
        {
            string folder = ExampleRun.NewDataFolder();
            // Of ten commands, the first quit, 0.5 s after solving, is ignored and the second
            // quits, so eight commands add snapshots after the initial one and the last wait never
            // runs.
            ExampleRun run = new ExampleRun(folder, "down 0 0;move 0 2;move 1 2;move 1 0;up;wait 0.5;click quit;wait 2;click quit;wait 1");

            Assert.Equal(9, run.Snapshots.Count);
            Assert.DoesNotContain("> wait 1", run.Output);
            Assert.True(File.Exists(Path.Combine(folder, "data_save.pgs")));
            // A new run on the same folder with an empty script starts at 2/8, so progress was
            // saved before quitting.
            Assert.Equal("2/8", ExampleRun.Field(new ExampleRun(folder, "").Snapshots[0], "puzzle"));
        }
    }
}
