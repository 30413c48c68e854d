/*
 * Turns on the defense effects container only when the area under attack is the player's last
 * area. Once in Awake, it then fits four corner markers and a particle field to the screen's
 * aspect ratio.
 */
using UnityEngine;

public class DefenseMissionEffects : MonoBehaviour
{
    public GameObject Container;

    public Transform BL;
    public Transform BR;
    public Transform TL;
    public Transform TR;
    public Transform Particles;

    public float CornerVerticalOffset = 3.84f;
    public float ParticlesVerticalSize = 15;

    private void Awake()
    {
        if (Player.Instance.LocationUnderAttack == Player.Instance.LastAreaId)
        {
            Container.SetActive(true);

            // The corners sit at plus or minus the offset vertically and at plus or minus aspect
            // times the offset horizontally. With an offset of 3.84 on a 16:9 screen, x is about
            // ±6.83.
            float screenAspect = (float)Screen.width / (float)Screen.height;
            BL.localPosition = new Vector3(-screenAspect * CornerVerticalOffset, -CornerVerticalOffset, 0);
            BR.localPosition = new Vector3(screenAspect * CornerVerticalOffset, -CornerVerticalOffset, 0);
            TL.localPosition = new Vector3(-screenAspect * CornerVerticalOffset, CornerVerticalOffset, 0);
            TR.localPosition = new Vector3(screenAspect * CornerVerticalOffset, CornerVerticalOffset, 0);

            Particles.localScale = new Vector3(screenAspect * ParticlesVerticalSize, ParticlesVerticalSize, 1);
        }
    }
}
