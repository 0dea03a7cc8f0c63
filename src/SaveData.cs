/*
 * Holds game state marked serializable. Per language it keeps hint integer arrays and category
 * flag arrays, each keyed by an integer, along with a list of transaction strings and three
 * spin-wheel arrays for slot names, values and percentages.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveData
{
    public Dictionary<int, int[]> hintsDictEnglish;
    public Dictionary<int, int[]> hintsDictGerman;
    public Dictionary<int, int[]> hintsDictSpanish;
    public Dictionary<int, int[]> hintsDictTurkish;


    public Dictionary<int, bool[]> categoriesDictEnglish;
    public Dictionary<int, bool[]> categoriesDictGerman;
    public Dictionary<int, bool[]> categoriesDictSpanish;
    public Dictionary<int, bool[]> categoriesDictTurkish;

    public List<string> transactionData;

    public string[]  spin_wheel_slot_name;
    public int[] spin_wheel_slot_value;
    public int[] spin_wheel_slot_percentage;
}
