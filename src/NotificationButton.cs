/*
 * Keeps a push-notification toggle in step with a saved "notification" preference, where 1 means
 * on and 0 off, and on is the default when nothing is saved. Start restores the combo box and
 * OneSignal subscription from that value. Each click flips the flag, saves it, then updates the
 * box and the subscription.
 */
using UnityEngine;

public class NotificationButton : MonoBehaviour {
    public bool isNotificationOn;

    public ComboBox comboBox;

    void Start()
    {
        comboBox.Switch(PlayerPrefs.GetInt("notification", 1));

        if (PlayerPrefs.GetInt("notification", 1) == 1)
        {
            isNotificationOn = true;
            OneSignal.SetSubscription(true);
        }
        else
        {
            isNotificationOn = false;
            OneSignal.SetSubscription(false);
        }
    }

    public void OnPointerClick()
    {
        if (isNotificationOn)
        {
            isNotificationOn = false;
            PlayerPrefs.SetInt("notification", 0);
            comboBox.Switch(0);
            OneSignal.SetSubscription(false);
        }
        else
        {
            isNotificationOn = true;
            PlayerPrefs.SetInt("notification", 1);
            comboBox.Switch(1);
            OneSignal.SetSubscription(true);
        }

        // Read back after the write, so User.notification matches the saved value.
        User.notification = PlayerPrefs.GetInt("notification");

		AudioManager.instance.PlaySound (0);
    }
}
