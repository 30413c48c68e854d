/*
 * Shows a supply's count and either enables its button or dims it. The Button and CanvasGroup are
 * fetched on the first SetSupply call, so both must be on the same object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SupplyIcon : MonoBehaviour
{
    public Image Image;
    public TextMeshProUGUI Count;

    static Color colorInvisible = new Color(56f / 255f, 47f / 255f, 38f / 255f, 0);
    static Color color0 = new Color(56f / 255f, 47f / 255f, 38f / 255f, 0.25f);
    static Color color1 = new Color(56f / 255f, 47f / 255f, 38f / 255f, 1f);
    
    private Button button;
    private CanvasGroup canvasGroup;
    
    public void SetSupply(int count = 1, bool enabled = true)
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }
        if (canvasGroup == null)
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        
        if (Count != null)
        {
            // Any count below 1, including negatives, shows a red "0".
            Count.text = (count < 1) ? "<color=#cc0000>" + '0' + "</color>" : count.ToString();
        }

        // When disabled, the button ignores input and the group is dimmed to 0.25 alpha.
        if (enabled)
        {
            button.interactable = true;
            canvasGroup.alpha = 1;
        }
        else
        {
            button.interactable = false;
            canvasGroup.alpha = 0.25f;
        }
    }
}
