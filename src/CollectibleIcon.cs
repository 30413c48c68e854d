/*
 * Shows one collectible's portrait as a button, dimmed to 25% opacity and not clickable when it
 * has not been found.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectibleIcon : MonoBehaviour
{
    public Image Image;
    public Button Button;

    private static Color color0 = new Color(1f, 1f, 1f, 0.25f);
    private static Color color1 = new Color(1f, 1f, 1f, 1f);

    private int id;
    public int Id
    {
        get
        {
            return id;
        }
    }

    private CollectibleLibraryItem item;
    public CollectibleLibraryItem Item
    {
        get
        {
            return item;
        }
    }

    public void SetCollectible(CollectibleLibraryItem item, bool found = true)
    {
        this.item = item;

        if (item != null)
        {
            id = item.Id;
            Image.sprite = item.Portrait;
            Button.interactable = found;
            Image.color = found ? color1 : color0;
        }
        else
        {
            // A null item clears the id to -1 and the sprite but leaves the button state and tint
            // from the previous item.
            id = -1;
            Image.sprite = null;
        }
    }
}
