using Player;
using General;
using UnityEngine;
using UnityEngine.UI;
using Storage;


namespace UI
{
    /// <summary>
    /// Keeps the level navigation buttons in step with puzzle progress. It polls every frame, so
    /// progress changes show without any notification.
    /// </summary>
    public class ButtonStateController : MonoBehaviour
    {
        [SerializeField]
        private PlayManager playManager;
        [SerializeField]
        private PuzzleSwitcher puzzleSwitcher;
        [SerializeField]
        private UIFader uiFader;
        [SerializeField]
        private Button previousLevelButton;
        [SerializeField]
        private Button nextLevelButton;


        [SerializeField]
        private Image fullscreenToggleImage;
        [SerializeField]
        private Sprite goFullscreenSprite;
        [SerializeField]
        private Sprite goWindowedSprite;


        [SerializeField]
        private Button gameCenterButton;
        [SerializeField]
        private Button gpgsButton;


        /// <summary>
        /// Runs on enable too, so the buttons are right before the first Update.
        /// </summary>
        private void OnEnable()
        {
            Adapt();
        }

        private void Update()
        {
            Adapt();
        }

        private void Adapt()
        {
            int currentPuzzleIndex = puzzleSwitcher.CurrentIndex;


            // Previous Level button

            bool previousLevelButtonInteractable = currentPuzzleIndex > 0 ||
                (currentPuzzleIndex == 0 && SaveData.HighestPuzzleCompleted >= playManager.Puzzles.Count - 1); // On the first puzzle, the button is enabled only once the last puzzle has been completed
            // On index 0 with 10 puzzles, Previous needs HighestPuzzleCompleted of at least 9.
            if (previousLevelButton.interactable != previousLevelButtonInteractable)
            {
                previousLevelButton.interactable = previousLevelButtonInteractable;
            }


            // Next Level button

            bool nextLevelButtonInteractable = currentPuzzleIndex >= 0 && SaveData.HighestPuzzleCompleted >= currentPuzzleIndex; // The next puzzle is accessible if and only if the number of the highest completed puzzle is not less than the current puzzle's number, also the current puzzle is not a system puzzle
            // A negative index always disables Next. On index 3 it needs HighestPuzzleCompleted of
            // 3 or more.
            if (nextLevelButton.interactable != nextLevelButtonInteractable)
            {
                // Disabling applies at once. Enabling is retried every frame until the effect
                // ends.
                if (!nextLevelButtonInteractable || !uiFader.IsFadingInPuzzleCompleteEffect) // We play the puzzle complete effect when the current puzzle is completed. Enable the next level button only after this effect has finished.
                {
                    nextLevelButton.interactable = nextLevelButtonInteractable;
                }
            }


            // Game Center/GPGS Leaderboard/Achievement buttons

            Button lastPressedSocialButton = null;



            bool socialButtonClickableState = Time.unscaledTime >= Services.ServicesManager.IgnoreSocialButtonClicksUntil; // In Game Center, the Leaderboard/Achievement menu closing triggers a click on the button that opened it.
            if (lastPressedSocialButton != null && lastPressedSocialButton.interactable != socialButtonClickableState)
            {
                lastPressedSocialButton.interactable = socialButtonClickableState;
            }
        }
    }
}
