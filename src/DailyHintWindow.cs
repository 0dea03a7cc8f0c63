/*
 * Shows the daily login reward window as a modal over MessageDialog's shared background and lists
 * five days of coin rewards from User.login_streak_value. It marks progress up to the current
 * zero-based day. The collect button sends the daily request through BestHTTPScript. GiveReward,
 * when called, animates that day's check mark, then the window hides and the coin animation plays.
 * Hiding fades the background, and only after the fade completes is the panel deactivated and
 * released from MessageDialog.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DailyHintWindow : MonoBehaviour
{
    public static DailyHintWindow instance;
    public GameObject DailyWindowPanel;

    /// <summary>
    /// Every per-day array below must have at least this many entries, since
    /// PopulateDailyHintWindow indexes them up to 4.
    /// </summary>
    int totalDays = 5;
    int currentDay = 0;

    public Button btnCollect;
    public Text[] dayTexts;
    public Text[] hintsTexts;
    public Image[] bgImages;
    public GameObject[] checkIcons;
    public GameObject[] hintIcons;
    public Sprite[] bgSprites;

    public enum DailyRewardType
    {
        HINT,
        COIN,
        GEM,
        XP
    }

    private void Awake()
    {
        instance = this;
    }

    public void ShowDailyHint(int _currentDay)
    {
        currentDay = _currentDay;

        MessageDialog.instance.activePanel = DailyWindowPanel;
        PopulateDailyHintWindow();

        MessageDialog.instance.BGPanel.enabled = true;
        // Stops any running fade on the shared background so it doesn't compete with this one.
        MessageDialog.instance.BGPanel.DOKill();
        MessageDialog.instance.BGPanel.DOFade(.5f, .3f);
        this.transform.DOScale(1, .3f).SetEase(Ease.OutBack);

        Camera.main.transform.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = true;

    }

    void PopulateDailyHintWindow()
    {
        for (int i = 0; i < totalDays; i++)
        {
            dayTexts[i].text = Localization.GetText("DAYx", i + 1);
            hintsTexts[i].text = Localization.GetText("xCOINSLOWER", User.login_streak_value[i]);
        }

        // Example with currentDay 2: days 0 and 1 get bgSprites[0] and a visible check, day 2 gets
        // bgSprites[1], and days 3 and 4 get bgSprites[2]; currentDay must stay below totalDays.
        for (int i = 0; i < currentDay; i++)
        {
            bgImages[i].sprite = bgSprites[0];
            checkIcons[i].transform.localScale = Vector3.one;
        }

        bgImages[currentDay].sprite = bgSprites[1];

        for (int i = currentDay + 1; i < totalDays; i++)
        {
            bgImages[i].sprite = bgSprites[2];
        }
    }


    public void HideDailyHint()
    {
        MessageDialog.instance.BGPanel.DOKill();
        MessageDialog.instance.BGPanel.DOFade(0, .3f).OnComplete(DisablePanel);
        this.transform.DOScale(0, .3f).SetEase(Ease.OutExpo);
        Camera.main.transform.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>().enabled = false;
    }

    void DisablePanel()
    {
        MessageDialog.instance.activePanel = null;
        MessageDialog.instance.BGPanel.enabled = false;
        DailyWindowPanel.SetActive(false);
    }

    public void OnCollectButtonClicked()
    {
        AudioManager.instance.PlaySound(0);

        // Disabled before the request so further taps on this button send no more requests.
        btnCollect.GetComponent<Button>().interactable = false;

        BestHTTPScript.PostRequestDaily();
    }

    public void GiveReward()
    {
        checkIcons[currentDay].transform.DOScale(1, .5f).SetEase(Ease.OutBack).OnComplete(OnCheckAnimCompleted);
    }

    void OnCheckAnimCompleted()
    {
        instance.HideDailyHint();
        GameManager.instance.ShowCoinAnimation(User.login_streak_value[currentDay], User.TransactionType.DAILY);

    }
}
