using System;
using System.Collections.ObjectModel;
using UnityEngine;
using Utilities;
using Storage;
using Player;
using UI;
using UI.Options;
using Puzzles;

namespace General
{
    //start and restart puzzles and manages their components
    [DisallowMultipleComponent]//only one per scene allowed
    public class PlayManager : MonoBehaviour
    {
        //PuzzleLoader
        [SerializeField]
        private PuzzleLoader puzzleLoader = null;

        //PuzzleRawInputHandler
        [SerializeField]
        private PuzzleRawInputHandler puzzleRawInputHandler = null;

        //TutorialInputIndicator
        [SerializeField]
        private TutorialInputIndicator tutorialInputIndicator = null;

        //PressInputIndicator
        [SerializeField]
        private PressInputIndicator pressInputIndicator = null;

        //CellInputIndicatorController
        [SerializeField]
        private CellInputIndicatorController cellInputIndicatorController = null;

        //SolutionManager
        [SerializeField]
        private SolutionManager solutionManager = null;

        //StorageManager
        [SerializeField]
        private StorageManager storageManager = null;

        //CameraController
        [SerializeField]
        private CameraController cameraController = null;

        //OptionsMenuManager
        [SerializeField]
        private OptionsMenuManager optionsMenuManager = null;

        //FadeManager
        [SerializeField]
        private FadeManager fadeManager = null;

        //NextPuzzleButtonAnimator
        [SerializeField]
        private NextPuzzleButtonAnimator nextPuzzleButtonAnimator = null;

        //next and previous puzzle detector (requires at least one puzzle more for each option)
        [SerializeField]
        private SwitchPuzzlePressDetector switchPuzzlePressDetector = null;

        //editor only: a non-null value triggers the loading of this puzzle in the editor
        [Space]
        [SerializeField]
        private Puzzle editorTestPuzzle = null;

        //set of puzzles to be played
        [SerializeField]
        private PuzzlePack puzzles = null;

        //true iff this build is a demo rather than the full version
        [Space]
        [SerializeField]
        private bool _isDemoVersion = false;

        //target frame rate on mobile devices
        private const int targetFramerateIfMobile = 60;

        /// <summary>
        /// The editor test puzzle loaded last; Update compares against it to notice inspector
        /// changes.
        /// </summary>
        private Puzzle lastEditorTestPuzzle = null;

        //the puzzle that's currently shown, might be null if no has been loaded yet
        public Puzzle CurrentPuzzle { get; private set; }

        //index of current puzzle within Puzzles in case current puzzle is a numbered puzzle, otherwise -1
        public int CurrentPuzzleIndex { get; private set; }

        //all puzzles
        public PuzzlePack Puzzles { get { return puzzles; } }

        //true iff this build is a demo rather than the full version
        public bool IsDemoVersion { get { return _isDemoVersion; } }

        //initialisation
        private void Awake()
        {
            // Null and -1 mean nothing is loaded yet, so the first StartPuzzle is never taken for
            // a restart.
            CurrentPuzzle = null;
            CurrentPuzzleIndex = -1;
            // Single touch only, and touches are not also reported as mouse events, so input
            // handlers see each press once.
            Input.multiTouchEnabled = false;
            Input.simulateMouseWithTouches = false;
            // vSyncCount 1 waits for one display refresh per frame, and -1 leaves targetFrameRate
            // at the platform default.
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
        }

        //trigger start puzzle
        private void Start()
        {
            // Copied before loading so Update does not load the same puzzle again in the first
            // frame.
            lastEditorTestPuzzle = editorTestPuzzle;

            // The editor test puzzle is honoured only in the editor; builds always continue from
            // saved data.
            if (Application.isEditor && lastEditorTestPuzzle != null)
                StartLoosePuzzle(lastEditorTestPuzzle);
            else
                ContinueFromSavedData();
        }

        private void Update()
        {
            //editor only: check whether a different editor test puzzle has been supplied and therefore should be loaded
            if (Application.isEditor && lastEditorTestPuzzle != editorTestPuzzle)
            {
                // Updated before loading; clearing the field passes null, which StartPuzzle
                // ignores, so the current puzzle stays.
                lastEditorTestPuzzle = editorTestPuzzle;
                StartLoosePuzzle(lastEditorTestPuzzle);
            }
        }

        //load a puzzle for playing
        //the puzzle has to have valid entries below rows and columns, but not all of them need to be existent ones it seems
        //index is the puzzle's number as numbered in the set of puzzles, use -1 if the puzzle is not numbered (that is, not a part of the set of puzzles)
        //if loadProgressInStorage is true, the progress will be restored from the already loaded LocalData and SaveData instances (otherwise the solution is reset)
        private void StartPuzzle(Puzzle puzzle, int index, bool loadProgressInStorage)
        {
            //abort if puzzle is empty indeed
            if (puzzle == null)
                return;

            //hold on to some important values
            bool isRestart = puzzle == CurrentPuzzle && index == CurrentPuzzleIndex;
            // isRestart has to be computed before these assignments; the same puzzle under a
            // different index counts as a fresh load.
            CurrentPuzzle = puzzle;
            CurrentPuzzleIndex = index;

            //create solution data structure based on this
            solutionManager.OnPuzzleLoaded(puzzle);

            //let puzzle loader configure puzzle contents
            puzzleLoader.LoadPuzzle(puzzle, index);

            //wipe progress of the previous puzzle
            puzzleRawInputHandler.ResetInput(puzzle);
            // The switch detector is optional here, unlike the other components.
            if (switchPuzzlePressDetector != null)
                switchPuzzlePressDetector.ResetInput();
            tutorialInputIndicator.OnPuzzleLoaded(puzzle, index);
            pressInputIndicator.OnPuzzleLoaded(puzzle);
            cellInputIndicatorController.OnPuzzleLoaded(puzzle);
            optionsMenuManager.OnPuzzleLoaded(index);
            // Saved progress is applied only after the solution structure, visuals and indicators
            // are rebuilt, and the storage manager runs after that.
            cameraController.ResetCamera();

            //no fresh launch, but in case we can, load previous data anyway
            if (loadProgressInStorage)
                solutionManager.TryLoadSavedProgress(LocalData.GetPuzzleProgressOnLaunch());

            //wait until solution manager has validated whether progress is there and reset solution if necessary
            //then let storage manager load the progress, give it a speedup boost if it's restart of a puzzle not first load of a puzzle
            storageManager.OnPuzzleLoaded(false, isRestart);

            //make fade manager create nice transitions
            fadeManager.OnPuzzleLoaded(index);

            //stop animation
            if (nextPuzzleButtonAnimator != null)
                nextPuzzleButtonAnimator.StopCurrentAnimation();
        }

