/*
 * Ends this tutorial step: it stops and hides the shared pointing hand, hides the puzzle button
 * and this overlay, and clears the dialog's active panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Tutorial0 : MonoBehaviour {
    public Image bg;
	public GameObject playButton;
    public GameObject levelButton;
    public GameObject puzzleButton;

    public void EndTutorial()
    {        
		GameManager.instance.hand.transform.DOKill(false);
		GameManager.instance.hand.SetActive(false);
        puzzleButton.SetActive(false);
        gameObject.SetActive(false);
        MessageDialog.instance.activePanel = null;
    }
}
