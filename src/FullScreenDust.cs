/*
 * Sizes this object at startup to the full screen aspect ratio at height VerticalSize, e.g. 16:9
 * gives a width of about 1365.
 */
using UnityEngine;

public class FullScreenDust : MonoBehaviour
{
    public float VerticalSize = 768f;

    private void Awake()
    {
        float aspect = (float)Screen.width / (float)Screen.height;
        transform.localScale = new Vector3(aspect * VerticalSize, VerticalSize, 1f);
    }
}
