/*
 * Checks the three PickBest functions that choose between two loaded copies of SaveData, LocalData
 * and ThemesData. Each copy is built by wrapping the given JSON fields in braces, so an empty
 * string yields an object with every field at its default. Most cases call a function with both
 * argument orders and use Assert.Same, so the result must be one of the two inputs, not a merged
 * copy, whichever side it came from.
 */
using Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
    // the rules that pick which of two copies of the saved data to keep, on data read with JsonUtility
    public class MergeRulesTests
    {
        private static SaveData Save(string fields)
        {
            return JsonUtility.FromJson<SaveData>("{" + fields + "}");
        }

        private static LocalData Local(string fields)
        {
            return JsonUtility.FromJson<LocalData>("{" + fields + "}");
        }

        private static ThemesData Themes(string fields)
        {
            return JsonUtility.FromJson<ThemesData>("{" + fields + "}");
        }

        [Fact]
        public void MissingSideLosesAndTwoMissingSidesGiveFreshData()
        {
            SaveData save = Save("");
            Assert.Same(save, SaveData.PickBestSaveData(null, save));
            Assert.Same(save, SaveData.PickBestSaveData(save, null));
            // With both sides null a new object comes back, so the result is not null in any of
            // these cases.
            Assert.NotNull(SaveData.PickBestSaveData(null, null));

            LocalData local = Local("");
            Assert.Same(local, LocalData.PickBestLocalData(null, local));
            Assert.Same(local, LocalData.PickBestLocalData(local, null));
            Assert.NotNull(LocalData.PickBestLocalData(null, null));

            ThemesData themes = Themes("");
            Assert.Same(themes, ThemesData.PickBestThemesData(null, themes));
            Assert.Same(themes, ThemesData.PickBestThemesData(themes, null));
            Assert.NotNull(ThemesData.PickBestThemesData(null, null));
        }

        [Fact]
        public void SaveDataPrefersMorePuzzlesThenMorePlayTimeThenViewedCredits()
        {
            // highestPuzzleCompleted outranks everything: 3 loses to 5 even with 500 against 10 of
            // play time and the credits viewed.
            SaveData fewerPuzzles = Save("\"highestPuzzleCompleted\":3,\"totalPlayTime\":500,\"hasViewedEndingCredits\":true");
            SaveData morePuzzles = Save("\"highestPuzzleCompleted\":5,\"totalPlayTime\":10");
            Assert.Same(morePuzzles, SaveData.PickBestSaveData(fewerPuzzles, morePuzzles));
            Assert.Same(morePuzzles, SaveData.PickBestSaveData(morePuzzles, fewerPuzzles));

            // Same puzzle count, so play time decides: 9.5 loses to 10 even though this copy has
            // hasViewedEndingCredits set.
            SaveData lessTime = Save("\"highestPuzzleCompleted\":5,\"totalPlayTime\":9.5,\"hasViewedEndingCredits\":true");
            Assert.Same(morePuzzles, SaveData.PickBestSaveData(lessTime, morePuzzles));
            Assert.Same(morePuzzles, SaveData.PickBestSaveData(morePuzzles, lessTime));

            // Only when puzzles and play time are equal does hasViewedEndingCredits break the tie.
            SaveData viewedCredits = Save("\"highestPuzzleCompleted\":5,\"totalPlayTime\":10,\"hasViewedEndingCredits\":true");
            Assert.Same(viewedCredits, SaveData.PickBestSaveData(viewedCredits, morePuzzles));
            Assert.Same(viewedCredits, SaveData.PickBestSaveData(morePuzzles, viewedCredits));
        }

        [Fact]
        public void LocalDataPrefersLaterPuzzleToPlayOnLaunchAndTiesKeepTheFirst()
        {
            LocalData earlier = Local("\"puzzleToPlayOnLaunch\":4,\"musicVolume\":0.5");
            // Only puzzleToPlayOnLaunch decides: 7 beats 4 although the other copy also set
            // musicVolume.
            LocalData later = Local("\"puzzleToPlayOnLaunch\":7");
            Assert.Same(later, LocalData.PickBestLocalData(earlier, later));
            Assert.Same(later, LocalData.PickBestLocalData(later, earlier));

            // On a tie the first argument is returned, so the two orders give different objects.
            LocalData sameAsLater = Local("\"puzzleToPlayOnLaunch\":7,\"musicVolume\":0.5");
            Assert.Same(later, LocalData.PickBestLocalData(later, sameAsLater));
            Assert.Same(sameAsLater, LocalData.PickBestLocalData(sameAsLater, later));
        }

        [Fact]
        public void ThemesDataPrefersCustomConfigsThenChangedSwapIntervalThenChangedThemes()
        {
            ThemesData defaults = Themes("");
            // One entry in customColorConfigs beats both the defaults and a copy that changed the
            // interval and both themes.
            ThemesData withConfigs = Themes("\"customColorConfigs\":[{}]");
            ThemesData changedWithoutConfigs = Themes("\"themeSwapInterval\":5,\"colorTheme\":\"Wine\",\"alternateColorTheme\":\"Cool\"");
            Assert.Same(withConfigs, ThemesData.PickBestThemesData(defaults, withConfigs));
            Assert.Same(withConfigs, ThemesData.PickBestThemesData(withConfigs, defaults));
            Assert.Same(withConfigs, ThemesData.PickBestThemesData(changedWithoutConfigs, withConfigs));

            // a missing list counts as no custom configs, like an empty one
            ThemesData neverSwaps = Themes("\"customColorConfigs\":null,\"themeSwapInterval\":0");
            // A themeSwapInterval of 0 counts as a changed interval, so it beats a copy that
            // changed only the themes, in either order.
            ThemesData changedThemes = Themes("\"colorTheme\":\"Wine\",\"alternateColorTheme\":\"Cool\"");
            Assert.Same(neverSwaps, ThemesData.PickBestThemesData(neverSwaps, changedThemes));
            Assert.Same(neverSwaps, ThemesData.PickBestThemesData(changedThemes, neverSwaps));
            // Both of these changed the interval; the one that also changed its themes is kept
            // here, passed as the first argument.
            Assert.Same(changedWithoutConfigs, ThemesData.PickBestThemesData(changedWithoutConfigs, neverSwaps));

            ThemesData changedAlternate = Themes("\"alternateColorTheme\":\"Cool\"");
            // A changed main theme outranks a changed alternate theme.
            ThemesData changedMain = Themes("\"colorTheme\":\"Wine\"");
            Assert.Same(changedMain, ThemesData.PickBestThemesData(changedAlternate, changedMain));
            Assert.Same(changedMain, ThemesData.PickBestThemesData(changedMain, changedAlternate));

            // Even a changed alternate theme alone beats untouched defaults.
            Assert.Same(changedAlternate, ThemesData.PickBestThemesData(defaults, changedAlternate));
            Assert.Same(changedAlternate, ThemesData.PickBestThemesData(changedAlternate, defaults));
        }
    }
}
