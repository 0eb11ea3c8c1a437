/*
 * Builds a complete game scene in code without a scene file. It creates placeholder meshes, a
 * shared material, sprites and silent clips, and loads the puzzle pack and colour themes from
 * JSON. It then gives each manager its own root object and builds four UI canvases whose controls
 * are registered by name. Reflection through Set writes references straight into fields, walking
 * the type hierarchy. A last WireByType pass fills any still-empty component field whose type has
 * exactly one match across all roots. The constructor order matters: assets come before the
 * managers that take them, managers before the UI that looks them up, and wiring comes last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using System.Reflection;
using Audio;
using General;
using Player;
using Puzzles;
using Services;
using Storage;
using TMPro;
using UI;
using UI.Options;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds in code the scene that Unity would load: every behaviour of the game on its object, the UI, the
    /// placeholder assets and the data files, with every serialized reference set as the game expects.
    /// </summary>
    public sealed class Scene
    {
        /// <summary>
        /// Every top-level object in creation order, managers and canvases alike. AllComponents
        /// searches only from these, so an object not listed here is invisible to FindOne and
        /// WireByType.
        /// </summary>
        private readonly List<GameObject> roots = new List<GameObject>();
        /// <summary>
        /// Controls keyed by the name they were created with. Creating a second control with the
        /// same name replaces the first, so names must stay unique for lookups such as "edit" or
        /// "alttheme+" to reach the intended control.
        /// </summary>
        private readonly Dictionary<string, Selectable> controls = new Dictionary<string, Selectable>();
        /// <summary>
        /// The Data folder beside the running application, which holds the pack, the themes folder
        /// and the tutorial path file.
        /// </summary>
        private readonly string dataFolder;
        private Mesh quadMesh;
        private Material unlitMaterial;
        /// <summary>
        /// Kept only so WireByType can leave it out. If it were counted there would be two Camera
        /// candidates, and no empty Camera field would ever be filled.
        /// </summary>
        private Camera overlayCamera;
        private Mesh[] digitMeshes;
        private Mesh rootMesh;
        private MeshFilter staticPrefab, colorablePrefab;
        /// <summary>
        /// Built-in themes in the order of the IDs listed in BuildAssets, so index 0 is the dark
        /// theme; the camera background and PuzzleLoader's dark configuration both take that entry.
        /// </summary>
        private ColorConfiguration[] themes;
        private ColorConfiguration specialTheme;

        /// <summary>
        /// Each property is set once during construction and exposed so a caller can drive and
        /// inspect the built scene.
        /// </summary>
        public Camera Camera { get; private set; }
        public PlayManager PlayManager { get; private set; }
        public SolutionManager SolutionManager { get; private set; }
        public PuzzleLoader PuzzleLoader { get; private set; }
        public PuzzleRawInputHandler InputHandler { get; private set; }
        public UIManager UIManager { get; private set; }
        public AudioSource EffectsSource { get; private set; }
        public AudioSource MusicSource { get; private set; }
        public AudioMixer Mixer { get; private set; }
        public EventSystem EventSystem { get; private set; }

        // the indicators drawn over the puzzle: the press under the finger, the cell outlines and the tutorial hand
        public SpriteRenderer PressIndicator { get; private set; }
        public List<MeshFilter> CellIndicators { get; } = new List<MeshFilter>();
        public MeshRenderer TutorialHand { get; private set; }

        // the canvases from the bottom to the top: a control is hidden by a raycast-blocking canvas above its own
        public List<GameObject> Canvases { get; } = new List<GameObject>();

        public Scene(string packFile, bool isDemo)
        {
            // AppContext.BaseDirectory is the application's base folder, so the data files are
            // found relative to it whatever the working directory is.
            dataFolder = Path.Combine(AppContext.BaseDirectory, "Data");
            // The assets must exist first, because BuildManagers hands the meshes, prefabs and
            // themes to the managers.
            BuildAssets();
            // A null packFile falls back to Data/puzzle_pack.json; a missing file makes
            // File.ReadAllText throw, and the constructor fails.
            BuildManagers(LoadAsset<PuzzlePack>(packFile ?? Path.Combine(dataFolder, "puzzle_pack.json")), isDemo);
            // This runs after BuildManagers because BuildGameUI reads Camera and finds
            // SwitchButtonsHandler and ButtonStateController with FindOne.
            BuildGameUI();
            BuildOptionsUI();
            BuildCreditsUI();
            BuildDemoUI();
            // Wiring runs last so it sees every component created by the steps above and only
            // fills fields they left empty.
            WireByType();
        }

        public Selectable Control(string name)
        {
            // Returns null rather than throwing for an unknown name. The names are those passed to
            // Control<T> and Arrow, such as "music+" or "resolution-".
            return controls.TryGetValue(name, out Selectable control) ? control : null;
        }

        /// <summary>
        /// Exposes the live list, so it reflects every root created so far, in creation order.
        /// </summary>
        public IEnumerable<GameObject> Roots { get { return roots; } }

        // ------------------------------ assets ------------------------------

        private static Mesh Placeholder(string name)
        {
            // Four corners of a unit square centred on the origin, joined into two triangles, so
            // each placeholder is a one-by-one quad; only the name tells the meshes apart.
            Mesh mesh = new Mesh { name = name };
            mesh.vertices = new[] { new Vector3(-0.5f, -0.5f), new Vector3(0.5f, 0.5f), new Vector3(0.5f, -0.5f), new Vector3(-0.5f, 0.5f) };
            mesh.triangles = new[] { 0, 1, 2, 1, 0, 3 };
            return mesh;
        }

        private void BuildAssets()
        {
            quadMesh = Placeholder("quad");
            rootMesh = Placeholder("root");
            // Ten meshes indexed by digit, so digitMeshes[7] is named "digit 7". The same array
            // goes to both PuzzleLoader and LevelCounter.
            digitMeshes = Enumerable.Range(0, 10).Select(d => Placeholder("digit " + d)).ToArray();
            // Shader.Find looks the shader up by name. This one material is shared by the prefabs,
            // the indicators and the slider backgrounds.
            unlitMaterial = new Material(Shader.Find("Unlit"));
            // Both prefabs are built the same way and differ only in name; PuzzleLoader and
            // EdgeLoader each receive both.
            staticPrefab = MakeRendererPrefab("static element renderer");
            colorablePrefab = MakeRendererPrefab("colorable element renderer");
            Mixer = new AudioMixer { name = "mixer" };

            // The order of this array fixes the indices of themes, and the same array object
            // becomes StorageManager's builtInColorConfigs.
            string[] themeIDs = { ThemesData.darkThemeID, ThemesData.lightThemeID, ThemesData.wineThemeID, ThemesData.coolThemeID, ThemesData.rosyThemeID,
                ThemesData.desertThemeID, ThemesData.deuteranopiaThemeID, ThemesData.protanopiaThemeID, ThemesData.tritanopiaThemeID };
            // Each theme is read from Data/themes/<id>.json, and a missing file throws during
            // construction.
            themes = themeIDs.Select(id => LoadAsset<ColorConfiguration>(Path.Combine(dataFolder, "themes", id + ".json"))).ToArray();
            specialTheme = LoadAsset<ColorConfiguration>(Path.Combine(dataFolder, "themes", "Special.json"));
        }

        private MeshFilter MakeRendererPrefab(string name)
        {
            GameObject prefab = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
            // The renderer takes the shared unlit material, so instances made from the prefab
            // start with it.
            prefab.GetComponent<MeshRenderer>().sharedMaterial = unlitMaterial;
            Engine.MakePrefab(prefab);
            // The MeshFilter is returned because the loaders' prefab fields receive a MeshFilter
            // rather than the GameObject.
            return prefab.GetComponent<MeshFilter>();
        }

        private static T LoadAsset<T>(string file) where T : ScriptableObject, new()
        {
            // The instance is created through ScriptableObject.CreateInstance, and
            // JsonUtility.FromJsonOverwrite then copies the file's values onto it, so fields
            // absent from the JSON keep their defaults.
            T asset = ScriptableObject.CreateInstance<T>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        private static AudioClip Clip(string name)
        {
            // A one-sample mono clip at 44100 Hz, not streamed, so every sound field holds a real
            // AudioClip without any audio content.
            return AudioClip.Create(name, 1, 1, 44100, false);
        }

        private static AudioClipConfig ClipConfig(string name)
        {
            // AudioClipConfig is created with new and its "clip" field is set through Set, so
            // renaming that field makes construction throw MissingFieldException here.
            AudioClipConfig config = new AudioClipConfig();
            Set(config, "clip", Clip(name));
            return config;
        }

        private static Sprite MakeSprite(string name, int size)
        {
            // Square texture of the given size. The rect covers the whole texture and the pivot
            // sits at its centre.
            return UnityEngine.Sprite.Create(new Texture2D(size, size) { name = name }, new Rect(0f, 0f, size, size), new Vector2(0.5f, 0.5f));
        }

        // ------------------------------ managers ------------------------------

        private GameObject Root(string name, params Type[] components)
        {
            // Every object created here is recorded in roots, which is what makes it reachable by
            // FindOne and WireByType.
            GameObject go = new GameObject(name, components);
            roots.Add(go);
            return go;
        }

        private T Manager<T>() where T : MonoBehaviour
        {
            // Each manager gets its own root named after its type; for example,
            // Manager<PlayManager>() creates a root called "PlayManager".
            return Root(typeof(T).Name).AddComponent<T>();
        }

        private void BuildManagers(PuzzlePack pack, bool isDemo)
        {
            // The main camera is created first so that UIManager and CameraController can both be
            // given it.
            Camera = Root("Main Camera", typeof(Camera)).GetComponent<Camera>();
            Camera.backgroundColor = themes[0].BackgroundColor;
            EventSystem = Manager<EventSystem>();

            PlayManager = Manager<PlayManager>();
            // The pack and the demo flag are written straight into PlayManager's fields instead of
            // going through any setter.
            Set(PlayManager, "puzzles", pack);
            Set(PlayManager, "_isDemoVersion", isDemo);

            SolutionManager = Manager<SolutionManager>();
            PuzzleLoader = Manager<PuzzleLoader>();
            // Z-axis rotations of 180, -90 and 90 degrees, one for each of the three orientations
            // named in the fields. No field is set for upright portrait.
            Set(PuzzleLoader, "digitRotationPortraitUpsideDown", new Vector3(0f, 0f, 180f));
            Set(PuzzleLoader, "digitRotationLandscapeLeft", new Vector3(0f, 0f, -90f));
            Set(PuzzleLoader, "digitRotationLandscapeRight", new Vector3(0f, 0f, 90f));
            Set(PuzzleLoader, "staticElementRendererPrefab", staticPrefab);
            Set(PuzzleLoader, "colorableElementRendererPrefab", colorablePrefab);
            Set(PuzzleLoader, "rootMesh", rootMesh);
            Set(PuzzleLoader, "digitMeshes", digitMeshes);
            Set(PuzzleLoader, "darkColorConfiguration", themes[0]);
            Set(PuzzleLoader, "specialColorConfiguration", specialTheme);

            // EdgeLoader receives the same two prefabs as PuzzleLoader, plus the quad mesh.
            EdgeLoader edgeLoader = Manager<EdgeLoader>();
            Set(edgeLoader, "staticElementRendererPrefab", staticPrefab);
            Set(edgeLoader, "colorableElementRendererPrefab", colorablePrefab);
            Set(edgeLoader, "quadMesh", quadMesh);

            StorageManager storageManager = Manager<StorageManager>();
            Set(storageManager, "audioMixer", Mixer);
            Set(storageManager, "builtInColorConfigs", themes);

            // These managers get no explicit fields. WireByType later fills any of their empty
            // component fields that have a single match.
            Manager<AchievementsManager>();
            Manager<CloudSyncManager>();
            Manager<KongregateManager>();
            Manager<ScreenManager>();
            Manager<ScreenStack>();
            Manager<FadeManager>();
            Manager<ResolutionChecker>();
            Manager<BackButtonHandler>();

            CameraController cameraController = Manager<CameraController>();
            Set(cameraController, "cam", Camera);
            // A second camera on its own root, given only to CameraController. WireByType skips it
            // so that Camera fields resolve to the main camera.
            overlayCamera = Root("Init Overlay Camera", typeof(Camera)).GetComponent<Camera>();
            Set(cameraController, "initOverlayCamera", overlayCamera);

            InputHandler = Manager<PuzzleRawInputHandler>();
            PuzzleSwitcher puzzleSwitcher = Manager<PuzzleSwitcher>();
            // Curve keys (0,1), (1,3) and (3,12): the curve rises from 1 to 3 over the first unit
            // and reaches 12 at 3.
            Set(puzzleSwitcher, "switchSpeedCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 3f), new Keyframe(3f, 12f)));
            Manager<SwitchPuzzlePressDetector>();

            PressInputIndicator pressInputIndicator = Manager<PressInputIndicator>();
            // The indicator is a child of the PressInputIndicator object, so it is found through
            // that root. Its transform becomes indicatorParent, and its SpriteRenderer is exposed
            // as PressIndicator.
            GameObject pressIndicator = new GameObject("press indicator", typeof(SpriteRenderer));
            pressIndicator.transform.SetParent(pressInputIndicator.transform);
            Set(pressInputIndicator, "indicatorParent", pressIndicator.transform);
            PressIndicator = pressIndicator.GetComponent<SpriteRenderer>();

            CellInputIndicatorController cellIndicators = Manager<CellInputIndicatorController>();
            // Range(1, 2) yields 1 and 2, giving "cell indicator 1" and "cell indicator 2". Each
            // one goes both into the controller's renderers array and into CellIndicators, in the
            // same order.
            Set(cellIndicators, "renderers", Enumerable.Range(1, 2).Select(i =>
            {
                GameObject go = new GameObject("cell indicator " + i, typeof(MeshFilter), typeof(MeshRenderer));
                go.transform.SetParent(cellIndicators.transform);
                CellInputIndicatorRenderer indicatorRenderer = go.AddComponent<CellInputIndicatorRenderer>();
                // Each indicator's own MeshFilter becomes its indicatorRenderer; no mesh is
                // assigned to it here.
                Set(indicatorRenderer, "indicatorRenderer", go.GetComponent<MeshFilter>());
                CellIndicators.Add(go.GetComponent<MeshFilter>());
                return indicatorRenderer;
            }).ToArray());

            TutorialInputIndicator tutorial = Manager<TutorialInputIndicator>();
            // Indicator gives the hand the quad mesh and the unlit material. Its MeshRenderer is
            // both the tutorial's indicatorRenderer and the exposed TutorialHand.
            GameObject hand = Indicator("tutorial hand", tutorial.transform);
            Set(tutorial, "indicatorParent", hand.transform);
            TutorialHand = hand.GetComponent<MeshRenderer>();
            Set(tutorial, "indicatorRenderer", TutorialHand);
            // Player.Path is written in full because plain Path means System.IO.Path through the
            // alias at the top. The file holds a single path, which is wrapped in a one-element
            // allPaths array.
            Set(tutorial, "allPaths", new[] { JsonUtility.FromJson<Player.Path>(File.ReadAllText(Path.Combine(dataFolder, "tutorial_path.json"))) });

            NextPuzzleButtonAnimator animator = Manager<NextPuzzleButtonAnimator>();
            GameObject flashHand = Indicator("next puzzle hand", animator.transform);
            Set(animator, "indicatorParent", flashHand.transform);
            Set(animator, "indicatorRenderer", flashHand.GetComponent<MeshRenderer>());

            GlobalAudioSource globalAudioSource = Manager<GlobalAudioSource>();
            // The AudioSource sits on the GlobalAudioSource object itself. With the music source
            // there are two AudioSources, so WireByType never fills an empty AudioSource field.
            EffectsSource = globalAudioSource.gameObject.AddComponent<AudioSource>();
            Set(globalAudioSource, "audioSource", EffectsSource);
            Set(globalAudioSource, "levelCounterSound", ClipConfig("level-counter"));
            Set(globalAudioSource, "restartPuzzleButtonSound", ClipConfig("restart"));
            Set(globalAudioSource, "openMenuButtonSound", ClipConfig("open-menu"));
            Set(globalAudioSource, "backButtonSound", ClipConfig("back"));
            Set(globalAudioSource, "optionsRegularButtonSound", ClipConfig("option"));
            Set(globalAudioSource, "nextPuzzleButtonFlashSound", ClipConfig("next-flash"));
            Set(globalAudioSource, "puzzleCompletedSound", ClipConfig("puzzle-completed"));
            // Three press clips named cell-press-1 to cell-press-3, stored in a single array
            // field.
            Set(globalAudioSource, "cellPressSounds", Enumerable.Range(1, 3).Select(i => ClipConfig("cell-press-" + i)).ToArray());

            MusicAudioSource music = Manager<MusicAudioSource>();
            // The music source is built the same way as the effects source, on the
            // MusicAudioSource object, with one silent clip per song field.
            MusicSource = music.gameObject.AddComponent<AudioSource>();
            Set(music, "audioSource", MusicSource);
            Set(music, "gameSong", Clip("game-song"));
            Set(music, "creditsSong", Clip("credits-song"));

            // More managers with no explicit fields; WireByType covers their component references
            // where the match is unique.
            Manager<UIFader>();
            Manager<ButtonStateController>();
            Manager<SwitchButtonsHandler>();
            Manager<HoldableButtonsManager>();
        }

        private GameObject Indicator(string name, Transform parent)
        {
            GameObject go = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
            // The quad mesh and the unlit material make the indicator render as a plain square.
            go.GetComponent<MeshFilter>().sharedMesh = quadMesh;
            go.GetComponent<MeshRenderer>().sharedMaterial = unlitMaterial;
            go.transform.SetParent(parent);
            return go;
        }

        // ------------------------------ UI ------------------------------

        private static GameObject UIObject(string name, Transform parent, params Type[] components)
        {
            // RectTransform is placed first in the component list, so the object is created with
            // it and the cast below holds.
            GameObject go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            go.transform.SetParent(parent);
            RectTransform rect = (RectTransform)go.transform;
            // Anchors at 0 and 1 with a zero size delta stretch the rect to fill its parent
            // exactly; with a null parent the object stays a root.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return go;
        }

        private GameObject Canvas(string name)
        {
            // Canvases are created with a CanvasGroup and a GraphicRaycaster. They go into roots
            // and Canvases in build order (game, options, credits, demo), so the demo canvas ends
            // up on top.
            GameObject canvas = UIObject(name, null, typeof(CanvasGroup), typeof(GraphicRaycaster));
            roots.Add(canvas);
            Canvases.Add(canvas);
            return canvas;
        }

        private static TextMeshProUGUI Text(string name, Transform parent)
        {
            return UIObject(name, parent, typeof(CanvasRenderer), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        }

        private T Control<T>(string name, Transform parent, UnityAction onClick = null) where T : Selectable
        {
            // Every control is given an Image, which serves as its target graphic.
            GameObject go = UIObject(name, parent, typeof(CanvasRenderer), typeof(Image));
            T control = go.AddComponent<T>();
            control.targetGraphic = go.GetComponent<Image>();
            // The listener is attached only when the control is a Button. An onClick passed for
            // any other Selectable is dropped without a warning.
            if (onClick != null && control is Button button)
                button.onClick.AddListener(onClick);
            // Registration replaces any earlier control with the same name.
            controls[name] = control;
            return control;
        }

        // an arrow held down repeats its action (HoldableButton); the end of the press can act too
        private HoldableButton Arrow(string name, Transform parent, UnityAction onPress, UnityAction onEndPress = null)
        {
            // Created without an onClick, so the arrow's actions live only in pressCallback and
            // endPressCallback.
            HoldableButton arrow = Control<HoldableButton>(name, parent);
            // Curve keys keep the value at 0 until 0.4, jump to 8 at 0.41, and rise to 16 at 2.
            Set(arrow, "pressSpeedCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4f, 0f), new Keyframe(0.41f, 8f), new Keyframe(2f, 16f)));
            Button.ButtonClickedEvent press = new Button.ButtonClickedEvent();
            press.AddListener(onPress);
            Set(arrow, "pressCallback", press);
            // endPressCallback always receives a fresh event, left empty when no onEndPress is
            // given, so the field is never null.
            Button.ButtonClickedEvent endPress = new Button.ButtonClickedEvent();
            if (onEndPress != null)
                endPress.AddListener(onEndPress);
            Set(arrow, "endPressCallback", endPress);
            return arrow;
        }

        private void BuildGameUI()
        {
            GameObject canvas = Canvas("game canvas");
            // UIManager sits on the game canvas rather than on a root of its own, and it is also
            // exposed as UIManager.
            UIManager uiManager = UIManager = canvas.AddComponent<UIManager>();
            Set(uiManager, "cam", Camera);

            // These names are field-name prefixes; for example, "portraitUpsideDown" builds
            // "portraitUpsideDownUI" and "portraitUpsideDownRaycaster".
            string[] orientations = { "portrait", "portraitUpsideDown", "landscapeLeft", "landscapeRight" };
            // LevelCounter is a root of its own, but its per-orientation counter rects live under
            // the game canvas.
            LevelCounter levelCounter = Manager<LevelCounter>();
            GameObject counterMesh = new GameObject("level counter mesh", typeof(MeshFilter), typeof(MeshRenderer));
            counterMesh.transform.SetParent(levelCounter.transform);
            Set(levelCounter, "meshFilter", counterMesh.GetComponent<MeshFilter>());
            Set(levelCounter, "meshRenderer", counterMesh.GetComponent<MeshRenderer>());
            Set(levelCounter, "digitMeshes", digitMeshes);
            foreach (string orientation in orientations)
            {
                GameObject ui = UIObject(orientation + " UI", canvas.transform, typeof(GraphicRaycaster));
                Set(uiManager, orientation + "UI", ui);
                Set(uiManager, orientation + "Raycaster", ui.GetComponent<GraphicRaycaster>());
                GameObject counterRect = UIObject("level-counter", ui.transform);
                // The first letter is capitalised for these fields, so "landscapeLeft" sets
                // "counterRectLandscapeLeft", while the UIManager fields above keep the lower-case
                // "landscapeLeftUI".
                Set(levelCounter, "counterRect" + char.ToUpper(orientation[0]) + orientation.Substring(1), counterRect.transform);
            }

            // FindOne needs exactly one instance across all roots. Both handlers were created in
            // BuildManagers, so this must run after it.
            SwitchButtonsHandler switchButtons = FindOne<SwitchButtonsHandler>();
            ButtonStateController buttonStates = FindOne<ButtonStateController>();
            QueryPressButton previous = Control<QueryPressButton>("previous", canvas.transform);
            QueryPressButton next = Control<QueryPressButton>("next", canvas.transform);
            // Both handlers receive the same two buttons, so they act on shared controls.
            Set(switchButtons, "previousLevelButton", previous);
            Set(switchButtons, "nextLevelButton", next);
            Set(buttonStates, "previousLevelButton", previous);
            Set(buttonStates, "nextLevelButton", next);

            // No reference to the restart button is kept; callers reach it through
            // Control("restart").
            Control<Button>("restart", canvas.transform, uiManager.OnClickRestartPuzzleButton);
            Button options = Control<Button>("options", canvas.transform, uiManager.OnClickOptionsButton);
            // The options button gets a 64-pixel sprite and an ImageSizeLimiter pointed at its own
            // rect and image.
            ImageSizeLimiter limiter = options.gameObject.AddComponent<ImageSizeLimiter>();
            options.GetComponent<Image>().sprite = MakeSprite("options icon", 64);
            Set(limiter, "rectTransform", options.transform);
            Set(limiter, "image", options.GetComponent<Image>());
            Set(limiter, "belongsToLandscapeUI", true);
            Button quit = Control<Button>("quit", canvas.transform, uiManager.OnClickQuitButton);
            AdaptUIToPlatform platform = canvas.AddComponent<AdaptUIToPlatform>();
            // Only the quit button's GameObject is handed over, not the Button component.
            Set(platform, "quitButton", quit.gameObject);
        }

        // a row of the options menu: its label and value text, set on the handler's fields named after the setting
        private (TextMeshProUGUI label, TextMeshProUGUI text) Row(string name, Transform content, OptionButtonsHandler handler, string setting, params Type[] components)
        {
            // The row object parents both texts, and any extra components are added to the row.
            // For example, setting "effectsVolume" fills "effectsVolumeLabel" and
            // "effectsVolumeText".
            GameObject row = UIObject(name + " row", content, components);
            (TextMeshProUGUI label, TextMeshProUGUI text) texts = (Text(name + " label", row.transform), Text(name + " text", row.transform));
            Set(handler, setting + "Label", texts.label);
            Set(handler, setting + "Text", texts.text);
            return texts;
        }

        // the arrows that step a setting down and up
        private void StepArrows(string name, TextMeshProUGUI text, OptionButtonsHandler handler, string setting, Action<bool> onClick)
        {
            // The arrows are children of the value text and are named name- and name+. False steps
            // down and true steps up; for example, "musicVolume" fills "musicVolumeDecreaseButton"
            // and "musicVolumeIncreaseButton".
            Set(handler, setting + "DecreaseButton", Arrow(name + "-", text.transform, () => onClick(false)));
            Set(handler, setting + "IncreaseButton", Arrow(name + "+", text.transform, () => onClick(true)));
        }

        // a colour theme slot: whether it is the puzzle's, the arrows that change its theme and the button that edits it
        private GameObject ThemeRow(string name, Transform content, OptionButtonsHandler handler, string setting, bool isAlternate, Action<bool> onChange)
        {
            (TextMeshProUGUI label, TextMeshProUGUI text) row = Row(name, content, handler, setting, typeof(CanvasGroup));
            // A "*" marker is placed under the label and stored as the slot's ActivationIndicator.
            TextMeshProUGUI active = Text(name + " active", row.label.transform);
            active.text = "*";
            Set(handler, setting + "ActivationIndicator", active);
            // These arrows are not stored on the handler and can be found only by name, such as
            // "alttheme+". Both arrows end their press with the same handler method.
            Arrow(name + "-", row.text.transform, () => onChange(false), handler.OnEndClickOnPotentialThemeChangingButton);
            Arrow(name + "+", row.text.transform, () => onChange(true), handler.OnEndClickOnPotentialThemeChangingButton);
            // The names "edit" and "altedit" are looked up again at the end of BuildOptionsUI. If
            // they are renamed, Control returns null and the GetComponent call there throws.
            string editName = isAlternate ? "altedit" : "edit";
            Button edit = Control<Button>(editName, row.label.transform, () => handler.OnClickEditTheme(isAlternate));
            Set(handler, setting + "EditButton", edit);
            Set(handler, setting + "EditButtonRenderer", edit.GetComponent<CanvasRenderer>());
            Set(handler, setting + "EditButtonImage", edit.GetComponent<Image>());
            Set(handler, setting + "EditButtonText", Text(editName + " label", edit.transform));
            // The label's parent is the row created by Row, so the row object with its CanvasGroup
            // is returned.
            return row.label.transform.parent.gameObject;
        }

        private void BuildOptionsUI()
        {
            GameObject canvas = Canvas("options canvas");
            OptionsMenuManager menu = Manager<OptionsMenuManager>();
            // The handler and the theme editor share the OptionsMenuManager's root object.
            OptionButtonsHandler handler = menu.gameObject.AddComponent<OptionButtonsHandler>();
            ColorThemeEditor editor = menu.gameObject.AddComponent<ColorThemeEditor>();
            Set(menu, "optionsCanvasGameObject", canvas);
            Set(menu, "optionsCanvasGroup", canvas.GetComponent<CanvasGroup>());

            GameObject menuBar = UIObject("options menu bar", canvas.transform);
            Set(menu, "menuBar", menuBar.transform);
            Set(menu, "menuBarSeparator", UIObject("options menu bar separator", canvas.transform).transform);
            // The back and credits buttons call the menu manager. Their labels are separate texts
            // placed beside them in the menu bar.
            Control<Button>("back", menuBar.transform, menu.OnClickBackButton);
            Control<Button>("credits", menuBar.transform, menu.OnClickCreditsButton);
            Set(handler, "backButtonLabel", Text("back label", menuBar.transform));
            Set(handler, "creditsButtonLabel", Text("credits label", menuBar.transform));

            GameObject region = UIObject("options scrolling region", canvas.transform);
            Set(menu, "scrollingRegion", region.transform);
            // Chain from scroll area to viewport to content. Rows are added to the content's
            // VerticalLayoutGroup, so the order of the calls below is the order of the menu.
            GameObject scrollArea = UIObject("options scroll area", region.transform, typeof(SmartScrollRect));
            Set(menu, "optionsScrollArea", scrollArea.transform);
            SmartScrollRect scrollRect = scrollArea.GetComponent<SmartScrollRect>();
            scrollRect.viewport = (RectTransform)UIObject("options viewport", scrollArea.transform).transform;
            GameObject content = UIObject("options content", scrollRect.viewport, typeof(VerticalLayoutGroup), typeof(CanvasGroup));
            scrollRect.content = (RectTransform)content.transform;
            Set(handler, "optionButtonsCanvasGroup", content.GetComponent<CanvasGroup>());
            Set(handler, "scrollbarCanvasGroup", UIObject("options scrollbar", scrollArea.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>());

            // The setting string is given to both Row and StepArrows and must match the handler's
            // field prefix in both places.
            StepArrows("music", Row("music", content.transform, handler, "musicVolume").text, handler, "musicVolume", handler.OnClickMusicVolumeButton);

            StepArrows("effects", Row("effects", content.transform, handler, "effectsVolume").text, handler, "effectsVolume", handler.OnClickEffectsVolumeButton);

            StepArrows("cellsize", Row("cellsize", content.transform, handler, "maximumCellSize").text, handler, "maximumCellSize", handler.OnClickMaxCellSizeButton);

            (TextMeshProUGUI label, TextMeshProUGUI text) display = Row("display", content.transform, handler, "displayMode");
            // The display toggle is a child of its row's value text, and the handler stores only
            // its GameObject.
            Set(handler, "displayModeButton", Control<FullScreenToggleButton>("display", display.text.transform, handler.OnClickDisplayButton).gameObject);

            (TextMeshProUGUI label, TextMeshProUGUI text) resolution = Row("resolution", content.transform, handler, "resolution");
            // The handler's resolutionButton is the whole row. The two resolution buttons are
            // plain Buttons, so they do not repeat when held.
            Set(handler, "resolutionButton", resolution.text.transform.parent.gameObject);
            Control<Button>("resolution-", resolution.text.transform, () => handler.OnClickResolutionButton(false));
            Control<Button>("resolution+", resolution.text.transform, () => handler.OnClickResolutionButton(true));

            (TextMeshProUGUI label, TextMeshProUGUI text) autoMouse = Row("automouse", content.transform, handler, "autoMouseDrag");
            Set(handler, "autoMouseDragButton", Control<Button>("automouse", autoMouse.text.transform, handler.OnClickAutoMouseDragButton).gameObject);

            // The main theme slot is built first and the alternate slot second; the flag picks
            // "edit" or "altedit" and the argument given to OnClickEditTheme.
            ThemeRow("theme", content.transform, handler, "colorTheme", false, handler.OnClickColorThemeChange);
            GameObject altRow = ThemeRow("alttheme", content.transform, handler, "alternateTheme", true, handler.OnClickAlternateThemeChange);
            Set(handler, "alternateThemeCanvasGroup", altRow.GetComponent<CanvasGroup>());
            // The alternate slot's increase arrow is fetched by the name ThemeRow gave it. A wrong
            // name would make Set store null here.
            Set(handler, "alternateThemeNextButton", Control("alttheme+"));

            // The swap row carries a CanvasGroup so that its visibility can be handled apart from
            // the other rows.
            TextMeshProUGUI swapText = Row("swap", content.transform, handler, "themeSwapInterval", typeof(CanvasGroup)).text;
            Set(handler, "themeSwapIntervalCanvasGroup", swapText.transform.parent.GetComponent<CanvasGroup>());
            Arrow("swap-", swapText.transform, () => handler.OnClickThemeSwapIntervalChange(false), handler.OnEndClickOnPotentialThemeChangingButton);
            Arrow("swap+", swapText.transform, () => handler.OnClickThemeSwapIntervalChange(true), handler.OnEndClickOnPotentialThemeChangingButton);
            // The swap row is the last row added before BuildColorEditor appends the editor to the
            // same content.
            Set(handler, "lastTransformBeforeColorEditor", swapText.transform.parent);

            BuildColorEditor(content.transform, handler, editor);
            ButtonChildColorUpdater colorUpdater = menu.gameObject.AddComponent<ButtonChildColorUpdater>();
            // The two arrays pair by index: edit's CanvasRenderer and Image at 0, and altedit's at
            // 1.
            Set(colorUpdater, "copyColorFrom", new[] { Control("edit").GetComponent<CanvasRenderer>(), Control("altedit").GetComponent<CanvasRenderer>() });
            Set(colorUpdater, "copyColorTo", new Graphic[] { Control("edit").GetComponent<Image>(), Control("altedit").GetComponent<Image>() });
        }

        private void BuildColorEditor(Transform content, OptionButtonsHandler handler, ColorThemeEditor editor)
        {
            // The editor is one more child of the options content, placed after the swap row. It
            // carries a CanvasGroup and a LayoutElement.
            GameObject colorEditor = UIObject("color editor", content, typeof(CanvasGroup), typeof(LayoutElement));
            Set(handler, "colorEditorTransform", colorEditor.transform);
            Set(handler, "colorEditorCanvasGroup", colorEditor.GetComponent<CanvasGroup>());
            OptionsAspectAdapter aspectAdapter = colorEditor.AddComponent<OptionsAspectAdapter>();
            // Numeric settings for the aspect adapter. The landscape anchors span x from 0.45 to
            // 1, and the portrait anchors span 0 to 1.
            Set(aspectAdapter, "colorEditorMinSizeLandscape", 300f);
            Set(aspectAdapter, "colorEditorMinSizePortrait", 520f);
            Set(aspectAdapter, "colorEditorLandscapeAnchorMinX", 0.45f);
            Set(aspectAdapter, "colorEditorLandscapeAnchorMaxX", 1f);
            Set(aspectAdapter, "colorEditorPortraitAnchorMinX", 0f);
            Set(aspectAdapter, "colorEditorPortraitAnchorMaxX", 1f);

            // Two previews are built. "portrait" fills "portraitColorThemePreviewer" and
            // "colorEditorPortraitPreview".
            foreach (string orientation in new[] { "landscape", "portrait" })
            {
                GameObject preview = UIObject(orientation + " preview", colorEditor.transform, typeof(CanvasRenderer), typeof(Image));
                ColorThemePreviewer previewer = preview.AddComponent<ColorThemePreviewer>();
                Set(previewer, "background", preview.GetComponent<Image>());
                // The edges and interfaceIcons fields each receive a one-element array.
                Set(previewer, "edges", new Graphic[] { UIObject("edge", preview.transform, typeof(Image)).GetComponent<Image>() });
                Set(previewer, "previewText", Text(orientation + " preview label", preview.transform));
                Set(previewer, "themeText", Text(orientation + " preview theme", preview.transform));
                Set(previewer, "interfaceIcons", new Graphic[] { UIObject("icon", preview.transform, typeof(Image)).GetComponent<Image>() });
                Set(previewer, "cell", UIObject("cell", preview.transform, typeof(Image)).GetComponent<Image>());
                Set(previewer, "digit", UIObject("digit", preview.transform, typeof(Image)).GetComponent<Image>());
                Set(aspectAdapter, orientation + "ColorThemePreviewer", previewer);
                Set(aspectAdapter, "colorEditor" + char.ToUpper(orientation[0]) + orientation.Substring(1) + "Preview", preview.transform);
            }

            GameObject controlsParent = UIObject("color editor controls", colorEditor.transform);
            GameObject controlsOffset = UIObject("color editor controls offset", controlsParent.transform);
            Set(aspectAdapter, "colorEditorControlsParent", controlsParent.transform);
            Set(aspectAdapter, "colorEditorControlsOffset", controlsOffset.transform);
            // Every editor control below is parented to the offset object, not to the controls
            // parent.
            Transform controls = controlsOffset.transform;

            Set(editor, "colorInEditText", Text("color text", controls));
            Arrow("color-", controls, () => editor.OnClickColorToEditChange(false));
            Arrow("color+", controls, () => editor.OnClickColorToEditChange(true));
            Set(editor, "undoButton", Control<Button>("undo", controls, () => editor.OnClickUndoRedo(false)));
            Set(editor, "redoButton", Control<Button>("redo", controls, () => editor.OnClickUndoRedo(true)));

            HSVPickerColorUpdater picker = controlsOffset.AddComponent<HSVPickerColorUpdater>();
            // Each tuple holds the display name, the editor field prefix, the slider maximum and
            // the change handler; the name and the prefix are the same in every entry.
            foreach ((string name, string field, int max, UnityAction<float> onChanged) in new (string, string, int, UnityAction<float>)[]
            {
                ("hue", "hue", 359, editor.OnHueSliderChanged),
                ("saturation", "saturation", 255, editor.OnSaturationSliderChanged),
                ("brightness", "brightness", 255, editor.OnBrightnessSliderChanged)
            })
            {
                ColorEditorSlider slider = Control<ColorEditorSlider>(name, controls);
                // With whole numbers on and the default minimum of 0, hue takes 0 to 359 and the
                // others 0 to 255.
                slider.wholeNumbers = true;
                slider.maxValue = max;
                slider.onValueChanged.AddListener(onChanged);
                Set(editor, field + "Slider", slider);
                Set(editor, field + "SliderLabel", Text(name + " label", slider.transform));
                TextMeshProUGUI valueText = Text(name + " value", slider.transform);
                // The value text starts at "0", matching the slider's starting value.
                valueText.text = "0";
                Set(editor, field + "SliderValueIndicator", valueText);
                Image background = slider.GetComponent<Image>();
                background.material = unlitMaterial;
                Image knob = UIObject(name + " knob", slider.transform, typeof(Image)).GetComponent<Image>();
                // "brightness" maps to "valueKnob", the only knob field not named after its
                // slider.
                Set(picker, name == "hue" ? "hueKnob" : name == "saturation" ? "saturationKnob" : "valueKnob", knob);
                // Only saturation and brightness give their backgrounds to the picker. Brightness
                // also gets a RawTexcoordAsUV1 pointed at its own rect.
                if (name == "saturation")
                    Set(picker, "saturationBG", background);
                if (name == "brightness")
                {
                    Set(picker, "valueBG", background);
                    RawTexcoordAsUV1 uv = slider.gameObject.AddComponent<RawTexcoordAsUV1>();
                    Set(uv, "rectTransform", slider.transform);
                }
            }

            Set(editor, "presetLabel", Text("preset label", controls));
            Set(editor, "presetText", Text("preset text", controls));
            // The preset arrows are not stored on the editor and can be found only by name.
            Arrow("preset-", controls, () => editor.OnClickPresetChanged(false));
            Arrow("preset+", controls, () => editor.OnClickPresetChanged(true));
            // Each reset button's label is a text placed under the button itself.
            Set(editor, "resetColorLabel", Text("resetcolor label", Control<Button>("resetcolor", controls, editor.OnClickResetColor).transform));
            Set(editor, "resetThemeLabel", Text("resettheme label", Control<Button>("resettheme", controls, editor.OnClickResetTheme).transform));
        }

        private void BuildCreditsUI()
        {
            GameObject canvas = Canvas("credits canvas");
            CreditsScreen credits = Manager<CreditsScreen>();
            // The roller shares the CreditsScreen root object.
            CreditsScreenRoller roller = credits.gameObject.AddComponent<CreditsScreenRoller>();
            Set(credits, "creditsCanvasGameObject", canvas);
            Set(credits, "creditsCanvasGroup", canvas.GetComponent<CanvasGroup>());

            GameObject menuBar = UIObject("credits menu bar", canvas.transform);
            Set(credits, "menuBar", menuBar.transform);
            // The credits back button calls OnClickBackButton with true.
            Button back = Control<Button>("credits-back", menuBar.transform, () => credits.OnClickBackButton(true));
            Set(credits, "backButton", back);
            Set(credits, "backButtonRenderer", back.GetComponent<CanvasRenderer>());
            Set(credits, "backButtonLabel", Text("credits-back label", back.transform));

            GameObject scrolling = UIObject("credits scrolling text area", canvas.transform);
            Set(credits, "scrollingTextArea", scrolling.transform);
            GameObject scrollContent = UIObject("credits scroll content", scrolling.transform, typeof(CanvasGroup));
            // The roll text is a child of the scroll content, so it scrolls and fades with that
            // content's CanvasGroup.
            Text("credits roll", scrollContent.transform).text = "Cardinal Chains" + Environment.NewLine + "Thanks to everyone who made it";
            Set(roller, "scrollContentViewport", scrolling.transform);
            Set(roller, "scrollContentParent", scrollContent.transform);
            Set(roller, "scrollContentCanvasGroup", scrollContent.GetComponent<CanvasGroup>());
            // A fixed content height given as a number, not measured from the text.
            Set(roller, "scrollContentHeight", 600f);

            GameObject fixedArea = UIObject("credits fixed text area", canvas.transform);
            Set(credits, "fixedTextArea", fixedArea.transform);
            TextMeshProUGUI thankYou = Text("thank you", fixedArea.transform);
            // The CanvasGroup is added first so the GetComponent call two lines below finds it.
            thankYou.gameObject.AddComponent<CanvasGroup>();
            Set(credits, "thankYouText", thankYou);
            Set(roller, "thankYouTextCanvasGroup", thankYou.GetComponent<CanvasGroup>());
            TextMeshProUGUI copyright = Text("copyright", fixedArea.transform);
            copyright.text = "(c) Cardinal Chains";
            // AddComponent returns the new group directly, so no separate lookup is needed.
            Set(roller, "copyrightCanvasGroup", copyright.gameObject.AddComponent<CanvasGroup>());
        }

        private void BuildDemoUI()
        {
            GameObject canvas = Canvas("demo canvas");
            // DemoScreen sits on its canvas, which is the topmost canvas.
            DemoScreen demo = canvas.AddComponent<DemoScreen>();
            Set(demo, "demoScreenCanvasGroup", canvas.GetComponent<CanvasGroup>());
            Set(demo, "text", Text("demo text", canvas.transform));
        }

        // ------------------------------ wiring ------------------------------

        private IEnumerable<Component> AllComponents()
        {
            // includeInactive is true, so inactive objects count too. The result holds every
            // component type, Transforms included.
            return roots.SelectMany(root => root.GetComponentsInChildren<Component>(true));
        }

        private T FindOne<T>() where T : Component
        {
            // Single throws InvalidOperationException when there is no match or more than one.
            return AllComponents().OfType<T>().Single();
        }

        // a serialized field left empty points at the one object of its type in the scene, like the scene file does
        private void WireByType()
        {
            // The list is built once, without the overlay camera. Candidates come from all
            // components, not only MonoBehaviours, so a Camera or an AudioSource can be a target.
            List<Component> all = AllComponents().Where(c => c != overlayCamera).ToList();
            // Only MonoBehaviours have their fields filled.
            foreach (Component component in all.Where(c => c is MonoBehaviour))
            {
                foreach (FieldInfo field in SerializedFields(component.GetType()))
                {
                    // Skips fields not typed as a Component (GameObject and array fields included)
                    // and fields that already hold one, so values written through Set are never
                    // overwritten.
                    if (!typeof(Component).IsAssignableFrom(field.FieldType) || field.GetValue(component) as Component != null)
                        continue;
                    // IsInstanceOfType also matches subclasses. A field typed Selectable therefore
                    // sees every control and, with more than one match, stays empty.
                    List<Component> candidates = all.Where(field.FieldType.IsInstanceOfType).ToList();
                    if (candidates.Count == 1)
                        field.SetValue(component, candidates[0]);
                }
            }
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Walks from the concrete type up to, but not including, MonoBehaviour. DeclaredOnly
            // lists each field once, at the level that declares it.
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // A field qualifies when it is public or carries SerializeField.
                    if (field.IsDefined(typeof(SerializeField)) || field.IsPublic)
                        yield return field;
                }
            }
        }

        // sets a serialized field, as the scene file would
        public static void Set(object target, string fieldName, object value)
        {
            // The search starts at the concrete type, so when a subclass and a base class both
            // declare the name, the subclass field is set.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    // SetValue throws ArgumentException when the value does not fit the field's
                    // type.
                    field.SetValue(target, value);
                    return;
                }
            }
            // An unknown name throws, so a renamed field in the game code makes construction fail
            // here.
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }

        // reads a field of the game's objects that the screen would show
        public static T Get<T>(object target, string fieldName)
        {
            // Uses the same lookup as Set, starting at the concrete type.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }
    }
}
