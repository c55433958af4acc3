/*
 * Tracks how many hits a rock takes before it breaks and swaps in crack sprites from the grid
 * controller as it weakens. TakeDamage calls InitDurability first, so the durability depends on
 * which character is hitting.
 */
using UnityEngine;

public class RockBlock : MonoBehaviour
{
    public string type = "soft";
    public int durability = 1;
    public bool isDurabilitySet = false;
    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void InitDurability(string charType)
    {
        // Only "harry" keeps durability across hits. Any other character resets it to 1 on each
        // call, so one hit from them always breaks the rock.
        if (isDurabilitySet && charType == "harry") return;
        isDurabilitySet = true;
        if (charType == "harry")
        {
            if (type == "hard") durability = 3;
            else if (type == "medium") durability = 2;
            else durability = 1;
        }
        else
        {
            durability = 1;
        }
    }

    public bool TakeDamage(string activeChar, GridController gridCtrl)
    {
        InitDurability(activeChar);
        // Example: harry hitting a "hard" rock goes from 3 to 2 (first crack sprite), then to 1
        // (second crack sprite), then to 0 (returns true).
        durability--;
        if (durability <= 0)
        {
            return true;
        }
        if (type == "medium" && durability == 1)
        {
            if (gridCtrl.textureMediumBreak02 != null)
                spriteRenderer.sprite = gridCtrl.textureMediumBreak02;
        }
        else if (type == "hard")
        {
            if (durability == 2 && gridCtrl.textureHardBreak01 != null)
                spriteRenderer.sprite = gridCtrl.textureHardBreak01;
            else if (durability == 1 && gridCtrl.textureHardBreak02 != null)
                spriteRenderer.sprite = gridCtrl.textureHardBreak02;
        }
        return false;
    }
}
