/*
 * Runs the periodic rock collapse. Update counts timeLeft down by scaled time, and at zero it
 * resets the countdown and calls TriggerTimeout. TriggerTimeout drains the active miner's oxygen,
 * shifts the grid blocks one row down, works out how many new blocks each column needs and starts
 * SpawnNewBlocksWithDelay. That coroutine waits one second, fills each column from its topmost
 * free cell, may turn a spawn into an alternating water or oxygen bonus, and finally clears
 * isTimerStepping. While that flag is set the countdown stops, so two collapses cannot overlap.
 * SetLevelConfig replaces the period and bonus chance and restarts the countdown.
 */
using System.Collections;
using UnityEngine;

public class GameTimer : MonoBehaviour
{
    [Header("Настройки времени")]
    public float timeMultiplier = 1f;
    public float timeLeft = 15f; // Будет перезаписано конфигом уровня

    private float currentMaxTime = 15f; // Сама занесет из конфига
    private float currentBonusChance = 0.10f; // Сам занесет из конфига

    private MainController main;

    [Header("Звук обрушения завала")]
    public AudioSource sfxFall;

    /// <summary>
    /// Set from TriggerTimeout until the delayed spawn has finished.
    /// </summary>
    public bool isTimerStepping = false;

    void Awake()
    {
        main = FindObjectOfType<MainController>();
    }

    void Start()
    {
        StartCoroutine(GameTimeLoop());
    }

    void Update()
    {
        if (isTimerStepping || Time.timeScale == 0f || main == null) return;
        // With timeMultiplier 2 and a 15 second period, a collapse comes every 7.5 seconds.
        timeLeft -= Time.deltaTime * timeMultiplier;
        if (timeLeft <= 0f)
        {
            // The countdown is reset before the collapse so the next period starts at once, and
            // any overshoot below zero is discarded.
            timeLeft = currentMaxTime;
            TriggerTimeout();
        }
    }

    private IEnumerator GameTimeLoop()
    {
        while (true)
        {
            yield return null;
        }
    }

    private void TriggerTimeout()
    {
        if (main == null || main.gridController == null) return;

        isTimerStepping = true;

        // --- СПИСЫВАЕМ КИСЛОРОД ИЗ-ПОД КИРКИ ---
        if (main.currentCharacter == "tom")
        {
            // Tom loses 15 air per collapse, while Harry loses 5.
            main.tomO2 -= 15f;
            // Tom is handed off once his air is near zero; 0.01 absorbs float drift.
            if (main.tomO2 <= 0.01f)
            {
                main.SwitchToHarry();
            }
        }
        else
        {
            main.harryO2 -= 5f;

            // If Harry runs out of either air or water, the game-over check runs, and that check
            // also needs Tom's resources to be spent.
            if (main.harryO2 <= 0.01f || main.harryWater <= 0.01f)
            {
                CheckGameOver();
            }
        }
        // Проверяем итоговый баланс горняка в консоли
        print($"Тик таймера! Воздух Гарри: {main.harryO2}, Воздух Тома: {main.tomO2}");

        // --- ГРАВИТАЦИЯ БЛОКОВ (СДВИГ ВНИЗ) ---
        int width = GridController.WIDTH;
        int height = GridController.HEIGHT;
        int[] spawnCounts = new int[width];

        for (int x = 0; x < width; x++)
        {
            // Walking y from HEIGHT-2 toward 0 moves the lower rows first, so a block is shifted
            // only once per tick.
            for (int y = height - 2; y >= 0; y--)
            {
                GameObject blockUp = main.gridController.GetBlock(x, y);
                if (blockUp != null)
                {
                    main.gridController.SetBlock(x, y, null);
                    main.gridController.SetBlock(x, y + 1, blockUp);

                    // A higher row index sits lower in local space, so a block moved into row 3
                    // with tileSize 1 ends up at y = -3.
                    float newY = -(y + 1) * main.gridController.tileSize;
                    blockUp.transform.localPosition = new Vector3(blockUp.transform.localPosition.x, newY, 0f);
                }
            }
        }

        for (int x = 0; x < width; x++)
        {
            int blocksInColumn = 0;
            for (int y = 0; y < height; y++)
            {
                if (main.gridController.GetBlock(x, y) != null) blocksInColumn++;
            }

            // A column that still holds blocks gets one new block per tick.
            if (blocksInColumn > 0)
            {
                spawnCounts[x] = 1;
            }
            else
            {
                int neighborMaxY = -1;
                int[] neighbors = new int[2];

                if (x > 0) neighbors[0] = x - 1;
                else neighbors[0] = -1;

                if (x < width - 1) neighbors[1] = x + 1;
                else neighbors[1] = -1;

                foreach (int nx in neighbors)
                {
                    if (nx == -1) continue;

                    // Scanning from the bottom row up finds the neighbour's lowest occupied row,
                    // and only the larger of the two neighbours' values is kept.
                    for (int yy = height - 1; yy >= 0; yy--)
                    {
                        if (main.gridController.GetBlock(nx, yy) != null)
                        {
                            if (yy <= neighborMaxY) break;
                            neighborMaxY = yy;
                            break;
                        }
                    }
                }
                // For an empty column whose left neighbour reaches row 6 and whose right neighbour
                // reaches row 4, neighborMaxY is 6 and 8 blocks are queued. With no blocks on
                // either side, one block is queued.
                spawnCounts[x] = (neighborMaxY != -1) ? neighborMaxY + 2 : 1;
            }
        }

        // --- КАМНЕПАД И ЗАДЕРЖКА ---
        main.StartScreenShake(0.08f);
        StartCoroutine(SpawnNewBlocksWithDelay(spawnCounts));
    }

