/*
 * Owns a 6 by 16 grid of block objects, where each higher row index sits tileSize lower in local
 * space. SpawnBlock creates a block from the prefab, sets its type, its durability for the current
 * character and its sprite, and then records it. DestroyBlock removes a block, plays a detached
 * break animation and counts the loss per column. GetBlock and SetBlock let other code, such as
 * the timer's collapse, move references without touching the objects themselves. IsClickableBlock
 * accepts only the lowest block of a column. InitGrid clears the children and the cells, and
 * SpawnInitialBlocks then fills the top five rows with random soft, medium or hard blocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GridController : MonoBehaviour
{
    public const int WIDTH = 6;
    public const int HEIGHT = 16;

    [Header("Настройки спавна")]
    public GameObject rockBlockPrefab;
    public float tileSize = 1f;

    [Header("Текстуры породы (Базовые)")]
    public Sprite spriteSoft;
    public Sprite spriteMedium;
    public Sprite spriteHard;
    public Sprite spriteOxygen;
    public Sprite spriteWater;

    [Header("Кадры анимации ВЗРЫВА (break_paths из Godot)")]
    public List<Sprite> softBreakPaths = new List<Sprite>();
    public List<Sprite> mediumBreakPaths = new List<Sprite>();
    public List<Sprite> hardBreakPaths = new List<Sprite>();

    [Header("Кадры трещин при УРОНЕ (textures_break из Godot)")]
    public Sprite textureMediumBreak01;
    public Sprite textureMediumBreak02;
    public Sprite textureHardBreak01;
    public Sprite textureHardBreak02;

    /// <summary>
    /// Holds references only, and a null cell is empty.
    /// </summary>
    private GameObject[,] grid = new GameObject[WIDTH, HEIGHT];
    /// <summary>
    /// Counts the blocks destroyed in each column since the last InitGrid.
    /// </summary>
    public int[] destroyedInColumns = new int[WIDTH];
    public int totalBonusesSpawned = 0;

    private MainController mainController;

    void Awake()
    {
        mainController = FindObjectOfType<MainController>();
    }

    public void InitGrid()
    {
        // Destroy takes effect at the end of the frame, so the cells are also nulled here to drop
        // the references at once.
        ClearAllBlocks();
        for (int x = 0; x < WIDTH; x++)
        {
            for (int y = 0; y < HEIGHT; y++)
            {
                grid[x, y] = null;
            }
            destroyedInColumns[x] = 0;
        }
    }

    public void SpawnInitialBlocks()
    {
        InitGrid();
        string[] varieties = { "soft", "medium", "hard" };
        for (int x = 0; x < WIDTH; x++)
        {
            // Fills rows 0 to 4 of every column, 30 blocks in all.
            for (int y = 0; y < 5; y++)
            {
                string type = varieties[Random.Range(0, varieties.Length)];
                SpawnBlock(x, y, type);
            }
        }
    }

    public void SpawnBlock(int x, int y, string type)
    {
        // Out-of-range cells are ignored. The cell's current content is not checked, and the
        // callers shown pass empty cells.
        if (!IsValidCell(x, y)) return;

        GameObject blockObj = Instantiate(rockBlockPrefab, transform);
        blockObj.transform.localPosition = new Vector3(x * tileSize, -y * tileSize, 0f);

        RockBlock rb = blockObj.GetComponent<RockBlock>();
        if (rb != null)
        {
            rb.type = type;
            // Without a MainController, durability is set as for Harry.
            string currentChar = (mainController != null) ? mainController.currentCharacter : "harry";
            rb.InitDurability(currentChar);
        }

        SpriteRenderer sr = blockObj.GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            sr.sprite = GetSpriteByType(type);
        }

        grid[x, y] = blockObj;
    }

    public void DestroyBlock(int x, int y)
    {
        if (!IsValidCell(x, y) || grid[x, y] == null) return;

        GameObject blockToDestroy = grid[x, y];
        RockBlock rb = blockToDestroy.GetComponent<RockBlock>();

        // Запускаем взрыв ВНЕЗАПНО, чтобы камень не удлинялся по вертикали
        if (rb != null)
        {
            // The effect is created unparented at the block's world position, so it keeps playing
            // after the block is destroyed.
            SpawnIndependentExplosionFX(blockToDestroy.transform.position, blockToDestroy.transform.localScale, rb.type);
        }

        Destroy(blockToDestroy);
        grid[x, y] = null;
        // The per-column tally grows only when a block was actually present.
        destroyedInColumns[x]++;
    }

    private void SpawnIndependentExplosionFX(Vector3 pos, Vector3 scale, string blockType)
    {
        List<Sprite> frames = new List<Sprite>();

        // Oxygen and water blocks reuse the soft frames. Any other type leaves the list empty, and
        // then no effect is spawned.
        if (blockType == "soft" || blockType == "oxygen" || blockType == "water")
        {
            frames = softBreakPaths;
        }
        else if (blockType == "medium")
        {
            frames = mediumBreakPaths;
        }
        else if (blockType == "hard")
        {
            frames = hardBreakPaths;
        }

        if (frames.Count > 0)
        {
            GameObject fxObj = new GameObject("ExplosionFX");
            fxObj.transform.position = pos;
            fxObj.transform.localScale = scale;

            SpriteRenderer sr = fxObj.AddComponent<SpriteRenderer>();
            sr.sprite = frames[0];
            sr.sortingOrder = 15;

            // The coroutine runs on this component, so it stops if the grid object is disabled or
            // destroyed.
            StartCoroutine(AnimateExplosionFX(fxObj, frames));
        }
    }

    private IEnumerator AnimateExplosionFX(GameObject fx, List<Sprite> frames)
    {
        SpriteRenderer renderer = fx.GetComponent<SpriteRenderer>();
        float frameTime = 0.05f;

        // 1. Проигрываем кадры взрыва разлетающихся осколков
        foreach (Sprite frame in frames)
        {
            if (fx == null) yield break; // Защита: если объект уже уничтожен, выходим из корутины
            renderer.sprite = frame;
            yield return new WaitForSeconds(frameTime);
        }

        // 2. Эффект плавного разгона размера и затухания прозрачности после вспышки
        float duration = 0.2f;
        // After the frames have played (6 frames take 0.3 seconds), the sprite grows to 1.5 times
        // its size over 0.2 seconds, rises 0.5 units and fades out.
        float elapsed = 0f;
        Vector3 startScale = fx.transform.localScale;
        Vector3 startPos = fx.transform.position;

        while (elapsed < duration)
        {
            if (fx == null) yield break; // Защита: если объект пропал в середине анимации
            elapsed += Time.deltaTime;
            // t can pass 1 on the last frame. The Lerp calls clamp it, but the rise uses t
            // directly.
            float t = elapsed / duration;

            fx.transform.localScale = Vector3.Lerp(startScale, startScale * 1.5f, t);
            fx.transform.position = new Vector3(startPos.x, startPos.y + (t * 0.5f), startPos.z);

            Color c = renderer.color;
            c.a = Mathf.Lerp(1f, 0f, t);
            renderer.color = c;

            yield return null;
        }

        Destroy(fx);
    }

    public bool IsClickableBlock(int x, int y)
    {
        if (!IsValidCell(x, y) || grid[x, y] == null) return false;

        // A block counts only when nothing lies in a higher row of its column, so in a column
        // filled from row 0 to row 4, only row 4 is clickable.
        for (int rowBelow = y + 1; rowBelow < HEIGHT; rowBelow++)
        {
            if (grid[x, rowBelow] != null) return false;
        }
        return true;
    }

    private Sprite GetSpriteByType(string type)
    {
        switch (type)
        {
            case "soft": return spriteSoft;
            case "medium": return spriteMedium;
            case "hard": return spriteHard;
            case "oxygen": return spriteOxygen;
            case "water": return spriteWater;
            // Unknown types fall back to the soft sprite.
            default: return spriteSoft;
        }
    }

    public bool IsValidCell(int x, int y) =>
        x >= 0 && x < WIDTH && y >= 0 && y < HEIGHT;

    public GameObject GetBlock(int x, int y)
    {
        if (!IsValidCell(x, y)) return null;
        return grid[x, y];
    }

    /// <summary>
    /// Only the reference moves, so the caller must reposition the object, as the collapse in
    /// GameTimer does.
    /// </summary>
    public void SetBlock(int x, int y, GameObject block)
    {
        if (IsValidCell(x, y)) grid[x, y] = block;
    }

    private void ClearAllBlocks()
    {
        // Every spawned block is a child and is removed here, but explosion effects are unparented
        // and are left alone.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
}
