using UnityEngine;

public class WeaponRendering : MonoBehaviour {
    public Material Material;
    public Transform Quad;
    public Camera Camera;

    private RenderTexture renderTexture;
    private int scrW = 1024;
    private int scrH = 768;
    private float quadW = 10.24f;
    private float quadH = 7.68f;

    public RenderTexture RenderTexture {
        get {
            return renderTexture;
        }
    }

    /// <summary>
    /// The texture matches the screen, and the quad keeps a 7.68 height with its width set by
    /// aspect ratio. At 1920x1080, ratio is about 1.778 and quadW about 13.65.
    /// </summary>
    void Awake() {
        scrW = Screen.width;
        scrH = Screen.height;
        float ratio = scrW / (float)scrH;
        renderTexture = new RenderTexture(scrW, scrH, 16, RenderTextureFormat.ARGB32);
        renderTexture.Create();
        Camera.targetTexture = renderTexture;
        Material.SetTexture("_MainTex", renderTexture);

        quadH = 7.68f;
        quadW = quadH * ratio;
        Quad.localScale = new Vector3(quadW, quadH, 1);
        Quad.GetComponent<Renderer>().enabled = true;
    }


    void OnDestroy() {
        renderTexture.Release();
        Destroy(renderTexture);
    }
}
