/*
 * Fills one row: the language name is looked up by its upper-cased key and re-cased, while level
 * and puzzle are shown as given.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserStateRowPrefab : MonoBehaviour {

    public Text languageText, levelText, puzzleText;
    
    public void SetRow(string language, string level, string puzzle)
    {
        languageText.text = User.FirstCharToUpper(Localization.GetText(language.ToUpper()));
        levelText.text = level;
        puzzleText.text = puzzle;
    }
}
