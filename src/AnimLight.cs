/*
 * Each frame sets the Light's intensity to Multiplier times (0.33 plus 0.33 for every 0.25 of
 * Target's local y).
 */
using UnityEngine;

public class AnimLight : MonoBehaviour
{
    public Transform Target;
    public float Multiplier = 1.0F;
    private Light light1;

    void Start()
    {
        light1 = GetComponent<Light>();
    }

    void Update()
    {
        float intensity = 0.33F + Target.localPosition.y / 0.25F * 0.33F;
        light1.intensity = Multiplier * intensity;
    }
}
