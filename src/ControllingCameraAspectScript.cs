/*
 * Widens or narrows the shared UI holder to match the screen's aspect ratio and stores the scale
 * factor on GameManager.
 */
using UnityEngine;

public class ControllingCameraAspectScript : MonoBehaviour
{

    private const float TARGET_WIDTH = 1242f;
    private const float TARGET_HEIGHT = 2208f;


    public void ChangeAspectRatio()
    {
        float targetAspect = 0.5625f;//this is my target aspect ratio
        float windowAspect = (float)Screen.width / (float)Screen.height; //current device screen ratio

        // Example: 1080x1920 gives 0.5625 and a modifier of 1, leaving the width unchanged;
        // 1440x1920 gives 0.75, so the width grows by 1.333 while the height stays.
        GameManager.instance.aspectRatioModifier = windowAspect / targetAspect;
        GameManager.instance.holder.GetComponent<RectTransform>().sizeDelta = new Vector2(GameManager.instance.holder.GetComponent<RectTransform>().rect.width * windowAspect / targetAspect, GameManager.instance.holder.GetComponent<RectTransform>().rect.height);
    }
}
