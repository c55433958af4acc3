// The console player: a stand-in for the engine's host and the game's scene (scenes are not written). It
// builds in code the scene that the game's scene would hold, with blank placeholder sprites, runs the frame
// loop at 60 frames a second, turns typed commands into input and prints what a player would see, read from
// the scene's own objects.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Player
{
    private const float FrameSeconds = 1f / 60f;

    public const string Usage =
        "Commands: continue | click COL ROW | wait SECONDS | screen WIDTH HEIGHT | dropdown A B | digits TEXT | phone TEXT\n" +
        "Grid: S shale, D sandstone, G granite, O oxygen, W water, lowercase cracked (x: granite cracked twice), . empty\n";

    public readonly MainController main;
    public readonly GridController grid;
    public readonly GameTimer timer;
    private readonly Camera camera;
    private readonly TMP_Dropdown dropdownWithoutPlaceholder;
    private readonly TMP_Dropdown dropdownWithPlaceholder;
    private readonly Button dropdownButton;
    private readonly TextMeshProUGUI dropdownText;
    private readonly TMP_InputValidator digitValidator = new TMP_DigitValidator();
    private readonly TMP_InputValidator phoneValidator = new TMP_PhoneNumberValidator();

    public Player()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();

        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.transform.position = new Vector3(3f, -8f, -10f);
        camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 9f;
        cameraObject.AddComponent<AspectRatioEnforcer>();
        new GameObject("ScreenSetup").AddComponent<ScreenSetup>();

        // In a loaded scene the engine sets serialized fields before Awake runs. Here AddComponent
        // runs Awake on this active object at once, before any of the fields below are set. Start
        // runs only in the frame run at the end of this constructor.
        main = new GameObject("MainController").AddComponent<MainController>();
        main.sfxCut = Sound("Pickaxe");
        main.sfxRock = Sound("Rock");
        main.harryRender = Hero("Harry", main.texHarryIdle = new Sprite("harry idle"));
        main.tomRender = Hero("Tom", main.texTomLie = new Sprite("tom lying"));
        main.texHarrySwing = new Sprite("harry swing");
        main.texTomStirred = new Sprite("tom stirred");
        main.texTomUp = new Sprite("tom up");
        main.texTomSwing = new Sprite("tom swing");

        // The rock-block prefab: an object of the live scene here, outside the grid and never drawn in it.
        GameObject prefab = new GameObject("RockBlock");
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<RockBlock>();
        grid = new GameObject("Grid").AddComponent<GridController>();
        grid.rockBlockPrefab = prefab;
        grid.spriteSoft = new Sprite("S");
        grid.spriteMedium = new Sprite("D");
        grid.spriteHard = new Sprite("G");
        grid.spriteOxygen = new Sprite("O");
        grid.spriteWater = new Sprite("W");
        grid.textureMediumBreak01 = grid.textureMediumBreak02 = new Sprite("d");
        grid.textureHardBreak01 = new Sprite("g");
        grid.textureHardBreak02 = new Sprite("x");
        foreach (string frame in new[] { "1", "2", "3" })
        {
            grid.softBreakPaths.Add(new Sprite("shale shatter " + frame));
            grid.mediumBreakPaths.Add(new Sprite("sandstone shatter " + frame));
            grid.hardBreakPaths.Add(new Sprite("granite shatter " + frame));
        }

        timer = new GameObject("GameTimer").AddComponent<GameTimer>();
        timer.sfxFall = Sound("Rockfall");
        main.gridController = grid;
        main.gameTimer = timer;

        main.labelLevelName = Label("LevelName");
        main.labelTimer = Label("Timer");
        main.labelHarryAchievement = Label("HarryAchievement");
        main.labelTomAchievement = Label("TomAchievement");
        main.textClearedShale = Label("ClearedShale");
        main.textClearedSandstone = Label("ClearedSandstone");
        main.textClearedGranite = Label("ClearedGranite");
        main.textClearedOxygen = Label("ClearedOxygen");
        main.textClearedWater = Label("ClearedWater");
        main.harryO2Slider = new GameObject("HarryO2").AddComponent<Slider>();
        main.harryWaterSlider = new GameObject("HarryWater").AddComponent<Slider>();
        main.tomO2Slider = new GameObject("TomO2").AddComponent<Slider>();
        main.tomWaterSlider = new GameObject("TomWater").AddComponent<Slider>();

        main.levelPanelUI = new GameObject("LevelPanel");
        main.panelTitleText = Label("Title", main.levelPanelUI);
        main.panelContinueButton = new GameObject("Continue").AddComponent<Button>();
        main.panelContinueButton.transform.parent = main.levelPanelUI.transform;

        DropdownSample sample = new GameObject("DropdownSample").AddComponent<DropdownSample>();
        Wire(sample, "text", dropdownText = Label("SelectedValues"));
        Wire(sample, "dropdownWithoutPlaceholder", dropdownWithoutPlaceholder = new GameObject("Dropdown").AddComponent<TMP_Dropdown>());
        Wire(sample, "dropdownWithPlaceholder", dropdownWithPlaceholder = new GameObject("DropdownWithPlaceholder").AddComponent<TMP_Dropdown>());
        dropdownButton = new GameObject("Button").AddComponent<Button>();
        dropdownButton.onClick.AddListener(sample.OnButtonClick);

        Engine.RunFrame(FrameSeconds);
    }

    public static void Main()
    {
        Player player = new Player();
        Console.Write(Usage + player.Describe());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(player.Run(line));
        }
    }

    /// <summary>
    /// Runs one typed command and returns what the screen shows after it.
    /// </summary>
    public string Run(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int[] numbers = words.Skip(1).Select(w => int.TryParse(w, out int n) ? n : int.MinValue).ToArray();
        switch (words.FirstOrDefault())
        {
            case null:
                return "";
            case "continue":
                if (!main.panelContinueButton.gameObject.activeInHierarchy) return "No Continue button shows.\n";
                main.panelContinueButton.onClick.Invoke();
                Engine.RunFrame(FrameSeconds);
                break;
            case "click" when numbers.Length == 2 && numbers.All(n => n != int.MinValue):
                Vector3 cell = new Vector3((numbers[0] + 0.5f) * grid.tileSize, -(numbers[1] + 0.5f) * grid.tileSize, 0f);
                Input.mousePosition = camera.WorldToScreenPoint(grid.transform.position + cell);
                Input.mouseButtonDown = true;
                Engine.RunFrame(FrameSeconds);
                break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], out float seconds) && seconds >= 0f:
                for (int frame = 0; frame < Math.Round(seconds / FrameSeconds); frame++) Engine.RunFrame(FrameSeconds);
                break;
            case "screen" when numbers.Length == 2 && numbers.All(n => n > 0):
                Screen.width = numbers[0];
                Screen.height = numbers[1];
                Engine.RunFrame(FrameSeconds);
                break;
            case "dropdown" when numbers.Length == 2 && numbers.All(n => n != int.MinValue):
                dropdownWithoutPlaceholder.value = numbers[0];
                dropdownWithPlaceholder.value = numbers[1];
                dropdownButton.onClick.Invoke();
                return dropdownText.text + "\n";
            case "digits":
                return Type(digitValidator, string.Join(" ", words.Skip(1)));
            case "phone":
                return Type(phoneValidator, string.Join(" ", words.Skip(1)));
            default:
                return Usage;
        }
        return $"-- after: {command.Trim()}\n" + Describe();
    }

    public string Describe()
    {
        StringBuilder screen = new StringBuilder();
        string continueShows = main.panelContinueButton.gameObject.activeSelf ? " [Continue]" : "";
        screen.AppendLine(main.levelPanelUI.activeSelf ? $"Panel: {Flat(main.panelTitleText)}{continueShows}" : "Panel: hidden");
        screen.AppendLine($"Level: {Flat(main.labelLevelName)}");
        screen.AppendLine($"Timer: {Flat(main.labelTimer)} ({ColorName(main.labelTimer.color)})");
        screen.AppendLine($"{Flat(main.labelHarryAchievement)} | {Flat(main.labelTomAchievement)}");
        screen.AppendLine("Cleared: " + string.Join(" | ", new[] { main.textClearedShale, main.textClearedSandstone,
            main.textClearedGranite, main.textClearedOxygen, main.textClearedWater }.Select(Flat)));
        screen.AppendLine($"Bars: Harry air {main.harryO2Slider.value} water {main.harryWaterSlider.value} | " +
            $"Tom air {main.tomO2Slider.value} water {main.tomWaterSlider.value}");
        screen.AppendLine($"Heroes: Harry {main.harryRender.sprite.name} | Tom {main.tomRender.sprite.name}");
        Rect view = camera.rect;
        screen.AppendLine($"Screen: {Screen.width}x{Screen.height} | camera rect x {view.x:0.000} y {view.y:0.000} " +
            $"w {view.width:0.000} h {view.height:0.000} | camera at {camera.transform.position}");
        int effects = Engine.objects.Count(o => o.name == "ExplosionFX");
        screen.AppendLine($"Time scale: {Time.timeScale} | break effects: {effects}");
        screen.AppendLine("   012345");
        for (int row = 0; row < GridController.HEIGHT; row++)
        {
            screen.Append($"{row,2} ");
            for (int col = 0; col < GridController.WIDTH; col++)
            {
                GameObject block = grid.GetBlock(col, row);
                screen.Append(block == null ? "." : block.GetComponent<SpriteRenderer>().sprite.name);
            }
            screen.AppendLine();
        }
        return screen.ToString();
    }

    /// <summary>
    /// Types the text into an empty field one character at a time, as the input field hands each to its validator.
    /// </summary>
    private static string Type(TMP_InputValidator validator, string typed)
    {
        string text = "";
        int caret = 0;
        foreach (char ch in typed) validator.Validate(ref text, ref caret, ch);
        return $"Field: \"{text}\" | caret {caret}\n";
    }

    // Sets a serialized private field, as loading the scene would.
    private static void Wire(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);

    private static string Flat(TextMeshProUGUI label) => label.text.Replace('\n', ' ');

    private static string ColorName(Color color)
    {
        if (color.r == 1f && color.g == 1f && color.b == 0f) return "yellow";
        if (color.r == 1f && color.g == 0f && color.b == 0f) return "red";
        if (color.r == 1f && color.g == 1f && color.b == 1f) return "white";
        return $"red {color.r:0.00} green {color.g:0.00} blue {color.b:0.00}";
    }

    private static AudioSource Sound(string name) => new GameObject(name).AddComponent<AudioSource>();

    private static SpriteRenderer Hero(string name, Sprite sprite)
    {
        SpriteRenderer render = new GameObject(name).AddComponent<SpriteRenderer>();
        render.sprite = sprite;
        return render;
    }

    private static TextMeshProUGUI Label(string name, GameObject parent = null)
    {
        TextMeshProUGUI label = new GameObject(name).AddComponent<TextMeshProUGUI>();
        label.transform.parent = parent?.transform;
        return label;
    }
}
