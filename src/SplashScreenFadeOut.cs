/*
 * Waits one second after the scene starts, then fades the splash background, logo, progress bar
 * parts, loading text and version text to transparent together. It deactivates this object once
 * the background fade ends.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class SplashScreenFadeOut : MonoBehaviour
{
    public Image BG;
    public Image WCLogo;
    public ProgressBarItem progressBar;
    public Text loadingText;
    public Text versionText;
    private float fadeOutTime = 1.5f;

    private void Start()
    {
        loadingText.text = Localization.GetText("LOADING").ToUpper();
        StartCoroutine("FadeOut");
    }

    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(1f);

        // Only the background tween carries the completion callback. All the tweens share
        // fadeOutTime, so they end together and the object is hidden after 1.5 s of fading.
        BG.DOFade(0f, fadeOutTime).OnComplete(HideSplash);

        WCLogo.DOFade(0f, fadeOutTime);
        progressBar.GetComponent<Image>().DOFade(0f, fadeOutTime);
        progressBar.transform.GetChild(0).GetComponent<Image>().DOFade(0f, fadeOutTime);
        progressBar.transform.GetChild(1).GetComponent<Image>().DOFade(0f, fadeOutTime);
        loadingText.DOFade(0f, fadeOutTime);
        versionText.DOFade(0f, fadeOutTime);
    }

    void HideSplash()
    {
        this.gameObject.SetActive(false);
    }
}
