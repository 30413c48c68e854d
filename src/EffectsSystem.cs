/*
 * Drives hit, explosion and ground particles from the "Particles" pool, a screen-shake offset, a
 * fading damage overlay, and a persistent gore layer that sprites are stamped onto by rendering a
 * dedicated camera into RTGore. Awake registers the static instance and may swap RTGore for a
 * larger texture. Start then clears or restores that texture from a per-area PNG through
 * LoadBitmap, which also points BlitCamera at RTGore. Later blits draw into whatever that camera
 * targets. SaveBitmap and DeleteBitmap use the same file path, keyed on
 * Player.Instance.LastAreaId.
 */
using System;
using System.IO;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.PostProcessing;
using Random = UnityEngine.Random;

public class EffectsSystem : MonoBehaviour
{
    private static EffectsSystem instance;

    public ParticleSystem[] BloodParticles;
    public ParticleSystem BloodParticles2;
    public ParticleSystem DustParticles;
    public ParticleSystem SparksParticles;
    public ParticleSystem ExplosionParticles;
    public ParticleSystem[] GroundParticles;
    public GameObject LevelParticles;
    public Transform LevelParticlesContainer;
    public PostProcessingProfile PostProcessingProfile;
    public Renderer DamageLayer;

    public Sprite[] BloodSprites;
    public Sprite[] BulletHoleSprites;
    public Sprite[] ExplosionSprites;
    public Renderer GoreLayer;
    public SpriteRenderer BlittingSprite;
    public Material OldGoreBlittingMaterial;
    public Camera BlitCamera;
    public RenderTexture RTGore;

    private static Mesh blittingMesh;
    private static Material blittingMaterial;

    /// <summary>
    /// Index into GroundParticles; Start remaps variant 2 to 3, so that array needs at least four
    /// entries for those variants.
    /// </summary>
    private int sceneVariantId = 0;

    /// <summary>
    /// Cursor for sequential blood decals; BlitDecal advances it before use, so the first sprite
    /// stamped is index 1 when several exist.
    /// </summary>
    private int bloodSpriteId;

    private Material damageMaterial;

    private float highlightValue;
    private float highlightCompensation = 3f;
    private Tween highlightTween;

    private PostProcessingBehaviour ppb;
    private int colorGradingEnabled = 1;

    private int blittingLayer;

    private float shakeValue;
    private float shakeDestX;
    private float shakeDestY;
    private float shakeX;
    private float shakeY;
    private float shakeCompensation = 5f;

    private Color decalColor = Color.white;
    private bool bloodEnabled = true;

