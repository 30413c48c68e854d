/*
 * Sets up a location scene on Awake from the player's selected area and last scene variant. It
 * picks a background atlas texture and which half of it to show, then applies the current location
 * item's lighting, ambient colours, post-processing profile, play-area corners and particles for
 * that variant. Variant 2 reads its data from slot 3 and also turns on rain.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class AreaSceneLoader : MonoBehaviour
{
    public MeshRenderer Background;

    public EffectsSystem EffectsSystem;

    public PostProcessingProfile[] PostProcessingProfile;

    public Light DirectionalLight;

    public GameObject RainParticles;

    public Transform[] Corners;

    private int variantId;

    private LocationLibraryItem item;

    private void Awake()
    {
        variantId = Player.Instance.LastSceneVariant;

        item = LocationLibrary.Instance.CurrentLocation;

        var bgMaterial = Background.material;

        var group = Player.Instance.SelectedAreaId / 5;

        var subZone = Player.Instance.SelectedAreaId % 5;

        var locationId = LocationLibrary.Instance.LocationOrder[group] * 5 + subZone;

        // Each location has three variants, packed two per atlas texture. For example, area 7
        // gives group 1, sub-zone 2; if LocationOrder[1] is 4, that is location 22. Variant 1 then
        // gives index 67, atlas 33, odd half, so offset 0.
        var variantIndex = locationId * 3 + variantId;

        var atlasIndex = variantIndex / 2;

        var half = variantIndex % 2;

        var offsetY = (half == 0) ? 0.5f : 0f;

        var texture = Resources.Load<Texture>("Locations/Locations" + atlasIndex);

        bgMaterial.mainTexture = (Texture2D)texture;

        bgMaterial.mainTextureOffset = new Vector2(0f, offsetY);

        // The per-variant arrays below are read at slot 3 for variant 2, so each needs at least
        // four entries.
        if (variantId == 2)
            variantId = 3;

        EffectsSystem.PostProcessingProfile = PostProcessingProfile[variantId];
        DirectionalLight.transform.localRotation = item.LightRotation[variantId];
        DirectionalLight.color = item.LightColor[variantId];
        RenderSettings.ambientSkyColor = item.AmbientColor0[variantId];
        RenderSettings.ambientEquatorColor = item.AmbientColor1[variantId];
        RenderSettings.ambientGroundColor = item.AmbientColor2[variantId];
        Corners[0].transform.localPosition = item.ActiveAreaCorners[0];
        Corners[1].transform.localPosition = item.ActiveAreaCorners[1];
        Corners[2].transform.localPosition = item.ActiveAreaCorners[2];
        Corners[3].transform.localPosition = item.ActiveAreaCorners[3];
        EffectsSystem.LevelParticles = item.LevelParticles;
        EffectsSystem.LevelParticlesContainer.position = item.LevelParticlesPos;

        if(variantId == 3)
        {
            RainParticles.SetActive(true);
        }
    } 
}