        //implementation of RestartCurrentPuzzleSmooth
        private void RestartCurrentPuzzleSmoothImpl()
        {
            // With no puzzle loaded this does nothing. Visuals, indicators and camera are kept;
            // only solution and input are reset before the storage manager runs.
            if (CurrentPuzzle == null)
                return;

            //wipe solution data
            solutionManager.ResetSolution();

            //wipe progress of the previous puzzle
            puzzleRawInputHandler.ResetInput(CurrentPuzzle);
            if (switchPuzzlePressDetector != null)
                switchPuzzlePressDetector.ResetInput();

            //wait until solution manager has validated whether progress is there and reset solution if necessary
            //then let storage manager load the progress, move immediately all cells at once
            storageManager.OnPuzzleLoaded(true, true);

            //stop animation
            if (nextPuzzleButtonAnimator != null)
                nextPuzzleButtonAnimator.StopCurrentAnimation();
        }

        //implementation of ReloadGraphics
        private void ReloadCurrentPuzzleImpl()
        {
            // Unlike StartPuzzle, input and storage state are left alone. Progress is read before
            // OnPuzzleLoaded rebuilds the solution data and applied again once visuals and
            // indicators exist.
            if (CurrentPuzzle == null)
                return;

            //save current solution progress
            ReadOnlyCollection<DirectionUtilities.Direction> currentProgress = Array.AsReadOnly(solutionManager.GetProgressForSaving());

            //regenerate solution data structure
            solutionManager.OnPuzzleLoaded(CurrentPuzzle);

            //recreate puzzle visuals
            puzzleLoader.LoadPuzzle(CurrentPuzzle, CurrentPuzzleIndex);
            tutorialInputIndicator.OnPuzzleLoaded(CurrentPuzzle, CurrentPuzzleIndex);
            pressInputIndicator.OnPuzzleLoaded(CurrentPuzzle);
            cellInputIndicatorController.OnPuzzleLoaded(CurrentPuzzle);
            optionsMenuManager.OnPuzzleLoaded(CurrentPuzzleIndex);

            //reload previously saved progress
            solutionManager.TryLoadSavedProgress(currentProgress);

            //fade when puzzle visuals are done
            fadeManager.OnPuzzleLoaded(CurrentPuzzleIndex);
        }

        //load puzzle from LocalData and SaveData
        private void ContinueFromSavedData()
        {
            //get puzzle to continue with, clamp to make it safe for access from puzzles
            int index = Mathf.Min(LocalData.PuzzleToPlayOnLaunch, SaveData.HighestPuzzleCompleted + 1);
            // Example: launch puzzle 7 with puzzle 3 the highest completed gives Min(7, 4) = 4, so
            // unsolved puzzles cannot be skipped; a pack of 3 puzzles then clamps it to 2.
            index = Mathf.Clamp(index, 0, puzzles.Count - 1);
            // Progress is restored only when the launch index survives these limits and the
            // puzzle's string form equals the stored one, so a changed pack starts fresh.
            Puzzle puzzle = puzzles.GetPuzzle(index);
            if (puzzle == null)
            {
                // The fallback starts the first puzzle without progress; if that is null too,
                // StartPuzzle does nothing.
                StartPuzzle(puzzles.GetPuzzle(0), 0, false);
                return;
            }

            //load and restore puzzle
            StartPuzzle(puzzle, index, index == LocalData.PuzzleToPlayOnLaunch && string.Equals(puzzle.ToString(), LocalData.GetPuzzleToPlayAsString()));
        }

        //start the puzzle with a certain index
        public void StartNumberedPuzzle(int puzzleIndex)
        {
            // Numbered starts never restore stored progress.
            StartPuzzle(puzzles.GetPuzzle(puzzleIndex), puzzleIndex, false);
        }

        //start a puzzle that is not part of a numbered puzzle set
        public void StartLoosePuzzle(Puzzle puzzle)
        {
            StartPuzzle(puzzle, -1, false);
        }

        //restart the current puzzle
        public void RestartCurrentPuzzle()
        {
            // Same puzzle and index make StartPuzzle treat this as a restart; with nothing loaded
            // it returns early.
            StartPuzzle(CurrentPuzzle, CurrentPuzzleIndex, false);
        }

        //restart the current puzzle without reconfiguring cells, etc
        public void RestartCurrentPuzzleSmooth()
        {
            RestartCurrentPuzzleSmoothImpl();
        }

        //let puzzle be reconfigured potentially in its entirety
        public void ReloadGraphics()
        {
            ReloadCurrentPuzzleImpl();
        }
    }
}
