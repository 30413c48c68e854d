using UnityEngine;

/// <summary>
/// Empty component; holds nothing to configure.
/// </summary>
public class PlayFabWrapper : MonoBehaviour
{
}
