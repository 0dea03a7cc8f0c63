/*
 * Holds one puzzle's letter grid, words, categories, placement lists and grid size.
 */
using System.Collections.Generic;

[System.Serializable]
public class PuzzleData{
    public char[,] chars;
    public List<string> words;
    public List<string> categories;
    public List<List<object>> placement;
    public int rows;
    public int columns;
}
