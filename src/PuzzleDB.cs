/*
 * Loads the puzzle database for a language from a JSON text asset in Resources and turns it into
 * typed objects. PuzzleDB.Load clears the static level list, reads the version and builds one
 * LevelOfPuzzle per entry in "levels". Each level then builds a Puzzle per entry in its "puzzles",
 * passing its height, its width, a 1-based index and its level number. Fields are read by direct
 * key lookup and casts, so a missing key or a value of the wrong shape throws during loading.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class LevelOfPuzzle
{
    public LevelOfPuzzle(Dictionary<string, object> root)
    {
        Puzzles = new List<Puzzle>();

        Level = System.Convert.ToInt32(root["level"]);
        levelHint = System.Convert.ToInt32(root["levelHint"]);

        width = System.Convert.ToInt32(root["width"]);
        height = System.Convert.ToInt32(root["height"]);
        levelName = root["levelName"].ToString();
        description = root["description"].ToString();
        List<object> puzzles = (List<object>)root["puzzles"];

        for (int i = 0; i < puzzles.Count; i++)
        {
            // Height becomes the puzzle's row count and width its column count; the index passed
            // is i + 1, so the first puzzle is numbered 1.
            Puzzle p = new Puzzle((Dictionary<string, object>)puzzles[i], height, width, i + 1,Level);
            Puzzles.Add(p);
        }
    }

    public List<Puzzle> Puzzles { get; private set; }

    public int Level { get; private set; }
    public int levelHint { get; private set; }
    public string levelName { get; private set; }
    public string description { get; private set; }
    public int width { get; private set; }
    public int height { get; private set; }
}

public class Puzzle
{
    public Puzzle(Dictionary<string, object> root, int row, int column, int index,int level)
    {
        Row = row;
        Column = column;
        Index = index;
        Level = level;
        List<object> words = (List<object>)root["words"];
        Words = new List<string>();
        Categories = new List<string>();

        // Words and Categories stay parallel: entry i of each comes from the "w" and "c" of the
        // same word object.
        for (int i = 0; i < words.Count; i++)
        {
            Dictionary<string, object> word = (Dictionary<string, object>)words[i];
            Words.Add(word["w"].ToString());
            Categories.Add(word["c"].ToString());
        }

        string chars = root["chars"].ToString();

        Chars = new char[row, column];
        int _i = 0;

        // Fill the grid row by row from the flat string, e.g. 2 rows, 3 columns and "ABCDEF" give
        // ABC over DEF. A string shorter than row x column throws, and extra characters are
        // ignored.
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < column; j++)
            {
                Chars[i, j] = chars[_i];
                _i++;
            }
        }

        Placement = new List<List<object>>();

        // Each placement entry is kept as the raw list from the JSON, unconverted.
        List<object> lo = (List<object>)root["placement"];

        for (int i = 0; i < lo.Count; i++)
        {
            List<object> ttt = new List<object>();
            ttt = (List<object>)lo[i];
            Placement.Add(ttt);

        }

    }

    public int Level
    {
        get; private set;
    }

    public int Index
    {
        get; private set;
    }

    public int Row
    {
        get; private set;
    }

    public int Column
    {
        get; private set;
    }

    public char[,] Chars
    {
        get; private set;
    }

    public List<string> Words
    {
        get; private set;
    }

    public List<string> Categories
    {
        get; private set;
    }

    public List<List<object>> Placement
    {
        get; private set;
    }

}

public static class PuzzleDB
{
    public static int DataVersion { get; private set; }

    private static List<LevelOfPuzzle> levels = new List<LevelOfPuzzle>();
    public static List<LevelOfPuzzle> Levels { get { return levels; } }

    public static void Load(string lang)
    {
        Debug.Log("Loading " + lang + "...");

        // Clearing first makes a repeated Load replace the levels instead of appending to them.
        levels.Clear();
        // Resources.Load returns null when no asset exists at Puzzles/<lang>, and reading its text
        // on the next line then fails.
        var asset = Resources.Load<TextAsset>(string.Format("Puzzles/{0}", lang));
        string jsonString = asset.text;

        var jsonRoot = (Dictionary<string, object>)Json.Deserialize(jsonString);
        DataVersion = System.Convert.ToInt32(jsonRoot["version"]);

        List<object> lvlJson = (List<object>)jsonRoot["levels"];
        foreach (object obj in lvlJson)
        {
            LevelOfPuzzle question = new LevelOfPuzzle((Dictionary<string, object>)obj);
            levels.Add(question);
        }
    }
}