    private IEnumerator SpawnNewBlocksWithDelay(int[] spawnCounts)
    {
        // WaitForSeconds uses scaled time, so the spawn comes one game second after the shake.
        yield return new WaitForSeconds(1.0f);

        int width = GridController.WIDTH;
        for (int x = 0; x < width; x++)
        {
            int count = spawnCounts[x];
            if (count <= 0) continue;

            for (int i = 0; i < count; i++)
            {
                // Scanning from row 0 finds the topmost free cell, so each pass of the loop fills
                // the next gap in the column.
                int firstFreeY = -1;
                for (int yy = 0; yy < GridController.HEIGHT; yy++)
                {
                    if (main.gridController.GetBlock(x, yy) == null)
                    {
                        firstFreeY = yy;
                        break;
                    }
                }

                // A full column has no free cell, so it takes fewer blocks than count.
                if (firstFreeY != -1)
                {
                    string[] varieties = { "soft", "medium", "hard" };
                    string spawnType = varieties[Random.Range(0, varieties.Length)];

                    // With a chance of 0.10, about one spawned block in ten becomes a bonus. The
                    // counter is kept on GridController, so the alternation carries over from one
                    // tick to the next.
                    if (Random.value < currentBonusChance)
                    {
                        // Чередуем строго: даем воду, когда счетчик чётный, и воздух, когда нечётный
                        if (main.gridController.totalBonusesSpawned % 2 == 0)
                        {
                            spawnType = "water";  // 0-й (чётный) бонус -> ДАЕМ ВОДУ
                        }
                        else
                        {
                            spawnType = "oxygen"; // 1-й (нечётный) бонус -> ДАЕМ ВОЗДУХ
                        }

                        // Увеличиваем счетчик ПОСЛЕ выбора типа, чтобы логика чередования не сбилась
                        main.gridController.totalBonusesSpawned++;
                        print($"⭐ БОНУС ПРИЛЕТЕЛ №{main.gridController.totalBonusesSpawned} ТИП: {spawnType}");
                    }

                    main.gridController.SpawnBlock(x, firstFreeY, spawnType);
                }
            }
        }

        if (sfxFall != null) sfxFall.Play();
        main.StartScreenShake(0.12f);
        print("Камнепад завершен! Ряды горной породы успешно осели.");
        // Clearing the flag here lets Update resume the countdown, which was already reset to the
        // full period.
        isTimerStepping = false;
    }

    private void CheckGameOver()
    {
        // Harry's air is checked here, then Tom's resources, before the game is frozen via timeScale.
        if (main.harryO2 <= 0.01f)
        {
            // The game freezes only when Harry is out of air and Tom is out of air or water;
            // otherwise play continues.
            if (main.tomO2 <= 0.01f || main.tomWater <= 0.01f)
            {
                print("ПОЛНЫЙ GAME OVER! РЕСУРСЫ ШАХТЕРОВ ИСКАЛИ.");
                Time.timeScale = 0f;
            }
        }
    }
    /// <summary>
    /// This also restarts the running countdown at the new full period. bonusChance is compared
    /// with Random.value, so a value of 0.25 makes about one spawned block in four a bonus.
    /// </summary>
    public void SetLevelConfig(float seconds, float bonusChance)
    {
        currentMaxTime = seconds;
        timeLeft = seconds;
        currentBonusChance = bonusChance;
        print($"⏱️ GameTimer: Время завала перенастроено на {seconds} сек | Шанс бонусов: {bonusChance * 100}%");
    }
}
