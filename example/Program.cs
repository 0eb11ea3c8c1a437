/*
 * Runs the game from typed commands and prints what the screen would show after each one. Main
 * reads the options, sets up the screen modes, input mode, data folder and random seed, builds the
 * Scene, and then runs one command per input line through Run. Commands drive input through shared
 * static state: the pointer position, the touch flag and the touch list. Frame copies that state
 * into Input before it advances the engine by one frame, so every pointer change must go through
 * Frame to take effect.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using General;
using Puzzles;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;

namespace Example
{
    /// <summary>
    /// Plays Cardinal Chains from typed commands: does the engine's part (the scene, the window, the pointer and the
    /// player loop) and prints what the screen would show. See README.md for the commands.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Built once in Main before any command is read, and read by every helper below.
        /// </summary>
        private static Scene scene;
        /// <summary>
        /// The last pointer position; "up" and SetPointerHeld reuse it, so a release happens
        /// wherever the last down, move or hover left the pointer.
        /// </summary>
        private static Vector2 pointer;
        /// <summary>
        /// Set only by --touch; it decides whether each press is sent as finger 0 or as mouse
        /// button 0.
        /// </summary>
        private static bool touch;
        /// <summary>
        /// The touches handed to Input on the next frame; Frame ages them afterwards.
        /// </summary>
        private static readonly List<Touch> touches = new List<Touch>();

        public static int Main(string[] args)
        {
            // The invariant culture makes int.Parse and the printed numbers behave the same
            // whatever the machine's locale is.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cardinal-chains");
            string packFile = null;
            bool isDemo = false;
            int width = 1280, height = 720;
            // Each option that takes a value reads it with args[++i], so that value is skipped as
            // an option.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": dataFolder = args[++i]; break;
                    case "--pack": packFile = args[++i]; break;
                    case "--demo": isDemo = true; break;
                    case "--touch": touch = true; break;
                    case "--screen":
                        // For example "--screen 1024x768" splits on 'x' into width 1024 and height
                        // 768.
                        string[] size = args[++i].Split('x');
                        width = int.Parse(size[0]);
                        height = int.Parse(size[1]);
                        break;
                    // Any unknown word prints the usage and exits with code 2 before the scene is
                    // built.
                    default:
                        Console.Error.WriteLine("usage: example [--data DIR] [--pack FILE] [--demo] [--touch] [--screen WxH]");
                        return 2;
                }
            }

            Directory.CreateDirectory(dataFolder);
            Application.persistentDataPath = dataFolder;
            // Six fixed modes are offered, each (width, height) tuple turned into a Resolution.
            Screen.resolutions = new[] { (800, 600), (1024, 768), (1280, 720), (1366, 768), (1600, 900), (1920, 1080) }
                .Select(r => new Resolution { width = r.Item1, height = r.Item2 }).ToArray();
            Screen.SetResolution(width, height, false);
            // Exactly one of touch and mouse is reported as present.
            Input.touchSupported = touch;
            Input.mousePresent = !touch;
            // A fixed seed makes repeated runs of the same commands give the same random outcomes.
            UnityEngine.Random.InitState(1);

            scene = new Scene(packFile, isDemo);
            Engine.StartScene();
            // 1.5 seconds of frames pass before the first snapshot, so the scene can settle.
            Wait(1.5f);
            PrintSnapshot();

            string line;
            // The loop ends on a quit request from the engine, at the end of input, or when Run
            // returns false.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Blank lines and lines starting with '#' are skipped with no echo and no
                // snapshot.
                if (words.Length == 0 || words[0].StartsWith("#"))
                    continue;
                Console.WriteLine("> " + line.Trim());
                try
                {
                    if (!Run(words))
                        break;
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
                {
                    // A bad number, a missing word or an unknown command prints "? " with the
                    // line, and no snapshot follows.
                    Console.WriteLine("? " + line.Trim());
                    continue;
                }
                if (!Engine.QuitRequested)
                    PrintSnapshot();
            }
            // Quit runs however the loop ended.
            Engine.Quit();
            return 0;
        }

        // runs one command; false ends the program
        private static bool Run(string[] words)
        {
            // Every command except ui, quit and a click on an unreachable control advances at
            // least one frame.
            switch (words[0])
            {
                case "down": Press(Cell(words), true, TouchPhase.Began); break;
                case "move": Press(Cell(words), true, TouchPhase.Moved); break;
                // The release happens at the last pointer position; words after "up" are ignored.
                case "up": Press(pointer, false, TouchPhase.Ended); break;
                // Moves only the mouse position and presses no button.
                case "hover": pointer = Cell(words); Input.mousePosition = pointer; Frame(); break;
                case "click": PressControl(words[1], scene.Control(words[1]), 0f, null); break;
                case "hold": PressControl(words[1], scene.Control(words[1]), Number(words[2]), null); break;
                case "slide":
                    Slider slider = scene.Control(words[1]) as Slider;
                    float value = Number(words[2]);
                    // The value is set while the pointer is down, before the first frame. If the
                    // control is not a Slider, slider is null and PressControl reports it as not
                    // clickable before running the action.
                    PressControl(words[1], slider, 0f, () => slider.value = value);
                    break;
                case "key":
                    // The cancel button is held for one frame. The release runs no frame of its
                    // own, so the next command's frame is the first to see it.
                    Input.SetButton(InputConstants.CancelButton, true);
                    Frame();
                    Input.SetButton(InputConstants.CancelButton, false);
                    break;
                case "wait": Wait(Number(words[1])); break;
                // Keeps the current fullscreen flag.
                case "screen": Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), Screen.fullScreen); Frame(); break;
                case "focus":
                    // Any word but "on" means the focus is lost.
                    bool focus = words[1] == "on";
                    // Gaining focus unpauses before the focus event, and losing focus pauses after
                    // it, so the two orders mirror each other.
                    if (focus)
                        Engine.SendApplicationPause(false);
                    Engine.SendApplicationFocus(focus);
                    if (!focus)
                        Engine.SendApplicationPause(true);
                    Frame();
                    break;
                case "ui": PrintUI(); break;
                case "quit": return false;
                // The FormatException is caught in Main and printed as "? ".
                default: throw new FormatException();
            }
            return true;
        }

        private static float Number(string word)
        {
            // Uses the invariant culture, so "0.5" parses the same everywhere.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        // the screen point of a cell's centre, through the camera
        private static Vector2 Cell(string[] words)
        {
            // words[1] is the row and words[2] the column.
            Coords cell = new Coords(int.Parse(words[1]), int.Parse(words[2]));
            // Goes from cell to world through the input handler and from world to screen through
            // the camera, so the point follows the camera's zoom and rotation.
            return scene.Camera.WorldToScreenPoint(scene.InputHandler.CellToWorldCoordinates(cell));
        }

        private static void Frame()
        {
            // ToArray gives Input a copy, so aging the list below leaves this frame's touches as
            // they were.
            Input.SetTouches(touches.ToArray());
            Engine.Frame();
            // After the frame, Ended touches are dropped and the rest become Stationary, so Began
            // and Moved last exactly one frame. The loop runs backwards so RemoveAt skips no
            // entry.
            for (int i = touches.Count - 1; i >= 0; i--)
            {
                if (touches[i].phase == TouchPhase.Ended)
                    touches.RemoveAt(i);
                else
                    touches[i] = new Touch { fingerId = touches[i].fingerId, position = touches[i].position, phase = TouchPhase.Stationary };
            }
        }

        private static void Wait(float seconds)
        {
            // The frame count is seconds / FrameTime rounded and at least 1, so "wait 0" still
            // runs one frame. The loop stops early on a quit request.
            for (int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.FrameTime)); frames > 0 && !Engine.QuitRequested; frames--)
                Frame();
        }

        // the pointer (mouse or finger) on the puzzle, not on the UI
        private static void Press(Vector2 position, bool held, TouchPhase phase)
        {
            pointer = position;
            // A press on the puzzle is never over the UI.
            scene.EventSystem.pointerIsOverUI = false;
            if (touch)
            {
                // Only one finger is ever down, so the list is replaced, not added to.
                touches.Clear();
                touches.Add(new Touch { fingerId = 0, position = position, phase = phase });
            }
            else
            {
                Input.mousePosition = position;
                // held is true for down and move and false for up.
                Input.SetMouseButton(0, held);
            }
            Frame();
        }

        // a press and release on a UI control, delivered only where Unity's raycast would reach it; onPress acts while it is down
        private static void PressControl(string name, Selectable control, float holdSeconds, Action onPress)
        {
            // control is null when the name is unknown, or for "slide" when the control is not a
            // Slider.
            if (control == null || !IsReachable(control))
            {
                Console.WriteLine(name + " is not clickable");
                return;
            }
            PointerEventData eventData = new PointerEventData(scene.EventSystem);
            // Stays true through both the press frame and the release frame.
            scene.EventSystem.pointerIsOverUI = true;
            // The pointer stays at its last puzzle position, not on the control.
            SetPointerHeld(true);
            control.OnPointerDown(eventData);
            onPress?.Invoke();
            Frame();
            // A hold keeps the control down for the first frame plus Wait(holdSeconds).
            if (holdSeconds > 0f)
                Wait(holdSeconds);
            SetPointerHeld(false);
            control.OnPointerUp(eventData);
            // Only Buttons get a click after the release; other Selectables get only down and up.
            if (control is Button button)
                button.OnPointerClick(eventData);
            Frame();
            // Reset so later puzzle presses are not read as over the UI.
            scene.EventSystem.pointerIsOverUI = false;
        }

        private static void SetPointerHeld(bool held)
        {
            if (touch)
            {
                touches.Clear();
                // The touch is Began while held and Ended on release, and Frame then removes the
                // Ended touch.
                touches.Add(new Touch { fingerId = 0, position = pointer, phase = held ? TouchPhase.Began : TouchPhase.Ended });
            }
            else
            {
                Input.SetMouseButton(0, held);
            }
        }

        // no canvas group above it is faded out completely
        private static bool IsVisible(Component component)
        {
            // Checks the component's own transform and then every ancestor.
            for (Transform t = component.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && group.alpha <= 0f)
                    return false;
            }
            return true;
        }

        // shown, interactable, its canvas groups let raycasts through, and no canvas above blocks it
        private static bool IsReachable(Selectable control)
        {
            if (!control.IsActive() || !control.IsInteractable())
                return false;
            for (Transform t = control.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                GraphicRaycaster raycaster = t.gameObject.GetComponent<GraphicRaycaster>();
                // Any ancestor with a CanvasGroup that lets raycasts through no longer, or with a
                // disabled GraphicRaycaster, makes the control unreachable.
                if ((group != null && !group.blocksRaycasts) || (raycaster != null && !raycaster.enabled))
                    return false;
            }
            // The topmost transform is taken as the control's canvas.
            Transform root = control.transform;
            while (root.parent != null)
                root = root.parent;
            GameObject canvas = root.gameObject;
            // Canvases after this one in scene.Canvases count as drawn above it, and any active
            // one whose CanvasGroup blocks raycasts covers the control. If the canvas is not in
            // the list, IndexOf gives -1 and Skip(0) checks them all.
            return !scene.Canvases.Skip(scene.Canvases.IndexOf(canvas) + 1)
                .Any(above => above.activeInHierarchy && above.GetComponent<CanvasGroup>().blocksRaycasts);
        }

        // ------------------------------ what the screen shows ------------------------------

        private static void PrintSnapshot()
        {
            PlayManager playManager = scene.PlayManager;
            SolutionManager solution = scene.SolutionManager;
            // The sounds played since the last snapshot; clearing the history makes each snapshot
            // list only new sounds.
            List<string> sounds = scene.EffectsSource.playHistory.Select(clip => clip.name).ToList();
            scene.EffectsSource.playHistory.Clear();
            Color32 bg = scene.Camera.backgroundColor;
            // The puzzle index is printed 1-based, and the background colour as RGB without alpha.
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "t={0:0.00} screen={1} puzzle={2}/{3} theme={4} bg=#{5:X2}{6:X2}{7:X2} done={8}% moves={9} sounds=[{10}] music={11}",
                Time.time, ScreenStack.TopScreen, playManager.CurrentPuzzleIndex + 1, playManager.Puzzles.Count, scene.PuzzleLoader.LoadedColorThemeID,
                bg.r, bg.g, bg.b, solution.GetCompletionPercentage(true), solution.Moves, string.Join(",", sounds),
                scene.MusicSource.isPlaying ? scene.MusicSource.clip.name : "none"));

            Puzzle puzzle = playManager.CurrentPuzzle;
            // No grid is printed when there is no current puzzle.
            for (int row = 0; puzzle != null && row < puzzle.Rows; row++)
            {
                // Two characters per cell: its symbol, then the arrow to its successor.
                char[] line = new char[2 * puzzle.Cols];
                for (int col = 0; col < puzzle.Cols; col++)
                {
                    int cell = puzzle.Cell(row, col);
                    // 'X' marks a root, '-' a hole, and any other value prints as '0' + cell, so 3
                    // becomes '3'.
                    line[2 * col] = cell == Puzzle.root ? 'X' : cell == Puzzle.hole ? '-' : (char)('0' + cell);
                    // Uses the potential successor, so a chain still being drawn shows up.
                    line[2 * col + 1] = Arrow(solution.GetCellStatus(new Coords(row, col)).PotentialSuccessor);
                }
                // TrimEnd drops the blank arrow after the last cell.
                Console.WriteLine(new string(line).TrimEnd());
            }
        }

        private static char Arrow(DirectionUtilities.Direction direction)
        {
            switch (direction)
            {
                case DirectionUtilities.Direction.NORTH: return '^';
                case DirectionUtilities.Direction.EAST: return '>';
                case DirectionUtilities.Direction.SOUTH: return 'v';
                case DirectionUtilities.Direction.WEST: return '<';
                default: return ' ';
            }
        }

        private static void PrintUI()
        {
            // Lists every visible component under every root. The checks run in order (enabled
            // text, slider, non-white image, other selectable), so a Slider is never listed as a
            // button and white images are left out.
            foreach (Component component in scene.Roots.SelectMany(root => root.GetComponentsInChildren<Component>()).Where(IsVisible))
            {
                if (component is TextMeshProUGUI text && text.enabled)
                    Console.WriteLine("text " + text.name + ": " + text.text.Replace(Environment.NewLine, " / "));
                else if (component is Slider slider)
                    Console.WriteLine("slider " + slider.name + ": " + slider.value + (slider.IsInteractable() ? "" : " (not interactable)"));
                else if (component is Image image && image.color != Color.white)
                    Console.WriteLine("image " + image.name + ": " + Hex(image.color));
                else if (component is Selectable selectable)
                    Console.WriteLine("button " + selectable.name + (IsReachable(selectable) ? "" : selectable.IsInteractable() ? " (covered)" : " (not interactable)"));
            }
            scene.Mixer.GetFloat("MusicVolume", out float music);
            scene.Mixer.GetFloat("EffectsVolume", out float effects);
            string[] orientations = { "portrait", "portraitUpsideDown", "landscapeLeft", "landscapeRight" };
            // The first orientation whose UI object is active, or null if none is.
            string activeUI = orientations.FirstOrDefault(o => Scene.Get<GameObject>(scene.UIManager, o + "UI").activeSelf);
            // The ?. makes a missing renderer count as inactive.
            string digits = new[] { "Portrait", "PortraitUpsideDown", "LandscapeLeft", "LandscapeRight" }
                .FirstOrDefault(o => Scene.Get<MeshFilter>(scene.PuzzleLoader, "digit" + o + "Renderer")?.gameObject.activeSelf == true);
            // eulerAngles.z lies in 0..360 and is printed in -180..180, so 270 prints as -90.
            float rotation = scene.Camera.transform.rotation.eulerAngles.z;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "engine screen={0}x{1} {2} camera size={3:0.00} rotation={4:0} music={5:0.0}dB effects={6:0.0}dB listener={7:0.00} cursor={8} ui={9} digits={10}",
                Screen.width, Screen.height, Screen.fullScreen ? "fullscreen" : "windowed", scene.Camera.orthographicSize,
                rotation > 180f ? rotation - 360f : rotation, music, effects, AudioListener.volume,
                Cursor.visible ? "visible" : "hidden", activeUI, digits) + " alpha=" + Shader.GetGlobalFloat("globalAlpha").ToString("0.00", CultureInfo.InvariantCulture)
                + " backLeavesApp=" + Input.backButtonLeavesApp.ToString().ToLowerInvariant());

            // The indicator whose first vertex colour is most opaque is taken as the one shown.
            MeshFilter cellIndicator = scene.CellIndicators.OrderByDescending(filter => filter.sharedMesh.colors32[0].a).First();
            Console.WriteLine("indicators press=" + Hex(scene.PressIndicator.color) + At(scene.PressIndicator.transform)
                + " cell=" + Hex(cellIndicator.sharedMesh.colors32[0]) + At(cellIndicator.transform)
                + " tutorial=" + (scene.TutorialHand.enabled ? Hex(scene.TutorialHand.material.color) + At(scene.TutorialHand.transform) : "off"));
        }

        private static string Hex(Color32 color)
        {
            // Prints RGBA, so alpha is included.
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.r, color.g, color.b, color.a);
        }

        // the cell under a world position, as "@row,col"
        private static string At(Transform transform)
        {
            Bounds bounds = scene.PuzzleLoader.CurrentPuzzleBounds;
            // The row is measured down from the top of the bounds and the column right from its
            // left edge. For example, with max.y 5 and position.y 2.5 the row is floor(2.5) = 2,
            // and with min.x 0 and position.x 1.5 the column is 1.
            return "@" + Mathf.FloorToInt(bounds.max.y - transform.position.y) + "," + Mathf.FloorToInt(transform.position.x - bounds.min.x);
        }
    }
}
