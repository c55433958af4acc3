/*
 * Runs a two-character mining game. Mouse clicks are mapped to grid cells, the clicked rock is
 * damaged through GridController and RockBlock, and scores, per-type counts and the per-level
 * destroyed total are updated. Breaking oxygen and water blocks fills Tom's meters, which wakes
 * Tom in two stages and hands him control; Tom's breaks can chain to nearby blocks of the same
 * type. A fixed six-entry level list sets GameTimer's timer and bonus chance. Each level load
 * pauses time and shows a panel whose continue button rebuilds the grid and resumes play.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class MainController : MonoBehaviour
{
    [Header("Ссылки на контроллеры")]
    public GridController gridController;
    public GameTimer gameTimer;

    [Header("Звуковые эффекты")]
    public AudioSource sfxCut;
    public AudioSource sfxRock;

    [Header("Параметры выживания и ресурсов")]
    public string currentCharacter = "harry"; // "harry" or "tom"
    /// <summary>
    /// Starts full, drops by 5 on each Harry click with a floor of 0, and is shown on
    /// harryWaterSlider every frame.
    /// </summary>
    public float harryWater = 100f;
    public float harryO2 = 100f;

    [Header("Ссылки на Спрайты Героев")]
    public SpriteRenderer harryRender;
    public SpriteRenderer tomRender;

    [Header("Текстуры Гарри и Тома")]
    public Sprite texHarryIdle;
    public Sprite texHarrySwing;
    public Sprite texTomLie;
    public Sprite texTomStirred;
    public Sprite texTomUp;
    public Sprite texTomSwing;

    /// <summary>
    /// Moved forward only by AddResourceToTom and set back to 0 by SwitchToHarry; reaching 2 also
    /// hands control to Tom.
    /// </summary>
    public int tomEvolutionStage = 0; // 0 - lying, 1 - stirred, 2 - up
    public int harryScore = 0;
    public int tomScore = 0;
    /// <summary>
    /// Both of Tom's meters start empty, gain 30 per resource block with a cap of 100, and Tom's
    /// water drops by 15 on each of his clicks.
    /// </summary>
    public float tomWater = 0f;
    public float tomO2 = 0f;
    /// <summary>
    /// Reset by LoadLevelParameters and compared with the level's targetBlocks in
    /// CheckLevelVictory; chain-reaction kills count too.
    /// </summary>
    public int totalDestroyedThisLevel = 0;

    [Header("СИСТЕМА УРОВНЕЙ И МЕТАПРОГРЕССИЯ (Last Air)")]
    public int currentLevel = 1;
    /// <summary>
    /// Rebuilt in Awake by InitLevelsConfig, so any entries set in the inspector are discarded.
    /// </summary>
    public List<LevelData> levelsConfig = new List<LevelData>();

    [Header("СВЯЗИ С ИНТЕРФЕЙСОМ (Unity UI Canvas)")]
    public TextMeshProUGUI labelTimer;
    public TextMeshProUGUI labelHarryAchievement;
    public TextMeshProUGUI labelTomAchievement;
    public TextMeshProUGUI labelLevelName;

    [Header("Боковая статистика справа (Очищено пород)")]
    public TextMeshProUGUI textClearedShale;
    public TextMeshProUGUI textClearedSandstone;
    public TextMeshProUGUI textClearedGranite;
    public TextMeshProUGUI textClearedOxygen;
    public TextMeshProUGUI textClearedWater;

    /// <summary>
    /// These per-type counters are not reset by LoadLevelParameters, so they keep accumulating
    /// across levels.
    /// </summary>
    private int statShale = 0;
    private int statSandstone = 0;
    private int statGranite = 0;
    private int statOxygen = 0;
    private int statWater = 0;

    [Header("Ссылки на интерфейсные Slider-бары")]
    public Slider harryO2Slider;
    public Slider harryWaterSlider;
    public Slider tomO2Slider;
    public Slider tomWaterSlider;

    [Header("Панель перехода между уровнями (LevelPanel)")]
    public GameObject levelPanelUI;
    public TextMeshProUGUI panelTitleText;
    public Button panelContinueButton;

    [Header("Сочная тряска экрана")]
    private Camera mainCamera;
    /// <summary>
    /// The camera's rest position; shake offsets are always added to this and not to the current
    /// position.
    /// </summary>
    private Vector3 cameraOriginalPos;
    /// <summary>
    /// shakeIntensity is the largest random offset per axis in world units, and shakeFade sets how
    /// fast it decays.
    /// </summary>
    private float shakeIntensity = 0f;
    private float shakeFade = 5f;

    /// <summary>
    /// Runs before Start, so the level list exists by the time Start loads the first level.
    /// </summary>
    void Awake()
    {
        mainCamera = Camera.main;
        if (mainCamera != null)
        {
            cameraOriginalPos = mainCamera.transform.position;
        }

        InitLevelsConfig();
    }

    void Start()
    {
        if (panelContinueButton != null)
        {
            panelContinueButton.onClick.AddListener(OnContinuePressed);
        }

        // The first level load shows the panel and pauses time, so play begins only after continue
        // is pressed.
        LoadLevelParameters(currentLevel);
    }

    /// <summary>
    /// Timers shrink from 8 to 4, targets grow from 60 to 550 and bonus chance falls from 0.08 to
    /// 0.02; the sixth entry is treated as the final level in CheckLevelVictory.
    /// </summary>
    void InitLevelsConfig()
    {
        levelsConfig.Clear();
        levelsConfig.Add(new LevelData { name = "Sector 1: The Collapsed Shaft", timer = 8f, targetBlocks = 60, bonusChance = 0.08f });
        levelsConfig.Add(new LevelData { name = "The Suffocating Pockets", timer = 7f, targetBlocks = 120, bonusChance = 0.06f });
        levelsConfig.Add(new LevelData { name = "The Deep Dust Veins", timer = 6f, targetBlocks = 200, bonusChance = 0.05f });
        levelsConfig.Add(new LevelData { name = "The Crushing Depths", timer = 5f, targetBlocks = 280, bonusChance = 0.04f });
        levelsConfig.Add(new LevelData { name = "The Toxic Abyss", timer = 4.5f, targetBlocks = 400, bonusChance = 0.03f });
        levelsConfig.Add(new LevelData { name = "The Final Pocket: No Air Left", timer = 4f, targetBlocks = 550, bonusChance = 0.02f });
    }

    /// <summary>
    /// Out-of-range level numbers are ignored; for example, 7 gives index 6, which is not below
    /// Count 6, so the method returns. The grid is not rebuilt here, only when OnContinuePressed
    /// runs.
    /// </summary>
    public void LoadLevelParameters(int lvlIndex)
    {
        int index = lvlIndex - 1;
        if (index < 0 || index >= levelsConfig.Count) return;

        LevelData config = levelsConfig[index];
        totalDestroyedThisLevel = 0;

        if (gameTimer != null)
        {
            gameTimer.SetLevelConfig(config.timer, config.bonusChance);
        }

        if (labelLevelName != null) labelLevelName.text = config.name;

        // Показываем окно перехода между уровнями
        if (levelPanelUI != null)
        {
            levelPanelUI.SetActive(true);
            if (panelTitleText != null) panelTitleText.text = config.name;
            if (panelContinueButton != null) panelContinueButton.gameObject.SetActive(true);
        }

        // A timeScale of zero makes Update skip input until OnContinuePressed sets it back to 1.
        Time.timeScale = 0f;
        UpdateUIDisplays();
    }

    void Update()
    {
        // Сочная тряска экрана
        if (shakeIntensity > 0f)
        {
            // Unscaled time keeps the shake fading while the game is paused. At 60 fps the lerp
            // factor is about 5 × 0.0167 ≈ 0.083, so an intensity of 0.14 drops to about 0.128 on
            // the next frame.
            shakeIntensity = Mathf.Lerp(shakeIntensity, 0f, shakeFade * Time.unscaledDeltaTime);
            float offsetX = Random.Range(-shakeIntensity, shakeIntensity);
            float offsetY = Random.Range(-shakeIntensity, shakeIntensity);
            if (mainCamera != null)
            {
                mainCamera.transform.position = cameraOriginalPos + new Vector3(offsetX, offsetY, 0f);
            }
        }
        else if (mainCamera != null && mainCamera.transform.position != cameraOriginalPos)
        {
            mainCamera.transform.position = cameraOriginalPos;
        }

        // Обновление текста таймера с красным пульсингом
        if (Time.timeScale > 0f && gameTimer != null && labelTimer != null)
        {
            // Rounding up means 3.2 s shows 4 and stays yellow, while 2.9 s shows 3 and starts
            // pulsing, so the pulse begins once timeLeft is at or below 3.
            int secondsLeft = Mathf.CeilToInt(gameTimer.timeLeft);
            labelTimer.text = string.Format("CAVE-IN\nIN\n{0} SEC", secondsLeft);
            if (secondsLeft < 4)
            {
                // Maps a sine at 15 rad/s into the range 0 to 1, giving a yellow-to-red cycle of
                // about 0.42 s.
                float t = (Mathf.Sin(Time.time * 15f) + 1f) / 2f;
                labelTimer.color = Color.Lerp(Color.yellow, Color.red, t);
            }
            else
            {
                labelTimer.color = Color.yellow;
            }
        }

        // Sliders refresh even while paused, before the pause check below.
        UpdateSliders();

        // Блокируем клики, когда игра на паузе (Time.timeScale == 0)
        if (Time.timeScale == 0f) return;

        // Блокируем ввод во время пошагового сдвига камней вниз
        if (gameTimer != null && gameTimer.isTimerStepping) return;

        if (Input.GetMouseButtonDown(0))
        {
            HandleMouseClick();
        }
    }

    private void UpdateSliders()
    {
        if (harryO2Slider != null) harryO2Slider.value = harryO2;
        if (harryWaterSlider != null) harryWaterSlider.value = harryWater;
        if (tomO2Slider != null) tomO2Slider.value = tomO2;
        if (tomWaterSlider != null) tomWaterSlider.value = tomWater;
    }

    /// <summary>
    /// Converts the click into grid-local space and divides by tileSize. y is negated because rows
    /// count downward from the grid origin; with tileSize 1, the local point (2.5, -3.2) becomes
    /// cell (2, 3).
    /// </summary>
    private void HandleMouseClick()
    {
        Vector3 mousePos = Input.mousePosition;
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(mousePos);
        Vector3 localPos = gridController.transform.InverseTransformPoint(worldPos);

        int x = Mathf.FloorToInt(localPos.x / gridController.tileSize);
        int y = Mathf.FloorToInt(-localPos.y / gridController.tileSize);

        if (gridController.IsValidCell(x, y))
        {
            GameObject block = gridController.GetBlock(x, y);
            // Only cells that hold a block and that GridController reports as clickable are acted
            // on.
            if (block != null && gridController.IsClickableBlock(x, y))
            {
                HandlePlayerClickOnBlock(x, y, block);
            }
        }
    }

    /// <summary>
    /// Sprite, sound, water cost and shake apply on every click, even when the block survives the
    /// hit.
    /// </summary>
    private void HandlePlayerClickOnBlock(int x, int y, GameObject block)
    {
        RockBlock blockScript = block.GetComponent<RockBlock>();
        if (blockScript == null) return;

        // The type is read up front, before DestroyBlock removes the block further down.
        string blockType = blockScript.type;

        if (currentCharacter == "harry")
        {
            if (harryRender != null && texHarrySwing != null)
            {
                harryRender.sprite = texHarrySwing;
            }
            StartCoroutine(ResetHarryAnimation());

            if (sfxCut != null) sfxCut.Play();

            harryWater = Mathf.Max(0, harryWater - 5);
            StartScreenShake(0.06f);
        }
        else
        {
            if (tomRender != null && texTomSwing != null)
            {
                tomRender.sprite = texTomSwing;
            }
            StartCoroutine(ResetTomAnimation());

            if (sfxRock != null) sfxRock.Play();

            tomWater = Mathf.Max(0, tomWater - 15);
            StartScreenShake(0.14f);
        }

        // TakeDamage reports whether this hit broke the block; only a break counts toward scores
        // and stats.
        bool destroyed = blockScript.TakeDamage(currentCharacter, gridController);
        if (destroyed)
        {
            if (currentCharacter == "harry") harryScore += 1;
            else tomScore += 1;

            totalDestroyedThisLevel += 1;

            if (blockType == "soft") statShale += 1;
            else if (blockType == "medium") statSandstone += 1;
            else if (blockType == "hard") statGranite += 1;
            else if (blockType == "oxygen")
            {
                statOxygen += 1;
                AddResourceToTom("o2");
            }
            else if (blockType == "water")
            {
                statWater += 1;
                AddResourceToTom("water");
            }

            gridController.DestroyBlock(x, y);

            // Only Tom's breaks chain: medium rocks clear matching blocks in a 3×3 square around
            // the cell, and soft rocks clear them in a 5×5 square.
            if (currentCharacter == "tom")
            {
                if (blockType == "medium")
                    TriggerChainReaction(x, y, "medium", 1);
                else if (blockType == "soft")
                    TriggerChainReaction(x, y, "soft", 2);
            }

            UpdateUIDisplays();
            // May advance the level, which pauses time and shows the panel again.
            CheckLevelVictory();
        }
    }

    public void UpdateUIDisplays()
    {
        if (labelHarryAchievement != null)
            labelHarryAchievement.text = string.Format("{0}-rated Cavern Excavator", harryScore);

        if (labelTomAchievement != null)
            labelTomAchievement.text = string.Format("{0}-rated Heavy Breaker", tomScore);

        if (textClearedShale != null) textClearedShale.text = string.Format("SHALE\n{0}", statShale);
        if (textClearedSandstone != null) textClearedSandstone.text = string.Format("SANDSTONE\n{0}", statSandstone);
        if (textClearedGranite != null) textClearedGranite.text = string.Format("GRANITE\n{0}", statGranite);
        if (textClearedOxygen != null) textClearedOxygen.text = string.Format("OXYGEN\n{0}", statOxygen);
        if (textClearedWater != null) textClearedWater.text = string.Format("WATER\n{0}", statWater);
    }

    /// <summary>
    /// On the sixth level, reaching the target shows the ending text and hides the continue button,
    /// so time stays frozen. On earlier levels it advances; for example, the 60th block on level 1
    /// loads level 2.
    /// </summary>
    public void CheckLevelVictory()
    {
        int index = currentLevel - 1;
        if (index < 0 || index >= levelsConfig.Count) return;

        LevelData config = levelsConfig[index];

        if (totalDestroyedThisLevel >= config.targetBlocks)
        {
            if (currentLevel == 6)
            {
                Time.timeScale = 0f;
                if (levelPanelUI != null)
                {
                    levelPanelUI.SetActive(true);
                    if (panelTitleText != null)
                        panelTitleText.text = "BROKEN THROUGH TO THE SURFACE!\n\nThey survived the collapse.";
                    if (panelContinueButton != null)
                        panelContinueButton.gameObject.SetActive(false);
                }
            }
            else
            {
                currentLevel++;
                LoadLevelParameters(currentLevel);
            }
        }
    }

    public void OnContinuePressed()
    {
        if (levelPanelUI != null)
        {
            levelPanelUI.SetActive(false);
        }

        if (gridController != null)
        {
            // The grid is initialised before blocks are spawned into it, and only then is time
            // resumed.
            gridController.InitGrid();
            gridController.SpawnInitialBlocks();
        }

        Time.timeScale = 1f;
        UpdateUIDisplays();
    }

    /// <summary>
    /// Overwrites instead of adding, so a 0.06 shake during a 0.18 shake drops it to 0.06.
    /// </summary>
    public void StartScreenShake(float intensity)
    {
        shakeIntensity = intensity;
    }

    /// <summary>
    /// A single call moves at most one stage because of the else-if. For example, one oxygen block
    /// gives O2 30 and stage 1; a later water block gives water 30, both meters reach 30, stage 2
    /// follows and Tom takes control.
    /// </summary>
    public void AddResourceToTom(string resourceType)
    {
        if (resourceType == "o2") tomO2 = Mathf.Min(100f, tomO2 + 30f);
        else tomWater = Mathf.Min(100f, tomWater + 30f);

        if (tomEvolutionStage == 0 && (tomO2 >= 30 || tomWater >= 30))
        {
            tomEvolutionStage = 1;
            if (tomRender != null && texTomStirred != null) tomRender.sprite = texTomStirred;
        }
        else if (tomEvolutionStage == 1 && tomO2 >= 30 && tomWater >= 30)
        {
            tomEvolutionStage = 2;
            currentCharacter = "tom";
            if (tomRender != null && texTomUp != null) tomRender.sprite = texTomUp;
            if (harryRender != null && texHarryIdle != null) harryRender.sprite = texHarryIdle;
        }
    }

    /// <summary>
    /// Tom's meters are kept, so the next resource block puts him back at stage 1 right away if
    /// either meter is still at least 30.
    /// </summary>
    public void SwitchToHarry()
    {
        currentCharacter = "harry";
        tomEvolutionStage = 0;
        if (tomRender != null && texTomLie != null)
        {
            tomRender.sprite = texTomLie;
        }
    }

    /// <summary>
    /// Scans a (2·maxDist+1)² square, which is 24 neighbours for maxDist 2, skipping the centre and
    /// invalid cells. Matching blocks are removed directly without TakeDamage, per-type stats or
    /// resource gains, and each one counts for Tom and for the level.
    /// </summary>
    public void TriggerChainReaction(int centerX, int centerY, string targetType, int maxDist)
    {
        for (int dx = centerX - maxDist; dx <= centerX + maxDist; dx++)
        {
            for (int dy = centerY - maxDist; dy <= centerY + maxDist; dy++)
            {
                if (dx == centerX && dy == centerY) continue;
                if (gridController.IsValidCell(dx, dy))
                {
                    GameObject block = gridController.GetBlock(dx, dy);
                    if (block != null)
                    {
                        RockBlock b = block.GetComponent<RockBlock>();
                        if (b != null && b.type == targetType)
                        {
                            gridController.DestroyBlock(dx, dy);
                            tomScore += 1;
                            totalDestroyedThisLevel += 1;
                            if (sfxRock != null) sfxRock.Play();
                            StartScreenShake(0.18f);
                        }
                    }
                }
            }
        }
        CheckLevelVictory();
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so if time is paused the reset waits until play resumes.
    /// </summary>
    private IEnumerator ResetHarryAnimation()
    {
        yield return new WaitForSeconds(0.3f);
        if (harryRender != null && texHarryIdle != null)
        {
            harryRender.sprite = texHarryIdle;
        }
    }

    /// <summary>
    /// Picks Tom's sprite from his state when the delay ends, since a resource block may have
    /// changed his stage or control during it.
    /// </summary>
    private IEnumerator ResetTomAnimation()
    {
        yield return new WaitForSeconds(0.3f);
        if (currentCharacter == "tom")
        {
            if (tomRender != null && texTomUp != null) tomRender.sprite = texTomUp;
        }
        else
        {
            if (tomEvolutionStage == 1)
            {
                if (tomRender != null && texTomStirred != null) tomRender.sprite = texTomStirred;
            }
            else
            {
                if (tomRender != null && texTomLie != null) tomRender.sprite = texTomLie;
            }
        }
    }
}
