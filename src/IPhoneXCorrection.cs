using UnityEngine;

public class IPhoneXCorrection : MonoBehaviour {

    void Start () {
        bool isIPhoneX =
#if UNITY_IOS
            UnityEngine.iOS.Device.generation == UnityEngine.iOS.DeviceGeneration.iPhoneX;
#else
            false;
#endif

        if (isIPhoneX) {
            RectTransform rect = GetComponent<RectTransform>();
            Vector2 size = rect.sizeDelta;
            size.x = -140;
            rect.sizeDelta = size;
        }
    }
}
