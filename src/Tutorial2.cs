/*
 * Animates the shared pointing hand toward the letter button and then toward the category button.
 * Each pair of animation methods calls the other on completion, so the bobbing loop runs until its
 * tweens are killed. LetterClicked kills the first loop, hides the overlay and the hand for half a
 * second, then starts the second loop.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class Tutorial2 : MonoBehaviour {

    public Image bg;
    public GameObject btn_letter;
    public GameObject btn_category;
    		
    /// <summary>
    /// The hand moves from (-400, -800) to (-350, -850) in 0.75 s, and StartAnim2 brings it back,
    /// so one bob takes 1.5 s.
    /// </summary>
    public void StartAnim1()
    {        
		GameManager.instance.hand.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 225f));
		GameManager.instance.hand.transform.localPosition = new Vector3(-400f, -800f, 0f);
		GameManager.instance.hand.transform.DOLocalMove(new Vector3(-350f, -850f, 0f), 0.75f).SetEase(Ease.InSine).OnComplete(StartAnim2);		
    }

    void StartAnim2()
    {
		GameManager.instance.hand.transform.DOLocalMove(new Vector3(-400f, -800f, 0f), 0.75f).SetEase(Ease.OutSine).OnComplete(StartAnim1);
    }

    void StartAnim3()
    {
		GameManager.instance.hand.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 135f));
		GameManager.instance.hand.transform.localPosition = new Vector3(400f, -800f, 0f);
		GameManager.instance.hand.transform.DOLocalMove(new Vector3(350f, -850f, 0f), 0.75f).SetEase(Ease.InSine).OnComplete(StartAnim4);
    }
  
    void StartAnim4()
    {
		GameManager.instance.hand.transform.DOLocalMove(new Vector3(400f, -800f, 0f), 0.75f).SetEase(Ease.OutSine).OnComplete(StartAnim3);
    }

    public void LetterClickedInit()
    {
        StartCoroutine(LetterClicked());

    }
    IEnumerator LetterClicked()
    {
        btn_letter.SetActive(false);
        bg.enabled = false;
		GameManager.instance.hand.GetComponent<Image>().enabled = false;
		// Killing the hand's tweens stops the first loop. Without this, its chained callbacks
		// would keep running alongside the loop started by StartAnim3.
		GameManager.instance.hand.transform.DOKill(false);
        yield return new WaitForSeconds(0.5f);

        bg.enabled = true;
        btn_category.SetActive(true);
		GameManager.instance.hand.GetComponent<Image>().enabled = true;
		StartAnim3();
    }
    /// <summary>
    /// Kills the hand's tweens first so that no completion callback restarts a bobbing loop after
    /// the tutorial is closed.
    /// </summary>
    public void EndTutorial()
    {   
		GameManager.instance.hand.transform.DOKill(false);        
		GameManager.instance.hand.SetActive(false);
        gameObject.SetActive(false);
        MessageDialog.instance.activePanel = null;
    }

}
