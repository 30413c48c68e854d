/*
 * At startup turns on one particle object from the player's last scene variant: 0 or 1 enable
 * DayParticles, 2 or 3 NightParticles, and other values neither.
 */
using UnityEngine;
using PathologicalGames;
using DG.Tweening;
using UnityEngine.Events;

public class FullScreenDustInGame : MonoBehaviour
{
    public GameObject DayParticles;
    public GameObject NightParticles;

    private void Awake()
    {
        int sceneVariantId = Player.Instance.LastSceneVariant;
        if (sceneVariantId == 2)
        {
            sceneVariantId = 3;
        }
        if (sceneVariantId == 0 || sceneVariantId == 1)
        {
            DayParticles.SetActive(true);
        }
        else if (sceneVariantId == 3)
        {
            NightParticles.SetActive(true);
        }
    }
}
