/*
 * Holds a weapon id and its image for a debug icon; it has no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugWeaponIcon : MonoBehaviour
{
	public int Id;
	public Image Image;
}