    public static EffectsSystem Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        // Last component to wake becomes the shared instance; Instance stays null until then.
        instance = this;
        blittingLayer = LayerMask.NameToLayer("Blitting");
        colorGradingEnabled = Settings.Instance.ColorGrading;
        DamageLayer.gameObject.SetActive(false);
        damageMaterial = DamageLayer.material;
        // On screens wider than 2048 px a 4096x2048 gore texture replaces the assigned one; this
        // must happen before Start so LoadBitmap points BlitCamera at the new texture.
        if (Screen.width > 2048)
        {
            RTGore = new RenderTexture(4096, 2048, 0, RenderTextureFormat.ARGB32);
            GoreLayer.material.mainTexture = RTGore;
        }
    }

    private void Start()
    {
        if (GoreLayer != null)
        {
            GoreLayer.enabled = true;
            LoadBitmap();
        }

        if (LevelParticles != null)
        {
            Instantiate(LevelParticles, LevelParticlesContainer, false);
        }
        sceneVariantId = Player.Instance.LastSceneVariant;
        // Variants 2 and 3 are treated alike, both selecting GroundParticles[3].
        if (sceneVariantId == 2)
        {
            sceneVariantId = 3;
        }
    }

    public void InitColorCorrection(PostProcessingBehaviour ppbReference)
    {
        if (ppbReference != null)
        {
            ppb = ppbReference;
            ppb.profile = PostProcessingProfile;
            // Only the value 1 turns the post-processing behaviour on; any other setting leaves it
            // off.
            ppb.enabled = colorGradingEnabled == 1;
        }
    }

    public void SetColorCorrection(int value)
    {
        colorGradingEnabled = value;
        if (ppb != null)
        {
            ppb.enabled = value == 1;
        }
        // Changing the setting also cuts off any running damage flash at once by zeroing its alpha
        // and hiding the layer.
        damageMaterial.SetFloat("_Alpha", 0f);
        DamageLayer.gameObject.SetActive(false);
    }

    public void ToggleBloodEffects()
    {
        bloodEnabled = !bloodEnabled;
    }

    private void Update()
    {
        // Frame-rate-scaled exponential decay: at 50 fps the factor is 0.02*5 = 0.1, so each value
        // keeps 90% per frame; shakeX/shakeY ease toward targets that are themselves decaying to
        // zero.
        shakeValue = Mathf.Lerp(shakeValue, 0f, Time.deltaTime * shakeCompensation);
        shakeDestX = Mathf.Lerp(shakeDestX, 0f, Time.deltaTime * shakeCompensation);
        shakeDestY = Mathf.Lerp(shakeDestY, 0f, Time.deltaTime * shakeCompensation);
        shakeX = Mathf.Lerp(shakeX, shakeDestX, Time.deltaTime * shakeCompensation);
        shakeY = Mathf.Lerp(shakeY, shakeDestY, Time.deltaTime * shakeCompensation);
    }

    /// <summary>
    /// dir 0 pushes the target down in Y, 1 right in X, 2 up in Y, 3 left in X; any other value
    /// only raises shakeValue. Because shakeValue accumulates, back-to-back default calls push
    /// 20–40, then 40–80.
    /// </summary>
    public void ShakeCam(int dir = 1, float modifier = 40f)
    {
        shakeValue += modifier;
        switch (dir)
        {
            case 0:
                shakeDestY -= Random.Range(shakeValue * 0.5f, shakeValue);
                break;
            case 1:
                shakeDestX += Random.Range(shakeValue * 0.5f, shakeValue);
                break;
            case 2:
                shakeDestY += Random.Range(shakeValue * 0.5f, shakeValue);
                break;
            case 3:
                shakeDestX -= Random.Range(shakeValue * 0.5f, shakeValue);
                break;
        }
    }

    public void Highlight(float value)
    {
        // Hits stack: the new fade starts from the sum of what is left plus value.
        highlightValue += value;
        if (highlightTween != null)
        {
            // Stopping the old tween keeps two fades from writing the alpha at once.
            highlightTween.Kill();
        }
        // Fades from the accumulated value to 0 over one second, calling ChangeHighlight each
        // tween update.
        highlightTween = DOVirtual.Float(highlightValue, 0f, 1f, ChangeHighlight);
        DamageLayer.gameObject.SetActive(true);
    }

    private void ChangeHighlight(float value)
    {
        highlightValue = value;
        // The overlay alpha is half the highlight, so Highlight(1) starts at 0.5.
        damageMaterial.SetFloat("_Alpha", highlightValue * 0.5f);
        // Near zero the layer is hidden and the tween stopped rather than left running at a tiny
        // alpha.
        if (highlightValue <= 0.01f)
        {
            DamageLayer.gameObject.SetActive(false);
            highlightTween.Kill();
        }
    }

    public void CreateBloodParticles(Vector3 position, float scale, bool headshot = false, bool armor = false)
    {
        // The blood toggle only gates blood; armour sparks below are still spawned when blood is
        // off.
        if (bloodEnabled)
        {
            ParticleSystem myBloodParticles;
            int particlesLength = BloodParticles.Length;
            if (headshot)
            {
                // Spawned one unit along -Z from the hit point and tilted -90° about X;
                // BloodParticles must be non-empty for the non-headshot branch.
                myBloodParticles = PoolManager.Pools["Particles"].Spawn(BloodParticles2, position - Vector3.forward, Quaternion.Euler(new Vector3(-90f, 0f, 0f)), transform);
            }
            else
            {
                myBloodParticles = PoolManager.Pools["Particles"].Spawn(BloodParticles[Random.Range(0, particlesLength)], position - Vector3.forward, Quaternion.Euler(new Vector3(-90f, 0f, 0f)), transform);
            }
            myBloodParticles.transform.localScale = new Vector3(scale, scale, scale);
            ParticleSystem.MainModule main = myBloodParticles.main;
            // Heavier effects fall faster: scale 2 gives a gravity multiplier of 1.
            main.gravityModifierMultiplier = 0.5f * scale;
        }
        if (armor)
        {
            ParticleSystem decorativeArmorParticles = PoolManager.Pools["Particles"].Spawn(SparksParticles, position - Vector3.forward, Quaternion.Euler(new Vector3(-90f, 0f, 0f)), transform);
            decorativeArmorParticles.transform.localScale = new Vector3(scale, scale, scale);
            ParticleSystem.MainModule main = decorativeArmorParticles.main;
            main.gravityModifierMultiplier = 0.5f * scale;
        }
    }

    /// <summary>
    /// Chooses the effect by hitZone: 10 uses BloodParticles2, 11 and 2 sparks, 1 dust, anything
    /// else a random BloodParticles entry; unlike the 2D version it ignores the blood toggle and
    /// orients along direction.
    /// </summary>
    public void CreateBloodParticles3D(Vector3 position, Vector3 direction, float scale, int hitZone)
    {
        ParticleSystem particles;
        int particlesLength = BloodParticles.Length;
        if (hitZone == 10)
        {
            particles = PoolManager.Pools["Particles"].Spawn(BloodParticles2, position, Quaternion.LookRotation(direction), transform);
        }
        else if (hitZone == 11)
        {
            particles = PoolManager.Pools["Particles"].Spawn(SparksParticles, position, Quaternion.LookRotation(direction), transform);
        }
        else if (hitZone == 1)
        {
            particles = PoolManager.Pools["Particles"].Spawn(DustParticles, position, Quaternion.LookRotation(direction), transform);
        }
        else if (hitZone == 2)
        {
            particles = PoolManager.Pools["Particles"].Spawn(SparksParticles, position, Quaternion.LookRotation(direction), transform);
        }
        else
        {
            particles = PoolManager.Pools["Particles"].Spawn(BloodParticles[Random.Range(0, particlesLength)], position, Quaternion.LookRotation(direction), transform);
        }
    }

    public void CreateExplosionParticles(Vector3 position, float scale)
    {
        if (ExplosionParticles == null)
        {
            return;
        }
        ParticleSystem myParticles = PoolManager.Pools["Particles"].Spawn(ExplosionParticles, position - Vector3.forward, Quaternion.Euler(new Vector3(-90f, 0f, 0f)), transform);
        // Scaling from the prefab's values rather than the pooled instance's keeps reused systems
        // from compounding the scale on each spawn.
        myParticles.startSize = ExplosionParticles.startSize * scale;
        myParticles.startSpeed = ExplosionParticles.startSpeed * scale;
        myParticles.gravityModifier = ExplosionParticles.gravityModifier * scale;
    }

    public void CreateGroundParticles(Vector3 position, float scale)
    {
        ParticleSystem myParticles = PoolManager.Pools["Particles"].Spawn(GroundParticles[sceneVariantId], position - Vector3.forward, Quaternion.Euler(new Vector3(-90f, 0f, 0f)), transform);
        myParticles.transform.localScale = new Vector3(scale, scale, scale);
        ParticleSystem.MainModule main = myParticles.main;
        main.gravityModifierMultiplier = 0.5f * scale;
    }

    public void BlitDecal(int id, Vector2 position, Quaternion rotation, Vector3 scale)
    {
        // Decal stamping is skipped entirely when blitting is off in settings.
        if (!Settings.Instance.Blitting)
        {
            return;
        }
        // Negative ids are modes: -3 a random explosion sprite at 85–115% scale, -2 a random
        // bullet hole at 50–75% scale and 50–75% alpha, -1 the next blood sprite in turn; zero or
        // more indexes BloodSprites directly.
        if (id == -3)
        {
            int randomId = Random.Range(0, ExplosionSprites.Length);
            Vector3 pos = position;
            // The 2D position gets z = 0, then +1 in Z before stamping; this holds for every
            // branch.
            BlitSprite(ExplosionSprites[randomId], decalColor, pos + Vector3.forward, Quaternion.identity, scale * Random.Range(0.85f, 1.15f));
        }
        else if (id == -2)
        {
            int randomId = Random.Range(0, BulletHoleSprites.Length);
            Vector3 pos = position;
            Color color = decalColor;
            color.a = Random.Range(0.5f, 0.75f);
            BlitSprite(BulletHoleSprites[randomId], color, pos + Vector3.forward, Quaternion.identity, scale * Random.Range(0.5f, 0.75f));
        }
        else if (id == -1)
        {
            bloodSpriteId += 1;
            // Wraps the cycle: with four sprites the order runs 1, 2, 3, 0, 1…
            bloodSpriteId %= BloodSprites.Length;
            Vector3 pos = position;
            BlitSprite(BloodSprites[bloodSpriteId], decalColor, pos + Vector3.forward, Quaternion.identity, scale);
        }
        else
        {
            Vector3 pos = position;
            BlitSprite(BloodSprites[id], decalColor, pos + Vector3.forward, Quaternion.identity, scale);
        }
    }

    /// <summary>
    /// Reuses one SpriteRenderer for every stamp, so each call overwrites the previous sprite's
    /// settings before rendering the blit camera once.
    /// </summary>
    public void BlitSprite(Sprite sprite, Color color, Vector3 position, Quaternion rotation, Vector3 scale, bool backOnly=false)
    {
        BlittingSprite.sprite = sprite;
        BlittingSprite.color = color;
        BlittingSprite.transform.position = position;
        BlittingSprite.transform.rotation = rotation;
        BlittingSprite.transform.localScale = scale;
        BlitCamera.Render();
    }

    public void BlitSprite2(Sprite sprite, Color color, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        // The quad mesh and Sprites/Default material are built lazily and shared statically, so
        // every call reshapes the same mesh.
        if (blittingMesh == null)
        {
            blittingMesh = CreateBlittingMesh();
            blittingMaterial = new Material(Shader.Find("Sprites/Default"));
        }
        MaterialPropertyBlock pb = new MaterialPropertyBlock();
        pb.SetTexture("_MainTex", sprite.texture);
        pb.SetColor("_Color", color);
        Matrix4x4 matrix = Matrix4x4.TRS(position, rotation, scale);
        // sprite.pivot is relative to the rect, so these reduce to -pivot and size-pivot in
        // pixels. Example: a 64x64 rect, pivot (32,32), 64 pixels per unit gives corners
        // (-0.5,-0.5) and (0.5,0.5).
        Vector2 vecMin = sprite.rect.min - (sprite.rect.min + ((Vector2)sprite.pivot));
        Vector2 vecMax = sprite.rect.max - (sprite.rect.min + ((Vector2)sprite.pivot));
        vecMin /= sprite.pixelsPerUnit;
        vecMax /= sprite.pixelsPerUnit;
        Vector3[] pos = blittingMesh.vertices;
        // Vertex order bottom-left, top-left, top-right, bottom-right matches CreateBlittingMesh's
        // triangles.
        pos[0] = vecMin;
        pos[1] = new Vector2(vecMin.x, vecMax.y);
        pos[2] = vecMax;
        pos[3] = new Vector2(vecMax.x, vecMin.y);
        blittingMesh.vertices = pos;
        vecMin = sprite.rect.min;
        vecMax = sprite.rect.max;
        // Normalises the rect to UVs: a 64x64 rect at (128,0) in a 256x64 texture spans u
        // 0.5–0.75, v 0–1.
        vecMin.x /= sprite.texture.width;
        vecMax.x /= sprite.texture.width;
        vecMin.y /= sprite.texture.height;
        vecMax.y /= sprite.texture.height;
        Vector2[] uv = blittingMesh.uv;
        uv[0] = new Vector2(vecMin.x, vecMin.y);
        uv[1] = new Vector2(vecMin.x, vecMax.y);
        uv[2] = new Vector2(vecMax.x, vecMax.y);
        uv[3] = new Vector2(vecMax.x, vecMin.y);
        blittingMesh.uv = uv;
        // Queued for BlitCamera only, on the blitting layer, with per-call texture and colour in a
        // property block so the shared material is not altered; the Render below draws it.
        Graphics.DrawMesh(blittingMesh, matrix, blittingMaterial, blittingLayer, BlitCamera, 0, pb);
        BlitCamera.Render();
    }

    public void SaveBitmap()
    {
        Texture2D texture2D = new Texture2D(RTGore.width, RTGore.height, TextureFormat.RGBA32, false);
        // ReadPixels copies from the active render texture, so RTGore is made active for the read
        // and the active texture reset to null afterwards.
        RenderTexture.active = RTGore;
        texture2D.ReadPixels(new Rect(0f, 0f, RTGore.width, RTGore.height), 0, 0, false);
        texture2D.Apply();
        RenderTexture.active = null;
        byte[] bytes = texture2D.EncodeToPNG();
        Destroy(texture2D);
        // One file per area with a two-digit id: area 5 gives Gore05.png in the persistent data
        // folder.
        string path = Application.persistentDataPath + "/Gore"+Player.Instance.LastAreaId.ToString("D2")+".png";
        try
        {
            File.WriteAllBytes(path, bytes);
        }
        catch (Exception)
        {
            // A failed write is only logged; the in-memory gore texture is unaffected.
            print("Error writing gore file to disk.");
        }
    }

    public void LoadBitmap()
    {
        Texture2D bitmap = null;
        string path = Application.persistentDataPath + "/Gore" + Player.Instance.LastAreaId.ToString("D2") + ".png";
        if (File.Exists(path))
        {
            byte[] bytes = File.ReadAllBytes(path);
            // LoadImage resizes this 2x2 placeholder to the PNG's real size.
            bitmap = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            bitmap.LoadImage(bytes);
        }
        if (bitmap != null)
        {
            // Hiding the stamp sprite and forcing a solid-colour clear makes this render wipe
            // RTGore to the camera's background instead of stamping the last sprite.
            BlittingSprite.gameObject.SetActive(false);
            CameraClearFlags clearFlags = BlitCamera.clearFlags;
            BlitCamera.clearFlags = CameraClearFlags.SolidColor;
            BlitCamera.targetTexture = RTGore;
            BlitCamera.Render();
            // The original clear flags are restored so later decal renders behave as before.
            BlitCamera.clearFlags = clearFlags;
            BlitCamera.targetTexture = RTGore;
            BlittingSprite.gameObject.SetActive(true);
            // The saved image is copied back over the cleared texture through
            // OldGoreBlittingMaterial, then the temporary texture is freed.
            Graphics.Blit(bitmap, RTGore, OldGoreBlittingMaterial);
            Destroy(bitmap);
        }
        else
        {
            // With no saved file the texture is only cleared, giving a fresh gore layer for the
            // area.
            BlittingSprite.gameObject.SetActive(false);
            CameraClearFlags clearFlags = BlitCamera.clearFlags;
            BlitCamera.clearFlags = CameraClearFlags.SolidColor;
            BlitCamera.targetTexture = RTGore;
            BlitCamera.Render();
            BlitCamera.clearFlags = clearFlags;
            BlitCamera.targetTexture = RTGore;
            BlittingSprite.gameObject.SetActive(true);
        }
    }

    public void DeleteBitmap()
    {
        string path = Application.persistentDataPath + "/Gore" + Player.Instance.LastAreaId.ToString("D2") + ".png";
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Unit quad centred on the origin facing +Z, two triangles, with UVs covering the whole
    /// texture until BlitSprite2 rewrites them.
    /// </summary>
    private static Mesh CreateBlittingMesh()
    {
        return new Mesh
        {
            vertices = new[]
            {
                new Vector3(-0.5f, -0.5f, 0f),
                new Vector3(-0.5f,  0.5f, 0f),
                new Vector3( 0.5f,  0.5f, 0f),
                new Vector3( 0.5f, -0.5f, 0f)
            },
            normals = new[]
            {
                Vector3.forward,
                Vector3.forward,
                Vector3.forward,
                Vector3.forward
            },
            triangles = new[]
            {
                0, 1, 2,
                2, 3, 0
            },
            uv = new[]
            {
                new Vector2(0f,0f),
                new Vector2(0f,1f),
                new Vector2(1f,1f),
                new Vector2(1f,0f)
            }
        };
    }
}
