using UnityEngine;

[System.Serializable]
public class LocationLibraryItem
{
    public string Name;

    // Per scene variant: 0, 1, and 3 for the stormy variant 2.
    public Quaternion[] LightRotation;
    public Color[] LightColor;
    public Color[] AmbientColor0;
    public Color[] AmbientColor1;
    public Color[] AmbientColor2;

    /// <summary>
    /// Local positions of the enemy area's corners: 0 and 1 the top edge, 3 and 2 the bottom edge.
    /// </summary>
    public Vector3[] ActiveAreaCorners;

    public GameObject LevelParticles;
    public Vector3 LevelParticlesPos;
}
