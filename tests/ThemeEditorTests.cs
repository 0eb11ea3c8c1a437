/*
 * Opens the colour theme editor from the options screen with a shared script prefix, then checks
 * the text listings that each ui step records, in order. In every test, listing 0 comes from the
 * prefix before the editor opens, and each later listing follows one more ui step. The last test
 * runs twice on one folder to check that the edited theme is written to data_themes.json and read
 * back.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    // editing a custom colour theme through the start
    public class ThemeEditorTests
    {
        // theme A becomes Custom 5 (the one before Dark) and its editor opens
        private const string openEditor = "click options;wait 1;ui;click theme-;wait 0.1;click edit;wait 1;";

        [Fact]
        public void EditorOpensForACustomThemeAndWalksTheColoursRound()
        {
            // Listing 1 shows the editor open on Background; listing 2 comes after color- wraps to
            // Root color 9; listing 3 comes after two color+ steps move past Background to
            // Interface.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), openEditor + "ui;click color-;wait 0.1;ui;click color+;wait 0.1;click color+;wait 0.1;ui");
            string[] listings = run.Listings;

            Assert.Contains("button edit (not interactable)", listings[0]);
            Assert.DoesNotContain("color text", listings[0]);
            Assert.Contains("text color text: Background color", listings[1]);
            Assert.Contains("text landscape preview theme: Custom 5", listings[1]);
            Assert.Contains("button undo (not interactable)", listings[1]);
            Assert.Contains("text color text: Root color 9", listings[2]);
            Assert.Contains("text color text: Interface color", listings[3]);
        }

        [Fact]
        public void SlidersChangeTheColourAndUndoRedoStepThroughTheReleases()
        {
            // Listings: 1 after hue 120, 2 after color+ and one undo, 3 after a second undo, 4
            // after redo, 5 after color- to root 9 and a brightness slide.
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), openEditor + "slide hue 120;wait 0.1;ui;click color+;wait 0.1;click undo;wait 0.1;ui;"
                + "click undo;wait 0.1;ui;click redo;wait 0.1;ui;click color-;wait 0.1;slide brightness 200;wait 0.1;ui");
            string[] listings = run.Listings;

            Assert.Contains("text hue value: 120", listings[1]);
            Assert.Contains("image landscape preview: #1E241EFF", listings[1]);
            // The trailing newline matches only an enabled undo, not one followed by (not
            // interactable).
            Assert.Contains("button undo\n", listings[1]);
            Assert.Contains("button redo (not interactable)", listings[1]);
            // The first undo goes back to Background with hue still 120, and only the second undo
            // restores hue 0.
            Assert.Contains("text color text: Background color", listings[2]);
            Assert.Contains("text hue value: 120", listings[2]);
            Assert.Contains("text hue value: 0", listings[3]);
            Assert.Contains("image landscape preview: #241E1EFF", listings[3]);
            Assert.Contains("button undo (not interactable)", listings[3]);
            Assert.Contains("text hue value: 120", listings[4]);
            // root 9, beyond the theme's own roots, starts opaque so that the sliders can give it a colour
            Assert.Contains("text color text: Root color 9", listings[5]);
            Assert.Contains("image cell: #C8C8C8FF", listings[5]);
        }

        [Fact]
        public void ResetsCopyFromThePresetAndCanBeUndone()
        {
            ExampleRun run = new ExampleRun(ExampleRun.NewDataFolder(), openEditor + "click preset+;wait 0.1;click resetcolor;wait 0.1;ui;click color+;wait 0.1;click resettheme;wait 0.1;ui;click undo;wait 0.1;ui");
            string[] listings = run.Listings;
            // Keeps Light's background line from listing 1, so listing 3 can be checked against it
            // after the undo.
            string lightBackground = listings[1].Split('\n').First(line => line.StartsWith("image landscape preview"));

            Assert.Contains("text preset text: Light", listings[1]);
            Assert.NotEqual("image landscape preview: #241E1EFF", lightBackground);
            Assert.Contains("image icon: #F0F0F0FF", listings[1]);
            // Listing 2 follows resettheme, which moved the icon away from Light's colour.
            Assert.DoesNotContain("image icon: #F0F0F0FF", listings[2]);
            Assert.Contains("image icon: #F0F0F0FF", listings[3]);
            Assert.Contains(lightBackground, listings[3]);
        }

        [Fact]
        public void ClosingReloadsThePuzzleInTheEditedColoursAndTheNextRunKeepsThem()
        {
            string folder = ExampleRun.NewDataFolder();
            // Brightness 120 gives the background #786464, which both runs must show.
            ExampleRun run = new ExampleRun(folder, openEditor + "slide brightness 120;wait 0.1;click back;wait 2");
            ExampleRun next = new ExampleRun(folder, "wait 1");

            Assert.Equal("Custom5", ExampleRun.Field(run.Last, "theme"));
            Assert.Equal("#786464", ExampleRun.Field(run.Last, "bg"));
            // The stored name has no space, unlike the displayed Custom 5, and the match expects a
            // space after the colon.
            Assert.Contains("\"colorTheme\": \"Custom5\"", File.ReadAllText(Path.Combine(folder, "data_themes.json")));
            Assert.Equal("Custom5", ExampleRun.Field(next.Last, "theme"));
            Assert.Equal("#786464", ExampleRun.Field(next.Last, "bg"));
        }
    }
}
