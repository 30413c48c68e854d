/*
 * Shows a weapon's portrait and records which weapon it holds. SetWeapon with an item copies the
 * item's Id and Portrait and sizes the Image to the sprite. With null, it stores Id -1 and clears
 * the sprite with a fully transparent color.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponIcon : MonoBehaviour
{
    public Image Image;

    static Color colorInvisible = new Color(1, 1, 1, 0);
    static Color color0 = new Color(1, 1, 1, 0.25f);
    static Color color1 = new Color(1, 1, 1, 1);


    // id, -1 if not exists
    int id;

    public int Id
    {
        get
        {
            return id;
        }
    }

    WeaponLibraryItem item;
    public WeaponLibraryItem Item
    {
        get
        {
            return item;
        }
    }

    protected virtual void Awake()
    {
         
    }

    protected virtual void Start()
    {
    }

    public void SetWeapon(WeaponLibraryItem item)
    {
        this.item = item;

        if (item != null)
        {
            id = item.Id;

            Image.sprite = item.Portrait;
            Image.color = color1;
            // The rect is resized to the new sprite; the null branch skips this, so the rect keeps
            // its last size.
            Image.SetNativeSize();
        }
        else
        {
            id = -1;

            Image.sprite = null;
            Image.color = colorInvisible;
        }
    }
}
