/*
 * Shows its letter in the attached Text on Start and keeps its row and column alongside.
 */
using UnityEngine;

using UnityEngine.UI;

[System.Serializable]
public class PuzzleIconLetter : MonoBehaviour
{
    public char letter;
    public int row, column;
    // Use this for initialization
    void Start () {
        GetComponent<Text>().text = letter.ToString();
    }
		
}
