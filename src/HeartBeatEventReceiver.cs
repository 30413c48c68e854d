/*
 * Forwards PlayHeartBeat calls to AudioManager.Instance.HeartBeat(true).
 */
using UnityEngine;

public class HeartBeatEventReceiver : MonoBehaviour
{
    public void PlayHeartBeat()
    {
        AudioManager.Instance.HeartBeat(true);
    }
}
