/*
 * Plays the first shipped puzzle, a 2x3 board with the root X and the digits 1 to 5, through the
 * example process. Boards come from snapshots and the press, cell and tutorial indicators from the
 * printed ui output, checking chain drawing, refused and rewound steps, completion with its sound
 * and background flash, the saved move to puzzle 2, and the auto mouse drag option.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    // playing the shipped puzzle 1 through the start
    public class PlayTests
    {
        /// <summary>
        /// Returns the value of the index-th name=value match in the whole output, counting every
        /// listing in order.
        /// </summary>
        private static string Indicator(string output, int index, string name)
        {
            return Regex.Matches(output, @"\b" + name + @"=(\S+)").Cast<Match>().Skip(index).First().Groups[1].Value;
        }

        [Fact]
        public void ChainsAreBuiltRefusedRewoundAndCompletedWithSoundsAndFlash()
        {
            string folder = ExampleRun.NewDataFolder();
            // Indices 1 to 4 draw X down to 5 and try 4; 5 to 11 redraw from X along the top, down
            // to 3, back up, down again and along the bottom to 5; 12 and 13 are the waits after
            // completion.
            ExampleRun run = new ExampleRun(folder, "down 0 0;move 1 0;move 1 1;up;down 0 0;move 0 2;move 1 2;move 0 2;move 1 2;move 1 0;up;wait 0.4;wait 3");

            Assert.Equal("X 1 2\n5 4 3", ExampleRun.Board(run.Snapshots[0]));
            Assert.StartsWith("cell-press-", ExampleRun.Field(run.Snapshots[1], "sounds").Trim('[', ']'));
            // X links down to 5, and the move to 4 is refused since 4 is smaller.
            Assert.Equal("Xv1 2\n5 4 3", ExampleRun.Board(run.Snapshots[3]));
            Assert.Equal("X>1>2v\n5 4 3", ExampleRun.Board(run.Snapshots[7]));
            // Moving back to 0,2 rewinds the step down to 3, leaving 2 of 5 digits, 40%.
            Assert.Equal("X>1>2\n5 4 3", ExampleRun.Board(run.Snapshots[8]));
            Assert.Equal("40%", ExampleRun.Field(run.Snapshots[8], "done"));
            Assert.NotEqual(ExampleRun.Field(run.Snapshots[1], "sounds"), ExampleRun.Field(run.Snapshots[5], "sounds"));

            Assert.Equal("X>1>2v\n5 4<3<", ExampleRun.Board(run.Snapshots[10]));
            Assert.Equal("100%", ExampleRun.Field(run.Snapshots[11], "done"));
            Assert.Equal("[puzzle-completed]", ExampleRun.Field(run.Snapshots[11], "sounds"));
            // 0.4 seconds after completion the background differs from #241E1E; three seconds
            // later it is back to it.
            Assert.NotEqual("#241E1E", ExampleRun.Field(run.Snapshots[12], "bg"));
            Assert.Contains("next-flash", ExampleRun.Field(run.Last, "sounds"));
            Assert.Equal("#241E1E", ExampleRun.Field(run.Last, "bg"));
            Assert.Equal("2", ExampleRun.Field(run.Last, "moves"));

            // A second run on the same folder opens puzzle 2 of 8, so the completion was saved.
            ExampleRun next = new ExampleRun(folder, "");
            Assert.Equal("2/8", ExampleRun.Field(next.Snapshots[0], "puzzle"));
        }

        [Fact]
        public void PressIndicatorTakesTheRootColourOrTheInvalidColour()
        {
            // With --touch, the move to 1,1 is diagonal from the root, so the indicator's colour
            // differs from the one shown on the root.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), "down 0 0;wait 0.5;ui;move 1 1;wait 0.5;ui", "--touch");

            Assert.Equal("#367B486A@0,0", Indicator(run.Output, 0, "press"));
            Assert.Equal("#6464646E@1,1", Indicator(run.Output, 1, "press"));
        }

        [Fact]
        public void HoverLightsTheCellIndicatorByWhetherTheCellIsOnAChain()
        {
            // Hovering 0,1 before and after it joins a chain gives the same colour with a
            // different last byte.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), "hover 0 1;wait 0.3;ui;down 0 0;move 0 1;up;hover 0 1;wait 0.3;ui");

            Assert.Equal("#F0F0F066@0,1", Indicator(run.Output, 0, "cell"));
            Assert.Equal("#F0F0F0FF@0,1", Indicator(run.Output, 1, "cell"));
        }

        [Fact]
        public void TutorialHandWalksThePathAfterItsWaitAndStopsOnAPress()
        {
            // The hand's colour ends in 00 at first, is shown at 0,0 after 2.2 seconds, has moved
            // on to 0,1 half a second later, and starts with #F0F0F000 after a press.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), "ui;wait 2.2;ui;wait 0.5;ui;down 0 0;wait 1;ui");

            Assert.EndsWith("00@0,0", Indicator(run.Output, 0, "tutorial"));
            Assert.Equal("#F0F0F0DF@0,0", Indicator(run.Output, 1, "tutorial"));
            Assert.EndsWith("@0,1", Indicator(run.Output, 2, "tutorial"));
            Assert.StartsWith("#F0F0F000", Indicator(run.Output, 3, "tutorial"));
        }

        [Fact]
        public void AutoMouseDragFollowsThePointerAfterAClickUntilTheNextClick()
        {
            // With automouse on, the press and release at 0,0 start a chain that follows the
            // hovers; the next click ends the following, so the hover over 1,0 adds nothing and
            // the board stays at 3 of 5 digits, 60%.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), "click options;wait 1;click automouse;click back;wait 1;down 0 0;up;hover 0 2;hover 1 2;down 1 2;up;hover 1 0");

            Assert.Equal("X>1>2\n5 4 3", ExampleRun.Board(run.Snapshots[8]));
            Assert.Equal("X>1>2v\n5 4 3", ExampleRun.Board(run.Last));
            Assert.Equal("60%", ExampleRun.Field(run.Last, "done"));
        }
    }
}
