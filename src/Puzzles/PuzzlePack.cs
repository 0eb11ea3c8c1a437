/*
 * Editor-created asset that stores an ordered list of puzzles and looks them up by zero-based
 * index.
 */
using UnityEngine;

namespace Puzzles
{
    [CreateAssetMenu(fileName = "PuzzlePack", menuName = "Puzzle Pack")]
    public class PuzzlePack : ScriptableObject
    {
        [SerializeField] private Puzzle[] puzzles = new Puzzle[0];
        public int Count => puzzles.Length;

        public Puzzle GetPuzzle(int index)
        {
            if (index >= 0 && index < puzzles.Length)
            {
                return puzzles[index];
            }

            // Negative or too-large indices give null instead of throwing.
            return null;
        }
    }
}
