/*
 * Holds one blank letter's word index and its UI image and texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlankLetter : MonoBehaviour
{
    public int wordIndex;
    public Image letterImage;
    public Text letterText;
    public Text hintLetterText;
    
   
}
