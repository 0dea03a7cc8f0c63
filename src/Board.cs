/*
 * Runs one letter-grid word puzzle: ReadPuzzleData loads a puzzle from PuzzleDB, and PrepareBoard
 * sizes the layout, builds the tiles and answer slots, and restores saved hints. Update chains
 * neighbouring tiles under a held pointer. ValidateWord then either flies a matched word into its
 * slots via RepositionLetters and DropLetters or counts an error. letters2D, blankWords, userWord,
 * foundWordsDict and undoArrayList are shared by these steps, and Undo rebuilds the grid from the
 * newest snapshot. Hints cost 25 coins and are saved per puzzle in per-language dictionaries.
 * ClearBoard must run before the next ReadPuzzleData, because it walks the grid with the current
 * sizes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Fabric.Crashlytics;
using LitJson;
using view.common;

[Serializable]
public class Board : MonoBehaviour
{
    public GameObject letterPrefab;
    public GameObject blankLetterPrefab;
    public GameObject blankWordItem;
    public GameObject blankWordPanel;
    public GameObject blankWordList;
    public GameObject letterPanel;
    /// <summary>
    /// Blank answer words in the panel view, indexed by word index as in currentPuzzleData.words;
    /// ReadPuzzleData starts a fresh list for each puzzle.
    /// </summary>
    public List<GameObject> blankWords;
    /// <summary>
    /// Count of words currently solved; RepositionLetters compares it with the word count to detect
    /// completion, and Undo decrements it.
    /// </summary>
    public int noOfWordsFound = 0;
    /// <summary>
    /// Maps a solved word's index to the text the player traced; Undo takes its last enumerated
    /// entry as the word to take back.
    /// </summary>
    public Dictionary<int, string> foundWordsDict;
    /// <summary>
    /// These layout values are overwritten by PrepareBoard for each known grid shape;
    /// CreateLetters2D then shifts firstCellX or firstCellY again to centre non-square grids.
    /// </summary>
    public float letterWidth;
    public float letterGap;
    public float firstCellX;
    public float firstCellY;
    public int fontSize;
    public int colliderWidth;
    public Button undoButton;
    public Button viewButton;
    public Button letterHintButton;
    public Button categoryHintButton;

    /// <summary>
    /// Set in Awake so other components can reach the board.
    /// </summary>
    public static Board instance;

    /// <summary>
    /// Blank-slot layout defaults. PrepareBoard replaces them for every grid shape it recognises,
    /// and a shape it does not recognise keeps whatever values were there before.
    /// </summary>
    private int blankLettersInARow = 17;
    private float blankLetterWidth = 62f;
    private float blankWordOffsetX = -500f;
    private float blankWordOffsetY = -470f;
    private int blankLetterFontSize = 32;
    private float blankWordGap = 120f;

    /// <summary>
    /// Tile grid indexed [column][row], where index 0 is the bottom row; a cell becomes null once
    /// its tile has left the grid.
    /// </summary>
    public List<List<GameObject>> letters2D;
    /// <summary>
    /// One cloned grid snapshot per solved word, pushed by ValidateWord before the tiles change and
    /// popped by Undo.
    /// </summary>
    public List<List<List<GameObject>>> undoArrayList;

    public PuzzleData currentPuzzleData;

    /// <summary>
    /// Per-puzzle hint usage under the key level * 10 + puzzle, holding the number of letters
    /// revealed per word. CreateSaveDict points this field at the save data's dictionary for the
    /// current language, so edits here are what SaveLoad.saveGameState writes.
    /// </summary>
    private Dictionary<int, int[]> saveHintDict;
    /// <summary>
    /// Same key as saveHintDict, with one flag per word telling whether its category was revealed.
    /// </summary>
    private Dictionary<int, bool[]> saveCategoryDict;

    public Sprite activeLetterSprite;
    public Sprite blankLetterSprite;

    public Text userWordText;
    /// <summary>
    /// Tiles picked in the current drag, in pick order. ValidateWord clears it on a miss, and
    /// RepositionLetters destroys its tiles and clears it on a hit.
    /// </summary>
    public List<Letter> userWord;

    /// <summary>
    /// One parent object per placement line; blank words are re-parented under these so
    /// CenterBlankWords can shift a whole line at once.
    /// </summary>
    public List<GameObject> blankWordLines;

    /// <summary>
    /// Wrong-word count for the current puzzle; IncrementError shows a help dialog on each multiple
    /// of 20, and ClearBoard resets it.
    /// </summary>
    private int errorCount = 0;

    /// <summary>
    /// Whole seconds of Time.time when the board was prepared and when the puzzle was completed;
    /// their difference is reported as spent_time.
    /// </summary>
    private int startTime;
    private int endTime;

    /// <summary>
    /// Index 0 is the view button icon used with the panel view, index 1 the icon used with the
    /// list view.
    /// </summary>
    public Sprite[] viewButtonSprites;

    /// <summary>
    /// Creates the collections that persist across puzzles; blankWords and letters2D are instead
    /// created per puzzle.
    /// </summary>
    void Awake()
    {
        instance = this;
        undoArrayList = new List<List<List<GameObject>>>();
        foundWordsDict = new Dictionary<int, string>();
        blankWordLines = new List<GameObject>();
        userWord = new List<Letter>();
    }

    /// <summary>
    /// Dictionary is a reference type, so the fields share the save data's dictionaries rather than
    /// copying them. A language code matching none of the four branches leaves both fields as they
    /// were. A null is replaced by a fresh empty dictionary that the save data does not hold.
    /// </summary>
    public void CreateSaveDict()
    {
        if (Localization.LanguageCode == "English")
        {
            saveHintDict = GameManager.instance.saveData.hintsDictEnglish;
            saveCategoryDict = GameManager.instance.saveData.categoriesDictEnglish;
        }
        else if (Localization.LanguageCode == "German")
        {
            saveHintDict = GameManager.instance.saveData.hintsDictGerman;
            saveCategoryDict = GameManager.instance.saveData.categoriesDictGerman;
        }
        else if (Localization.LanguageCode == "Spanish")
        {
            saveHintDict = GameManager.instance.saveData.hintsDictSpanish;
            saveCategoryDict = GameManager.instance.saveData.categoriesDictSpanish;
        }
        else if (Localization.LanguageCode == "Turkish")
        {
            saveHintDict = GameManager.instance.saveData.hintsDictTurkish;
            saveCategoryDict = GameManager.instance.saveData.categoriesDictTurkish;
        }

        if (saveHintDict == null)
            saveHintDict = new Dictionary<int, int[]>();
        if (saveCategoryDict == null)
            saveCategoryDict = new Dictionary<int, bool[]>();
    }

    /// <summary>
    /// Copies chars, words, categories and placement from PuzzleDB, and the grid size from the
    /// level. The Crashlytics keys read GameManager's selection rather than the arguments.
    /// ClearBoard is what destroys the previous puzzle's objects before blankWords is replaced
    /// here.
    /// </summary>
    public void ReadPuzzleData(int levelNo, int puzzleNo)
    {
        Crashlytics.SetKeyValue("current_level", GameManager.instance.selectedLevel.ToString());
        Crashlytics.SetKeyValue("current_puzzle", GameManager.instance.selectedPuzzle.ToString());

        currentPuzzleData = new PuzzleData();
        currentPuzzleData.chars = PuzzleDB.Levels[levelNo].Puzzles[puzzleNo].Chars;
        currentPuzzleData.words = PuzzleDB.Levels[levelNo].Puzzles[puzzleNo].Words;
        currentPuzzleData.categories = PuzzleDB.Levels[levelNo].Puzzles[puzzleNo].Categories;
        currentPuzzleData.placement = PuzzleDB.Levels[levelNo].Puzzles[puzzleNo].Placement;
        currentPuzzleData.columns = PuzzleDB.Levels[levelNo].width;
        currentPuzzleData.rows = PuzzleDB.Levels[levelNo].height;

        blankWords = new List<GameObject>();

        PrepareBoard();
    }

    /// <summary>
    /// Selects tile and slot sizes from the row and column counts. Each branch pairs a row count
    /// with a column count equal to it or one less, except two rows, which ignores columns. Later
    /// steps rely on the order below: tiles and blank words exist before the view is chosen, the
    /// list view is populated before saved hints are replayed into it, and the save dictionaries
    /// are bound before they are read.
    /// </summary>
    void PrepareBoard()
    {
        if (currentPuzzleData.rows == 2)
        {
            letterWidth = 556;
            letterGap = 30;

            firstCellX = -293;
            firstCellY = -130;

            fontSize = 225;

            colliderWidth = 300;

            blankLetterWidth = 180;
            blankLettersInARow = 4;
            blankWordOffsetX = -296;
            blankWordOffsetY = -660;
            blankLetterFontSize = 84;
            blankWordGap = 300;
        }
        else if (currentPuzzleData.rows == 3)
        {
            if (currentPuzzleData.columns == 2)
            {
                letterWidth = 364;
                letterGap = 25;

                firstCellX = -376;
                firstCellY = -240;

                fontSize = 175;

                colliderWidth = 210;

                blankLetterWidth = 142.85f;
                blankLettersInARow = 9;
                blankWordOffsetX = -627;
                blankWordOffsetY = -519;
                blankLetterFontSize = 72;
                blankWordGap = 235;
            }
            else if (currentPuzzleData.columns == 3)
            {
                letterWidth = 364;
                letterGap = 25;

                firstCellX = -390;
                firstCellY = -240;

                fontSize = 175;

                colliderWidth = 210;

                blankLetterWidth = 142.85f;
                blankLettersInARow = 9;
                blankWordOffsetX = -628;
                blankWordOffsetY = -550;
                blankLetterFontSize = 72;
                blankWordGap = 235;
            }
        }
        else if (currentPuzzleData.rows == 4)
        {
            if (currentPuzzleData.columns == 3)
            {
                letterWidth = 270.5f;
                letterGap = 20;

                firstCellX = -426;
                firstCellY = -290;

                fontSize = 125;

                colliderWidth = 160;

                blankLetterWidth = 100;
                blankLettersInARow = 10;
                blankWordOffsetX = -494;
                blankWordOffsetY = -510;
                blankLetterFontSize = 44;
                blankWordGap = 160;
            }
            else if (currentPuzzleData.columns == 4)
            {
                letterWidth = 270.5f;
                letterGap = 20;

                firstCellX = -440;
                firstCellY = -290;

                fontSize = 125;

                colliderWidth = 160;

                blankLetterWidth = 100;
                blankLettersInARow = 10;
                blankWordOffsetX = -499;
                blankWordOffsetY = -510;
                blankLetterFontSize = 44;
                blankWordGap = 160;
            }
        }
        else if (currentPuzzleData.rows == 5)
        {
            if (currentPuzzleData.columns == 4)
            {
                letterWidth = 212.4f;
                letterGap = 20;

                firstCellX = -468.8f;
                firstCellY = -325;

                fontSize = 100;

                colliderWidth = 130;

                blankLetterWidth = 83.33f;
                blankLettersInARow = 12;
                blankWordOffsetX = -518;
                blankWordOffsetY = -510;
                blankLetterFontSize = 44;
                blankWordGap = 160;
            }
            else if (currentPuzzleData.columns == 5)
            {
                letterWidth = 212.4f;
                letterGap = 20;

                firstCellX = -468.8f;
                firstCellY = -325;

                fontSize = 100;

                colliderWidth = 130;

                blankLetterWidth = 83.33f;
                blankLettersInARow = 12;
                blankWordOffsetX = -509;
                blankWordOffsetY = -510;
                blankLetterFontSize = 44;
                blankWordGap = 160;
            }
        }
        else if (currentPuzzleData.rows == 6)
        {
            if (currentPuzzleData.columns == 5)
            {
                letterWidth = 177.83f;
                letterGap = 15;

                firstCellX = -488.325f;
                firstCellY = -340;

                fontSize = 80;

                colliderWidth = 120;

                blankLetterWidth = 66.67f;
                blankLettersInARow = 15;
                blankWordOffsetX = -527;
                blankWordOffsetY = -490;
                blankLetterFontSize = 40;
                blankWordGap = 120;
            }
            else if (currentPuzzleData.columns == 6)
            {
                letterWidth = 177.83f;
                letterGap = 15;

                firstCellX = -488.325f;
                firstCellY = -340;

                fontSize = 80;

                colliderWidth = 120;

                blankLetterWidth = 66.67f;
                blankLettersInARow = 15;
                blankWordOffsetX = -519;
                blankWordOffsetY = -490;
                blankLetterFontSize = 40;
                blankWordGap = 120;
            }
        }
        else if (currentPuzzleData.rows == 7)
        {
            if (currentPuzzleData.columns == 6)
            {
                letterWidth = 150.285f;
                letterGap = 15;

                firstCellX = -498f;
                firstCellY = -355;

                fontSize = 70;

                colliderWidth = 110;

                blankLetterWidth = 55.55f;
                blankLettersInARow = 18;
                blankWordOffsetX = -527;
                blankWordOffsetY = -495;
                blankLetterFontSize = 32;
                blankWordGap = 120;
            }
            else if (currentPuzzleData.columns == 7)
            {
                letterWidth = 150.285f;
                letterGap = 15;

                firstCellX = -498f;
                firstCellY = -355;

                fontSize = 70;

                colliderWidth = 110;

                blankLetterWidth = 55.55f;
                blankLettersInARow = 18;
                blankWordOffsetX = -518;
                blankWordOffsetY = -495;
                blankLetterFontSize = 32;
                blankWordGap = 120;
            }
        }
        else if (currentPuzzleData.rows == 8)
        {
            if (currentPuzzleData.columns == 7)
            {
                letterWidth = 134f;
                letterGap = 10;

                firstCellX = -503f;
                firstCellY = -355;

                fontSize = 70;

                colliderWidth = 110;

                blankLetterWidth = 55.55f;
                blankLettersInARow = 19;
                blankWordOffsetX = -554;
                blankWordOffsetY = -495;
                blankLetterFontSize = 32;
                blankWordGap = 120;
            }
            else if (currentPuzzleData.columns == 8)
            {
                letterWidth = 134f;
                letterGap = 10;

                firstCellX = -503f;
                firstCellY = -355;

                fontSize = 70;

                colliderWidth = 110;

                blankLetterWidth = 55.55f;
                blankLettersInARow = 19;
                blankWordOffsetX = -548;
                blankWordOffsetY = -495;
                blankLetterFontSize = 32;
                blankWordGap = 120;
            }
        }

        CreateLetters2D();
        CreateBlankWords();
        ChangeBlankWordView(GameManager.instance.blankWordsViewType);
        CreateSaveDict();
        StartCoroutine(AppearLetters());
        LoadUsedHints();
        LoadRevealedCategories();

        // The view button starts disabled below level 8. ToggleViewButton(true) itself enables
        // from level 5, so on levels 5 to 7 the button becomes usable after the first found word.
        if (GameManager.instance.selectedLevel < 8)
        {
            ToggleViewButton(false);
        }
        else
        {
            ToggleViewButton(true);
        }

        // Undo has nothing to take back yet; the hint buttons open because saved hints are
        // replayed just above.
        undoButton.interactable = false;
        letterHintButton.interactable = true;
        categoryHintButton.interactable = true;

        // Truncated to whole seconds; PuzzleComplete subtracts this from endTime.
        startTime = (int)Time.time;
    }

    /// <summary>
    /// Builds one list per column. chars is read top row first (r = 0), and each new tile is
    /// inserted at index 0, so list index k ends up holding the tile whose Letter.row is k, with 0
    /// at the bottom.
    /// </summary>
    void CreateLetters2D()
    {
        letters2D = new List<List<GameObject>>();

        // Centres a non-square grid by moving the first cell half a tile per missing column or
        // row. With 4 rows, 3 columns and letterWidth 270.5, firstCellX goes from -426 to -426 +
        // 270.5 / 2 = -290.75. The gap is not included in the shift.
        if (currentPuzzleData.rows > currentPuzzleData.columns)
        {
            firstCellX += (currentPuzzleData.rows - currentPuzzleData.columns) * letterWidth / 2;
        }
        else if (currentPuzzleData.rows < currentPuzzleData.columns)
        {
            firstCellY += (currentPuzzleData.columns - currentPuzzleData.rows) * letterWidth / 2;
        }

        for (int c = 0; c < currentPuzzleData.columns; c++)
        {
            List<GameObject> row = new List<GameObject>();
            letters2D.Add(row);
            for (int r = 0; r < currentPuzzleData.rows; r++)
            {
                // Column c sets x and data row r sets y, with r = 0 placed highest: y = firstCellY
                // + (rows - r - 1) * (letterWidth + letterGap).
                Vector3 targetPos = new Vector3(firstCellX + (c) * (letterWidth + letterGap), firstCellY + (currentPuzzleData.rows - r - 1) * (letterWidth + letterGap), 0f);

                GameObject letterObj = Instantiate(letterPrefab, Vector3.zero, Quaternion.identity, letterPanel.transform);
                letterObj.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(letterWidth, letterWidth);
                letterObj.transform.localPosition = targetPos;
                // Tiles start at zero scale; AppearLetters grows them to full size.
                letterObj.transform.localScale = Vector3.zero;
                letterObj.GetComponentInChildren<Text>().text = currentPuzzleData.chars[r, c].ToString();
                letterObj.GetComponent<Letter>().letter = currentPuzzleData.chars[r, c];
                letterObj.GetComponent<Letter>().row = currentPuzzleData.rows - r - 1;
                letterObj.GetComponent<Letter>().column = c;
                letterObj.GetComponentInChildren<Text>().fontSize = fontSize;
                letterObj.GetComponent<BoxCollider2D>().size = new Vector2(colliderWidth, colliderWidth);
                row.Insert(0, letterObj);
            }
        }
    }

    /// <summary>
    /// Pops tiles in column by column, bottom to top, starting a 0.3 s scale tween every 0.01 s.
    /// Half a second later it starts a tutorial: on level 0 puzzle 0 every time, and on level 0
    /// puzzle 1 only while PlayerPrefs has no tutorial2 key.
    /// </summary>
    IEnumerator AppearLetters()
    {
        for (int c = 0; c < currentPuzzleData.columns; c++)
        {
            for (int r = 0; r < currentPuzzleData.rows; r++)
            {
                letters2D[c][r].transform.DOScale(1f, 0.3f).SetEase(Ease.OutQuad);
                yield return new WaitForSeconds(0.01f);
            }
        }

        if (GameManager.instance.selectedLevel == 0 && GameManager.instance.selectedPuzzle == 0)
        {
            yield return new WaitForSeconds(0.5f);
            StartCoroutine("StartTutorial1");
        }
        else if (!PlayerPrefs.HasKey("tutorial2") && GameManager.instance.selectedLevel == 0 && GameManager.instance.selectedPuzzle == 1)
        {
            yield return new WaitForSeconds(0.5f);
            StartTutorial2();
        }
    }
    /// <summary>
    /// Scripted demo for a two-by-two grid. Input is blocked while each tile is selected in turn,
    /// top row left to right and then the bottom row, with the hand sliding to the next tile during
    /// each 0.8 s pause. Selections are cleared and input re-enabled at the end.
    /// </summary>
    IEnumerator StartTutorial1()
    {
        GameManager.instance.userInteractionEnabled = false;

        GameManager.instance.tutorial1GO.SetActive(true);
        GameManager.instance.StartHandAnimAppear(new Vector3(-300f, 350f, 0f), 0.5f, 1.5f);
        yield return new WaitForSeconds(0.5f);

        for (int r = currentPuzzleData.rows - 1; r >= 0; r--)
        {
            for (int c = 0; c < currentPuzzleData.columns; c++)
            {
                letters2D[c][r].GetComponent<Letter>().isSelected = true;
                // Here r = 1 is the top row, since letters2D index 0 is the bottom. The hand moves
                // from top-left to top-right, then bottom-left, then bottom-right, and disappears
                // after the last tile.
                if (r == 1 && c == 0)
                {
                    GameManager.instance.hand.transform.DOLocalMove(new Vector3(300f, 350f, 0f), 0.8f).SetEase(Ease.Linear);
                }
                else if (r == 1 && c == 1)
                {
                    GameManager.instance.hand.transform.DOLocalMove(new Vector3(-300f, -250f, 0f), 0.8f).SetEase(Ease.Linear);
                }
                else if (r == 0 && c == 0)
                {
                    GameManager.instance.hand.transform.DOLocalMove(new Vector3(300f, -250f, 0f), 0.8f).SetEase(Ease.Linear);
                }
                else if (r == 0 && c == 1)
                {
                    GameManager.instance.StartHandAnimDisappear(0.8f, 1.5f);
                }

                yield return new WaitForSeconds(0.8f);
            }
        }

        for (int r = currentPuzzleData.rows - 1; r >= 0; r--)
        {
            for (int c = 0; c < currentPuzzleData.columns; c++)
            {
                letters2D[c][r].GetComponent<Letter>().isSelected = false;
            }
        }

        GameManager.instance.userInteractionEnabled = true;
    }
    /// <summary>
    /// Setting activePanel to this object stops grid picking while the overlay runs, because Update
    /// only raycasts while activePanel is null.
    /// </summary>
    void StartTutorial2()
    {
        GameManager.instance.tutorial2GO.SetActive(true);
        MessageDialog.instance.activePanel = gameObject;
        GameManager.instance.tutorial2GO.GetComponent<Tutorial2>().btn_letter.SetActive(true);
        GameManager.instance.hand.SetActive(true);
        GameManager.instance.tutorial2GO.GetComponent<Tutorial2>().StartAnim1();
    }

    /// <summary>
    /// Creates every blank word, then places them on lines, centres each line and lights the first
    /// unguessed word; centring works on the lines CalculateBlankWordPositions creates.
    /// </summary>
    void CreateBlankWords()
    {
        for (int i = 0; i < currentPuzzleData.words.Count; i++)
        {
            CreateBlankWord(i);
        }

        CalculateBlankWordPositions();
        CenterBlankWords();
        HighlightNextBlankWord();
    }

    /// <summary>
    /// Instantiates word i under blankWordPanel and appends one blank slot per character, spaced
    /// 1.1 slot widths apart (a width of 62 gives 68.2). The rest of this class reads slot j as
    /// child j + 1, leaving child 0 to the item's own first child (a Text in RevealCategory).
    /// </summary>
    public void CreateBlankWord(int i)
    {
        GameObject BlankWordGO = Instantiate(blankWordItem, Vector3.zero, Quaternion.identity, blankWordPanel.transform);

        BlankWord blankWordComponent = BlankWordGO.GetComponent<BlankWord>();
        blankWordComponent.wordIndex = i;
        blankWordComponent.Word = currentPuzzleData.words[i];
        blankWordComponent.Category = currentPuzzleData.categories[i];
        blankWordComponent.blankLetterWidth = blankLetterWidth;

        blankWords.Add(BlankWordGO);

        for (int j = 0; j < currentPuzzleData.words[i].Length; j++)
        {
            float targetX = j * (blankWordComponent.blankLetterWidth * 1.1f);

            GameObject blankLetterGO = Instantiate(blankLetterPrefab, Vector3.zero, Quaternion.identity, blankWordComponent.transform);
            blankLetterGO.transform.localPosition = new Vector3(targetX, 0f, 0f);

            BlankLetter blankLetter = blankLetterGO.GetComponent<BlankLetter>();

            Text txt = blankLetter.letterText;

            // The same character goes into both texts: hintLetterText shows it as a hint and
            // letterText as the solved letter, and RevealLetter decides which one is activated.
            string tempString = currentPuzzleData.words[i].Substring(j, 1);
            blankLetter.hintLetterText.text = tempString;
            txt.text = tempString;

            blankLetter.wordIndex = i;

            blankLetter.GetComponent<RectTransform>().sizeDelta = new Vector2(blankWordComponent.blankLetterWidth, blankWordComponent.blankLetterWidth);
            blankLetter.GetComponent<BlankLetter>().letterImage.GetComponent<RectTransform>().sizeDelta = new Vector2(blankWordComponent.blankLetterWidth, blankWordComponent.blankLetterWidth);
            blankLetter.GetComponent<BlankLetter>().letterText.fontSize = blankLetterFontSize;
            blankLetter.GetComponent<BlankLetter>().hintLetterText.fontSize = blankLetterFontSize;
        }
    }
    /// <summary>
    /// placement lists, per line, the word lengths to place in order. Each slot takes the first
    /// not-yet-placed word of that length from a working copy of blankWords. Equal-length words
    /// therefore fill slots in word order, and a length with no word left leaves its slot empty.
    /// </summary>
    public void CalculateBlankWordPositions()
    {
        List<GameObject> wordsList = new List<GameObject>();
        for (int i = 0; i < blankWords.Count; i++)
        {
            wordsList.Add(blankWords[i]);
        }

        for (int i = 0; i < currentPuzzleData.placement.Count; i++)
        {
            blankWordLines.Add(new GameObject());
            blankWordLines[i].transform.SetParent(blankWordPanel.transform);
            blankWordLines[i].transform.localScale = Vector3.one;
            blankWordLines[i].transform.localPosition = Vector3.zero;
            blankWordLines[i].name = "LINE " + i;

            for (int j = 0; j < currentPuzzleData.placement[i].Count; j++)
            {
                // Cells before slot j are each earlier word's length plus one blank cell after it.
                // For line lengths [3, 5], the second word starts 4 cells in, at x =
                // blankWordOffsetX + 4 * blankLetterWidth * 1.1.
                int currentLetterCount = 0;
                for (int k = 0; k < j; k++)
                {
                    currentLetterCount += Convert.ToInt32(currentPuzzleData.placement[i][k]);
                    currentLetterCount++;
                }

                for (int w = 0; w < wordsList.Count; w++)
                {
                    if (wordsList[w].GetComponent<BlankWord>().Word.Length == Convert.ToInt32(currentPuzzleData.placement[i][j]))
                    {
                        GameObject tempGameObject = wordsList[w];
                        wordsList.RemoveAt(w);

                        BlankWord blankWord = tempGameObject.GetComponent<BlankWord>();

                        blankWord.transform.localPosition = new Vector3(blankWordOffsetX + currentLetterCount * blankWord.blankLetterWidth * 1.1f, blankWordOffsetY - i * blankWordGap, 0f);

                        tempGameObject.GetComponent<BlankWord>().categoryText.fontSize = (int)(blankLetterFontSize * 0.8f);
                        // Centres the category under the word. x is the middle letter's x,
                        // blankLetterWidth * 1.1 * (Length / 2 - 0.5), so a 5-letter word gives 2
                        // slot steps. y sits below the word by half of slot width plus font size.
                        tempGameObject.GetComponent<BlankWord>().categoryText.rectTransform.localPosition = new Vector3(blankWord.blankLetterWidth * 1.1f * (blankWord.Word.Length / 2f - 0.5f), (-blankWord.blankLetterWidth - blankLetterFontSize) / 2f, 0f);

                        // worldPositionStays false keeps the local position just set, which is now
                        // relative to the line object.
                        tempGameObject.transform.SetParent(blankWordLines[i].transform, false);
                        break;
                    }
                }
            }
        }

        // Moves the whole panel by line count so fewer lines sit lower. With 3 rows, one line
        // gives y = (2 - 1) * -150 = -150 and two lines give 0. Row counts outside 2 to 8 leave
        // the panel where it was.
        if (currentPuzzleData.rows == 2)
        {
            blankWordPanel.transform.localPosition = Vector3.zero;
        }
        else if (currentPuzzleData.rows == 3)
        {
            blankWordPanel.transform.localPosition = new Vector3(0f, (2 - blankWordLines.Count) * -150, 0f);
        }
        else if (currentPuzzleData.rows == 4 || currentPuzzleData.rows == 5)
        {
            blankWordPanel.transform.localPosition = new Vector3(0f, (3 - blankWordLines.Count) * -80, 0f);
        }
        else if (currentPuzzleData.rows == 6 || currentPuzzleData.rows == 7 || currentPuzzleData.rows == 8)
        {
            blankWordPanel.transform.localPosition = new Vector3(0f, (4 - blankWordLines.Count) * -60, 0f);
        }
    }

    /// <summary>
    /// Panel view: resets every slot to blankLetterSprite, then gives activeLetterSprite to the
    /// slots of the first unguessed word in index order. If all words are guessed, nothing is lit.
    /// Only children tagged BlankLetter are touched.
    /// </summary>
    public void HighlightNextBlankWord()
    {
        DarkenBlankWords();
        for (int i = 0; i < blankWords.Count; i++)
        {
            if (!blankWords[i].GetComponent<BlankWord>().isWordGuessed)
            {
                for (int j = 0; j < blankWords[i].transform.childCount; j++)
                {
                    if (blankWords[i].transform.GetChild(j).tag == "BlankLetter")
                    {
                        blankWords[i].transform.GetChild(j).GetComponent<Image>().sprite = activeLetterSprite;
                    }
                }
                break;
            }
        }
    }
    void DarkenBlankWords()
    {
        for (int i = 0; i < blankWords.Count; i++)
        {
            for (int j = 0; j < blankWords[i].transform.childCount; j++)
            {
                if (blankWords[i].transform.GetChild(j).tag == "BlankLetter")
                {
                    blankWords[i].transform.GetChild(j).GetComponent<Image>().sprite = blankLetterSprite;
                }
            }
        }
    }

    /// <summary>
    /// List-view counterpart that works on the children of blankWordList's first child, matched by
    /// wordIndex. If every word is guessed, wordIndex stays 0 and word 0 is lit.
    /// </summary>
    public void HighlightNextBlankWordType1()
    {
        int wordIndex = 0;
        DarkenBlankWordsType1();
        for (int i = 0; i < blankWords.Count; i++)
        {
            if (!blankWords[i].GetComponent<BlankWord>().isWordGuessed)
            {
                wordIndex = i;
                break;
            }
        }
        foreach (Transform word in blankWordList.transform.GetChild(0))
        {
            if (word.GetComponent<BlankWord>().wordIndex == wordIndex)
            {
                foreach (Transform letter in word)
                {
                    if (letter.tag == "BlankLetter")
                    {
                        letter.GetComponent<Image>().sprite = activeLetterSprite;
                    }
                }
                break;
            }
        }
    }
    /// <summary>
    /// Resets the sprite of every BlankLetter slot of every list item.
    /// </summary>
    void DarkenBlankWordsType1()
    {
        foreach (Transform word in blankWordList.transform.GetChild(0))
        {
            foreach (Transform letter in word)
            {
                if (letter.tag == "BlankLetter")
                {
                    letter.GetComponent<Image>().sprite = blankLetterSprite;
                }
            }
        }
    }

    /// <summary>
    /// Shifts each line right so its words sit in the middle of a row blankLettersInARow cells
    /// wide. Line width counts word lengths plus one cell between words: lengths [3, 5] give 9, so
    /// with 17 cells of width 62 the shift is 62 * 1.1 * (17 - 9) / 2 = 272.8. A line wider than
    /// the row gets a negative shift.
    /// </summary>
    void CenterBlankWords()
    {
        for (int i = 0; i < blankWordLines.Count; i++)
        {
            int totalWordLength = 0;
            for (int j = 0; j < currentPuzzleData.placement[i].Count; j++)
            {
                totalWordLength += Convert.ToInt32(currentPuzzleData.placement[i][j]);
                if (j != currentPuzzleData.placement[i].Count - 1)
                {
                    totalWordLength++;
                }
            }
            blankWordLines[i].transform.localPosition = new Vector3(blankLetterWidth * 1.1f * ((blankLettersInARow - totalWordLength) / 2f), blankWordLines[i].transform.localPosition.y, 0f);
        }
    }

    /// <summary>
    /// Any type other than 0 switches back to 0.
    /// </summary>
    public void ViewButtonClicked()
    {
        AudioManager.instance.PlaySound(0);
        if (GameManager.instance.blankWordsViewType == 0)
        {
            ChangeBlankWordView(1);
        }
        else
        {
            ChangeBlankWordView(0);
        }
        User.RefreshData();
    }
    /// <summary>
    /// Stores the choice in PlayerPrefs and on GameManager, swaps the button icon and size, and
    /// shows one of the two views. Switching to the list view has GameManager rebuild the list. The
    /// panel view stays built in the background, which is why RevealLetter and RevealCategory
    /// update it even while the list is showing.
    /// </summary>
    void ChangeBlankWordView(int type)
    {
        Crashlytics.SetKeyValue("blank_words_view_type", type.ToString());

        //save setting
        PlayerPrefs.SetInt("blankWordsViewType", type);
        GameManager.instance.blankWordsViewType = type;
        if (type == 0)
        {
            viewButton.transform.GetChild(0).GetComponent<Image>().sprite = viewButtonSprites[0];
            viewButton.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(144, 37);

            blankWordPanel.SetActive(true);
            blankWordList.SetActive(false);

            // removeItems runs once per child present, and not at all when the list is already
            // empty.
            foreach (Transform child in blankWordList.transform.GetChild(0))
            {
                blankWordList.GetComponent<ItemList>().removeItems();
            }
        }
        else
        {
            viewButton.transform.GetChild(0).GetComponent<Image>().sprite = viewButtonSprites[1];
            viewButton.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(72, 78);

            blankWordPanel.SetActive(false);
            blankWordList.SetActive(true);
            GameManager.instance.PopulateBlankWordList();
        }
    }

    /// <summary>
    /// The key is level * 10 + puzzle, so level 3 puzzle 7 reads entry 37; keys stay distinct only
    /// while puzzle numbers are below 10. A saved count n re-shows the first n letters of that word
    /// as hints, with isHintJustUsed false so no coins are charged again. The array index is taken
    /// as the word index.
    /// </summary>
    void LoadUsedHints()
    {
        int key = GameManager.instance.selectedLevel * 10 + GameManager.instance.selectedPuzzle;

        if (saveHintDict != null && saveHintDict.ContainsKey(key))
        {
            int[] hintArr = saveHintDict[key];
            for (int i = 0; i < hintArr.Length; i++)
            {
                blankWords[i].GetComponent<BlankWord>().hintCount = hintArr[i];
                for (int j = 0; j < hintArr[i]; j++)
                    RevealLetter(i, j, true, false);
            }
        }
    }

    /// <summary>
    /// Replays saved category flags the same way, without charging. Unlike LoadUsedHints, it relies
    /// on CreateSaveDict having made saveCategoryDict non-null.
    /// </summary>
    void LoadRevealedCategories()
    {
        int key = GameManager.instance.selectedLevel * 10 + GameManager.instance.selectedPuzzle;
        if (saveCategoryDict.ContainsKey(key))
        {
            bool[] savedCategoryArr = saveCategoryDict[key];
            for (int i = 0; i < savedCategoryArr.Length; i++)
            {
                blankWords[i].GetComponent<BlankWord>().isCategoryRevealed = savedCategoryArr[i];
                if (savedCategoryArr[i])
                    RevealCategory(i, false);
            }
        }
    }

    /// <summary>
    /// Input is ignored while GameManager blocks interaction or a dialog is shown. P, U and W dump
    /// the grid, the newest undo snapshot and the current word to the log.
    /// </summary>
    void Update()
    {
        if (GameManager.instance.userInteractionEnabled && !MessageDialog.instance.isShown)
        {
            if (Input.GetKeyDown(KeyCode.P))
            {
                PrintLetters2D();
            }
            if (Input.GetKeyDown(KeyCode.U))
            {
                PrintUndoArray();
            }
            if (Input.GetKeyDown(KeyCode.W))
            {
                PrintUserWord();
            }

            // While the button is held, a zero-length 2D raycast at the pointer finds the tile
            // under it. A tile is taken only as the first of a word, or when Letter.IsNeighbourOf
            // says it neighbours the last picked tile.
            if (Input.GetMouseButton(0) && MessageDialog.instance.activePanel == null)
            {
                RaycastHit2D hit2D = Physics2D.Raycast((Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
                if (hit2D.collider != null && hit2D.collider.tag == "Letter")
                {
                    if (userWord.Count == 0 || hit2D.collider.GetComponent<Letter>().IsNeighbourOf(userWord[userWord.Count - 1]))
                    {
                        hit2D.collider.GetComponent<Letter>().OnLetterPressed();
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0) && userWord.Count > 0)
            {
                // GetMouseButton is false on the release frame, so this branch sees the release.
                // ValidateWord is started by name so UpdateWordText can stop it by name.
                StartCoroutine("ValidateWord");
            }
        }
    }

    /// <summary>
    /// Compares the displayed word text, not userWord, against every puzzle word and takes the
    /// first unguessed exact match, so a repeated word fills its copies in index order. Both
    /// outcomes end by fading the text out during the second second and clearing it at two seconds,
    /// unless UpdateWordText stops this coroutine first.
    /// </summary>
    IEnumerator ValidateWord()
    {
        string res = string.Empty;
        int indexOfBW = -1;
        for (int i = 0; i < currentPuzzleData.words.Count; i++)
        {
            if (userWordText.text == currentPuzzleData.words[i] && !blankWords[i].GetComponent<BlankWord>().isWordGuessed)
            {
                res = userWordText.text;
                indexOfBW = i;
                break;
            }
        }

        if (res != string.Empty)
        {
            // The snapshot is taken before the found tiles are marked used or moved, so Undo
            // restores the grid as it was before this word.
            List<List<GameObject>> letters2DCopy = CreateLetters2DCopy();
            undoArrayList.Add(letters2DCopy);

            float tweenTime = 0f;
            if (GameManager.instance.blankWordsViewType == 1)
            {
                // Scroll duration grows with distance at 0.0005 s per unit, so 2000 units take 1
                // s; RepositionLetters waits this long plus 0.3 s before flying tiles.
                tweenTime = Mathf.Abs((blankWordList.transform.GetChild(0).transform.localPosition.y - indexOfBW * GameManager.instance.boardItemHeight) * 0.0005f);
                blankWordList.transform.GetChild(0).DOLocalMoveY(indexOfBW * GameManager.instance.boardItemHeight, tweenTime);
            }

            noOfWordsFound++;
            // Add throws on a duplicate key. The match above only accepts unguessed words, and
            // Undo removes the key when a word becomes unguessed again.
            foundWordsDict.Add(indexOfBW, userWordText.text);
            for (int i = 0; i < userWord.Count; i++)
            {
                // DropLetters and the clean-up in RepositionLetters treat a cell holding an isUsed
                // tile as empty.
                userWord[i].isUsed = true;
            }
            StartCoroutine(RepositionLetters(indexOfBW, tweenTime));
            AudioManager.instance.PlaySound(1);
        }
        else
        { //Wrong Word-----------------------------
            // On a miss, every tile still on the grid is deselected and the pick list emptied
            // before the error is counted.
            for (int c = 0; c < currentPuzzleData.columns; c++)
            {
                for (int r = 0; r < currentPuzzleData.rows; r++)
                {
                    if (letters2D[c][r] != null)
                    {
                        letters2D[c][r].GetComponent<Letter>().isSelected = false;
                    }
                }
            }
            userWord.Clear();
            IncrementError();
        }

        yield return new WaitForSeconds(1f);
        userWordText.DOColor(new Color(1f, 1f, 1f, 0f), 1f);
        yield return new WaitForSeconds(1f);
        userWordText.text = string.Empty;
    }

    /// <summary>
    /// Clones every live tile under GameManager's transform, keeps nulls, and sets row and column
    /// to the list indices. Undo later reads letter, row and column from these clones and
    /// instantiates new tiles from them. ClearBoard destroys GameManager's children, which removes
    /// any clones left over.
    /// </summary>
    List<List<GameObject>> CreateLetters2DCopy()
    {
        List<List<GameObject>> temp = new List<List<GameObject>>();

        for (int c = 0; c < currentPuzzleData.columns; c++)
        {
            List<GameObject> row = new List<GameObject>();
            temp.Add(row);
            for (int r = 0; r < currentPuzzleData.rows; r++)
            {
                if (letters2D[c][r] != null)
                {
                    GameObject letterObj = Instantiate(letters2D[c][r], Vector3.zero, Quaternion.identity, GameManager.instance.transform);
                    letterObj.transform.FindChild("Image").GetComponent<RectTransform>().sizeDelta = new Vector2(letterWidth, letterWidth);
                    letterObj.GetComponentInChildren<Text>().text = letters2D[c][r].GetComponent<Letter>().letter.ToString();
                    letterObj.GetComponent<Letter>().letter = letters2D[c][r].GetComponent<Letter>().letter;
                    letterObj.GetComponent<Letter>().row = r;
                    letterObj.GetComponent<Letter>().column = c;
                    letterObj.GetComponentInChildren<Text>().fontSize = fontSize;
                    letterObj.GetComponent<BoxCollider2D>().size = new Vector2(colliderWidth, colliderWidth);
                    row.Add(letterObj);
                }
                else
                {
                    row.Add(null);
                }
            }
        }

        return temp;
    }

    /// <summary>
    /// Compacts each column downward. Walking up from index 0, a run of null or used cells followed
    /// by a live tile is removed and replaced by nulls at the top, and every tile from that live
    /// one upward has its row lowered by the run length. Example, bottom to top [A, used, used, B]:
    /// at B, B's row goes from 3 to 1, two entries are removed at index 1, giving [A, B, null,
    /// null], and r steps back by 2 so scanning resumes just above B. A run that reaches the top
    /// with no live tile above it is left in place.
    /// </summary>
    void DropLetters()
    {
        for (int c = 0; c < currentPuzzleData.columns; c++)
        {
            int emptyCount = 0;
            int keepIndex = -1;
            for (int r = 0; r < currentPuzzleData.rows; r++)
            {
                if (letters2D[c][r] == null || letters2D[c][r].GetComponent<Letter>().isUsed)
                {
                    if (keepIndex == -1)
                    {
                        keepIndex = r;
                    }
                    emptyCount++;
                }
                else
                {
                    for (int rr = r; rr < currentPuzzleData.rows; rr++)
                    {
                        if (letters2D[c][rr] != null)
                        {
                            // Every non-null entry above is lowered, used or not, so a used tile
                            // that survives still matches its new index.
                            letters2D[c][rr].GetComponent<Letter>().row = letters2D[c][rr].GetComponent<Letter>().row - emptyCount;
                        }
                    }

                    if (keepIndex != -1)
                    {
                        for (int rr = keepIndex; rr < r; rr++)
                        {
                            letters2D[c].RemoveAt(keepIndex);
                            letters2D[c].Add(null);
                        }
                    }

                    r = r - emptyCount;
                    keepIndex = -1;
                    emptyCount = 0;
                }
            }
        }
    }

    /// <summary>
    /// Locks input and the undo, hint and view buttons, flies each picked tile to its slot, then
    /// settles the grid. Tiles are scaled from their current scale by slot width over tile width,
    /// for example 180 / 556 ≈ 0.32 on a two-row grid. In the list view, list raycasts are blocked
    /// and the flight waits for the scroll. After the flights, DropLetters runs, the slot letters
    /// are revealed one by one while the flown tiles are destroyed, and cells still held by used
    /// tiles are cleared.
    /// </summary>
    IEnumerator RepositionLetters(int indexOfBW, float tweenTime = 0f)
    {
        GameManager.instance.userInteractionEnabled = false;
        undoButton.interactable = false;
        letterHintButton.interactable = false;
        categoryHintButton.interactable = false;
        ToggleViewButton(false);

        float targetSize = blankWords[indexOfBW].GetComponent<BlankWord>().blankLetterWidth;
        float currentSize = letterWidth;

        if (GameManager.instance.blankWordsViewType == 1)
        {
            blankWordList.GetComponent<Image>().raycastTarget = false;
            yield return new WaitForSeconds(tweenTime + 0.3f);
        }

        for (int i = 0; i < userWord.Count; i++)
        {
            if (GameManager.instance.blankWordsViewType == 0)
            {
                // In the panel view the tile is re-parented to the panel first. Assigning
                // transform.parent keeps its world position, so the move tween starts from where
                // the tile is.
                userWord[i].transform.parent = blankWordPanel.transform;
                userWord[i].transform.DOMove(blankWords[indexOfBW].transform.GetChild(i + 1).position, 0.5f).SetEase(Ease.InSine);
                userWord[i].transform.DOScale(targetSize * userWord[i].transform.localScale.x / currentSize, 0.5f).SetEase(Ease.InSine);
            }
            else
            {
                // The list view targets the list item at index indexOfBW under the list's first
                // child, whose slot width can differ from the panel's.
                targetSize = blankWordList.transform.GetChild(0).GetChild(indexOfBW).GetComponent<BlankWord>().blankLetterWidth;
                userWord[i].transform.DOMove(blankWordList.transform.GetChild(0).GetChild(indexOfBW).transform.GetChild(i + 1).position, 0.5f).SetEase(Ease.InSine);
                userWord[i].transform.DOScale(targetSize * userWord[i].transform.localScale.x / currentSize, 0.5f).SetEase(Ease.InSine);
            }

            // Each slot's background is hidden 0.5 s later, when its tile's move tween ends.
            StartCoroutine(HideBlankLetter(indexOfBW, i + 1));
            yield return new WaitForSeconds(0.1f);
        }

        // The last tween started 0.1 s earlier, so this wait lets it finish (0.1 + 0.4 = 0.5 s)
        // before the grid is compacted.
        yield return new WaitForSeconds(0.4f);

        DropLetters();

        for (int i = 0; i < userWord.Count; i++)
        {
            // isHintJustUsed is false here, so revealing a solved letter never charges coins.
            RevealLetter(indexOfBW, i, false, false);
            yield return new WaitForSeconds(0.1f);
            Destroy(userWord[i].gameObject);
        }
        userWord.Clear();

        // A column holding no unused tile is set to all nulls, which also clears the trailing used
        // cells DropLetters leaves at the top.
        for (int i = 0; i < currentPuzzleData.columns; i++)
        {
            bool shouldRemoveList = true;
            for (int j = 0; j < currentPuzzleData.rows; j++)
            {
                if (letters2D[i][j] != null && !letters2D[i][j].GetComponent<Letter>().isUsed)
                {
                    shouldRemoveList = false;
                    break;
                }
            }
            if (shouldRemoveList)
            {
                for (int j = 0; j < currentPuzzleData.rows; j++)
                {
                    letters2D[i][j] = null;
                }
            }
        }

        // A used tile left in the top cell is taken off the grid as well.
        for (int c = 0; c < currentPuzzleData.columns; c++)
        {
            if (letters2D[c][currentPuzzleData.rows - 1] != null && letters2D[c][currentPuzzleData.rows - 1].GetComponent<Letter>().isUsed)
            {
                letters2D[c][currentPuzzleData.rows - 1] = null;
            }
        }

        // The word is marked guessed only now, so HighlightNextBlankWord below moves on to the
        // next word.
        blankWords[indexOfBW].GetComponent<BlankWord>().isWordGuessed = true;

        // On the last word, the buttons and input stay locked and the completion flow takes over.
        if (noOfWordsFound == currentPuzzleData.words.Count)
        {
            PuzzleComplete();
        }
        else
        {
            // Input returns at once, but the buttons only after a further second.
            GameManager.instance.userInteractionEnabled = true;
            blankWordList.GetComponent<Image>().raycastTarget = true;

            yield return new WaitForSeconds(1f);
            undoButton.interactable = true;
            letterHintButton.interactable = true;
            categoryHintButton.interactable = true;
            ToggleViewButton(true);
            HighlightNextBlankWord();
            HighlightNextBlankWordType1();
        }
    }

    /// <summary>
    /// Waits for the 0.5 s flight, then hides the slot's background image in the panel and, in list
    /// view, in the list item too; HideType0Letters and HideType1Letters turn these images back on.
    /// </summary>
    IEnumerator HideBlankLetter(int bwIndex, int lIndex)
    {
        yield return new WaitForSeconds(0.5f);
        blankWords[bwIndex].transform.GetChild(lIndex).GetComponent<Image>().enabled = false;
        if (GameManager.instance.blankWordsViewType == 1)
        {
            blankWordList.transform.GetChild(0).GetChild(bwIndex).transform.GetChild(lIndex).GetComponent<Image>().enabled = false;
        }
    }

    /// <summary>
    /// Reveals one more letter of the word with the fewest hints, with the lowest index winning
    /// ties. Words already solved or fully hinted are marked 100 so Min skips them, which holds
    /// while word lengths stay under 100. Example: hint counts [2, 0, 1] with word 1 solved give
    /// [2, 100, 1], so word 2 is chosen and its letter at index 1 is shown. Without 25 coins the
    /// store opens instead, and with nothing left to hint nothing happens.
    /// </summary>
    public void HintLetter()
    {
        if (GameManager.instance.userInteractionEnabled)
        {
            if (User.coins < 25)
            {
                MenuPanel.instance.StoreButtonClicked();
                return;
            }

            int[] hintArr = new int[blankWords.Count];
            for (int i = 0; i < blankWords.Count; i++)
            {
                if (blankWords[i].GetComponent<BlankWord>().hintCount == blankWords[i].GetComponent<BlankWord>().Word.Length || blankWords[i].GetComponent<BlankWord>().isWordGuessed)
                {
                    hintArr[i] = 100;
                }
                else
                {
                    hintArr[i] = blankWords[i].GetComponent<BlankWord>().hintCount;
                }
            }

            bool hasFound = false;
            for (int i = 0; i < blankWords.Count; i++)
            {
                if (hintArr[i] != 100)
                {
                    hasFound = true;
                    break;
                }
            }
            if (!hasFound)
            {
                return;
            }

            // Array.IndexOf returns the first position of the minimum, which gives the tie-break.
            int minWordIndex = Array.IndexOf(hintArr, hintArr.Min());
            // The next letter to show is the hint count itself, since hints reveal a word from its
            // start.
            int letterIndex = blankWords[minWordIndex].GetComponent<BlankWord>().hintCount;
            float tweenTime = 0f;
            Vector3 v3;

            // The panel view reveals now. The list view scrolls to the word first and reveals in
            // OnComplete, so hintCount and the coin charge land after the scroll while the saved
            // count below changes at once.
            if (GameManager.instance.blankWordsViewType == 0)
            {
                RevealLetter(minWordIndex, letterIndex, true, true);
            }
            else
            {
                v3 = blankWordList.transform.GetChild(0).transform.localPosition;
                tweenTime = Mathf.Abs((v3.y - minWordIndex * GameManager.instance.boardItemHeight) * 0.0005f);
                blankWordList.transform.GetChild(0).DOLocalMoveY(minWordIndex * GameManager.instance.boardItemHeight, tweenTime).OnComplete(() =>
                {
                    RevealLetter(minWordIndex, letterIndex, true, true);
                });
            }

            int key = GameManager.instance.selectedLevel * 10 + GameManager.instance.selectedPuzzle;

            // The saved array is sized to the word count, one slot per word, and is incremented in
            // place inside the dictionary.
            if (saveHintDict.ContainsKey(key))
            {
                int[] puzzleHintDict = saveHintDict[key];
                puzzleHintDict[minWordIndex]++;
            }
            else
            {
                int[] wordIndexArr = new int[blankWords.Count];
                wordIndexArr[minWordIndex]++;
                saveHintDict.Add(key, wordIndexArr);
            }

            SaveLoad.saveGameState();

            // Blocks input until the list has scrolled to the word, and at least briefly, so a quick
            // second tap does not spend twice on the same word.
            StartCoroutine(GameManager.instance.DisableUserInteraction(Mathf.Max(0.5f, tweenTime)));
        }
    }

    /// <summary>
    /// Advances stored progress only when the finished puzzle is the furthest one reached. It then
    /// shows the completion screen and posts a UserProgress record with time spent and hint coins.
    /// </summary>
    public void PuzzleComplete()
    {
        bool hasLevelProgress = false;
        bool hasLevelComplete = false;
        int key = GameManager.instance.selectedLevel * 10 + GameManager.instance.selectedPuzzle;

        endTime = (int)Time.time;

        // progressStr holds level * 10 + puzzle of the next puzzle to play; replaying an older
        // puzzle leaves it unchanged.
        if (GameManager.instance.selectedLevel * 10 + GameManager.instance.selectedPuzzle == PlayerPrefs.GetInt(GameManager.instance.progressStr))
        {
            PlayerPrefs.SetInt(GameManager.instance.progressStr, GameManager.instance.selectedLevel * 10 + GameManager.instance.selectedPuzzle + 1);
            // Progress bar ticks run from 1 to 10. Next index 24 shows 4, and next index 30,
            // reached by finishing puzzle 9, shows 10 rather than 0.
            if (PlayerPrefs.GetInt(GameManager.instance.progressStr) % 10 == 0)
            {
                Header.instance.progressBar.TickIndex = 10;
            }
            else
            {
                Header.instance.progressBar.TickIndex = PlayerPrefs.GetInt(GameManager.instance.progressStr) % 10;
            }
            User.RefreshData();

            hasLevelProgress = true;
        }

        // Puzzle indices 9, 19 and so on finish a level.
        if ((GameManager.instance.selectedPuzzle + 1) % 10 == 0)
        {
            hasLevelComplete = true;
        }

        StartCoroutine(PuzzleCompleteScreen.instance.ShowPuzzleComplete(hasLevelProgress, hasLevelComplete));

        UserProgress up = new UserProgress();
        up.level = GameManager.instance.selectedLevel;
        up.puzzle = GameManager.instance.selectedPuzzle;
        Debug.Log(up.level + " ---- " + up.puzzle);
        up.lang = Localization.LanguageCode;
        up.spent_resource = "coin";
        up.spent_amount = 0;
        // Seconds between PrepareBoard and completion, both truncated to whole seconds.
        up.spent_time = endTime - startTime;
        up.resource_usage = new ResourceUsage();
        if (hasLevelProgress)
        {
            LoginState ls = new LoginState();
            ls.lang = up.lang.ToString();
            ls.level = up.level.ToString();
            ls.puzzle = up.puzzle.ToString();
            User.AddLoginState(ls);
        }
        // Coins spent are computed from saved usage at 25 each: letter counts [1, 0, 2] and
        // category flags [true, false, false] give 75 + 25 = 100.
        if (saveHintDict.ContainsKey(key))
        {
            up.resource_usage.letters = saveHintDict[key];
            up.spent_amount += CalculateLetterHintCoinSpent(saveHintDict[key]);
        }
        else
        {
            up.resource_usage.letters = null;
        }
        if (saveCategoryDict.ContainsKey(key))
        {
            up.resource_usage.categories = saveCategoryDict[key];
            up.spent_amount += CalculateCategoryHintCoinSpent(saveCategoryDict[key]);
        }
        else
        {
            up.resource_usage.categories = null;
        }

        // Serialized with LitJson and sent through BestHTTPScript.
        BestHTTPScript.PostRequestUserProgress(JsonMapper.ToJson(up));
    }

    /// <summary>
    /// Reveals the category of the lowest-index word whose category is hidden and which is unsolved
    /// and not fully hinted. The coin check, store fallback, list scrolling, saving and input lock
    /// follow HintLetter. The charge happens in RevealCategory, after the scroll in list view.
    /// </summary>
    public void HintCategory()
    {
        if (GameManager.instance.userInteractionEnabled)
        {
            if (User.coins < 25)
            {
                MenuPanel.instance.StoreButtonClicked();
                return;
            }

            int minWordIndex = -1;
            for (int i = 0; i < blankWords.Count; i++)
            {
                if (!blankWords[i].GetComponent<BlankWord>().isCategoryRevealed && !blankWords[i].GetComponent<BlankWord>().isWordGuessed && blankWords[i].GetComponent<BlankWord>().hintCount != blankWords[i].GetComponent<BlankWord>().Word.Length)
                {
                    minWordIndex = i;
                    break;
                }
            }

            if (minWordIndex == -1)
            {
                return;
            }

            AudioManager.instance.PlaySound(10);

            float tweenTime = 0f;
            Vector3 v3;

            if (GameManager.instance.blankWordsViewType == 0)
            {
                RevealCategory(minWordIndex, true);
            }
            else
            {
                v3 = blankWordList.transform.GetChild(0).transform.localPosition;
                tweenTime = Mathf.Abs((v3.y - minWordIndex * GameManager.instance.boardItemHeight) * 0.0005f);
                blankWordList.transform.GetChild(0).DOLocalMoveY(minWordIndex * GameManager.instance.boardItemHeight, tweenTime).OnComplete(() =>
                {
                    RevealCategory(minWordIndex, true);
                });
            }

            int key = GameManager.instance.selectedLevel * 10 + GameManager.instance.selectedPuzzle;
            // A new flag array is sized to the word count, so the other words stay false until
            // revealed.
            if (saveCategoryDict.ContainsKey(key))
            {
                bool[] puzzleCategoryDict = saveCategoryDict[key];
                puzzleCategoryDict[minWordIndex] = true;
            }
            else
            {
                bool[] wordIndexArr = new bool[blankWords.Count];
                wordIndexArr[minWordIndex] = true;
                saveCategoryDict.Add(key, wordIndexArr);
            }

            SaveLoad.saveGameState();

            StartCoroutine(GameManager.instance.DisableUserInteraction(Mathf.Max(0.5f, tweenTime)));
        }
    }

    /// <summary>
    /// Destroys the current puzzle's tiles, blank words, line objects and undo clones, and resets
    /// the per-puzzle state. It loops over the current puzzle's column and row counts, so it has to
    /// run before currentPuzzleData is replaced.
    /// </summary>
    public void ClearBoard()
    {
        userWord.Clear();
        userWordText.text = string.Empty;
        noOfWordsFound = 0;
        for (int i = 0; i < currentPuzzleData.columns; i++)
        {
            for (int j = 0; j < currentPuzzleData.rows; j++)
            {
                Destroy(letters2D[i][j]);
            }
        }
        letters2D.Clear();
        for (int i = 0; i < blankWords.Count; i++)
        {
            Destroy(blankWords[i]);
        }
        // Undo snapshot clones live under GameManager's transform (see CreateLetters2DCopy); every
        // child there is destroyed.
        foreach (Transform child in GameManager.instance.transform)
        {
            Destroy(child.gameObject);
        }
        blankWords.Clear();
        blankWordLines.Clear();
        // Destroys the placement line objects under the panel.
        foreach (Transform child in blankWordPanel.transform)
        {
            Destroy(child.gameObject);
        }
        undoArrayList.Clear();
        foundWordsDict.Clear();
        errorCount = 0;

        GameManager.instance.boardItemList.removeItems();
    }

    /// <summary>
    /// Takes back the newest solved word: the grid is restored from the newest snapshot, the word's
    /// slots are emptied, and the snapshot and its clones are discarded. Does nothing when no word
    /// has been found.
    /// </summary>
    public void Undo()
    {
        if (noOfWordsFound > 0)
        {
            AudioManager.instance.PlaySound(0);
            for (int i = 0; i < currentPuzzleData.columns; i++)
            {
                for (int j = 0; j < currentPuzzleData.rows; j++)
                {
                    // A cell that is empty now but filled in the snapshot gets a new tile cloned
                    // from the snapshot, placed in letterPanel at local y 2200 at full scale and
                    // deselected. Its name is reset so it does not gain a second (Clone) suffix.
                    if (letters2D[i][j] == null && undoArrayList.Last()[i][j] != null)
                    {
                        letters2D[i][j] = Instantiate(undoArrayList.Last()[i][j], new Vector3(0f, 2200f, 0f), Quaternion.identity, letterPanel.transform);
                        letters2D[i][j].transform.localScale = Vector3.one;
                        letters2D[i][j].transform.localPosition = new Vector3(0f, 2200f, 0f);
                        letters2D[i][j].name = "Letter(Clone)";
                        letters2D[i][j].GetComponent<Letter>().isSelected = false;
                    }
                    else if (letters2D[i][j] != null)
                    {
                        letters2D[i][j].GetComponent<Letter>().row = undoArrayList.Last()[i][j].GetComponent<Letter>().row;
                        letters2D[i][j].GetComponent<Letter>().column = undoArrayList.Last()[i][j].GetComponent<Letter>().column;
                        letters2D[i][j].GetComponent<Letter>().letter = undoArrayList.Last()[i][j].GetComponent<Letter>().letter;
                    }
                }
            }
            // The word to take back is read from the last entry foundWordsDict enumerates.
            int h_index = foundWordsDict.Keys.ElementAt(foundWordsDict.Count - 1);
            string h_word = foundWordsDict.Values.ElementAt(foundWordsDict.Count - 1);

            StartCoroutine(HideType0Letters(h_index, h_word));
            if (GameManager.instance.blankWordsViewType == 1)
            {
                StartCoroutine(HideType1Letters(h_index, h_word));
            }

            blankWords[h_index].GetComponent<BlankWord>().isWordGuessed = false;
            noOfWordsFound--;
            if (noOfWordsFound == 0)
            {
                undoButton.interactable = false;
            }
            // The snapshot's clones are destroyed before the snapshot is popped, so none are left
            // under GameManager.
            for (int c = 0; c < undoArrayList.Last().Count; c++)
            {
                for (int r = 0; r < undoArrayList.Last()[c].Count; r++)
                {
                    Destroy(undoArrayList.Last()[c][r]);
                }
            }
            undoArrayList.Remove(undoArrayList.Last());
            foundWordsDict.Remove(h_index);

            HighlightNextBlankWord();
            if (GameManager.instance.blankWordsViewType == 1)
            {
                HighlightNextBlankWordType1();
            }
        }
    }

    /// <summary>
    /// Shrinks each slot's letter and text over 0.5 s, starting one every 0.1 s, and shows the slot
    /// background again. The wait is sized so each letter is deactivated 0.1 s after its shrink
    /// ends. For a 3-letter word the loop takes 0.3 s and the wait 0.3 s, so letter i goes off at
    /// 0.6 + 0.1 * i, its shrink having ended at 0.5 + 0.1 * i. The zero scale is left in place;
    /// RevealLetter resets it before showing the letter again.
    /// </summary>
    IEnumerator HideType0Letters(int lastWordIndex, string lastWordStr)
    {
        for (int i = 0; i < lastWordStr.Length; i++)
        {
            blankWords[lastWordIndex].transform.GetChild(i + 1).GetComponent<BlankLetter>().letterImage.transform.DOScale(0f, 0.5f).SetEase(Ease.InSine);
            blankWords[lastWordIndex].transform.GetChild(i + 1).GetComponent<BlankLetter>().letterText.transform.DOScale(0f, 0.5f).SetEase(Ease.InSine);
            blankWords[lastWordIndex].transform.GetChild(i + 1).GetComponent<Image>().enabled = true;

            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(Mathf.Clamp(0.6f - lastWordStr.Length * 0.1f, 0f, 0.5f));
        for (int i = 0; i < lastWordStr.Length; i++)
        {
            blankWords[lastWordIndex].transform.GetChild(i + 1).GetComponent<BlankLetter>().letterImage.gameObject.SetActive(false);
            blankWords[lastWordIndex].transform.GetChild(i + 1).GetComponent<BlankLetter>().letterText.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// List-view counterpart that also clears the item's own isWordGuessed. Unlike the panel
    /// version, it resets scales to one after deactivating, since the list branch of RevealLetter
    /// does not restore them.
    /// </summary>
    IEnumerator HideType1Letters(int lastWordIndex, string lastWordStr)
    {
        foreach (Transform word in blankWordList.transform.GetChild(0))
        {
            if (word.GetComponent<BlankWord>().wordIndex == lastWordIndex)
            {
                word.GetComponent<BlankWord>().isWordGuessed = false;
                foreach (Transform letter in word)
                {
                    if (letter.tag == "BlankLetter")
                    {
                        letter.GetComponent<BlankLetter>().letterImage.transform.DOScale(0f, 0.5f).SetEase(Ease.InSine);
                        letter.GetComponent<BlankLetter>().letterText.transform.DOScale(0f, 0.5f).SetEase(Ease.InSine);
                        letter.GetComponent<Image>().enabled = true;

                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
        }
        yield return new WaitForSeconds(Mathf.Clamp(0.6f - lastWordStr.Length * 0.1f, 0f, 0.5f));
        foreach (Transform word in blankWordList.transform.GetChild(0))
        {
            if (word.GetComponent<BlankWord>().wordIndex == lastWordIndex)
            {
                foreach (Transform letter in word)
                {
                    if (letter.tag == "BlankLetter")
                    {
                        letter.GetComponent<BlankLetter>().letterImage.gameObject.SetActive(false);
                        letter.GetComponent<BlankLetter>().letterText.gameObject.SetActive(false);
                        letter.GetComponent<BlankLetter>().letterImage.transform.localScale = Vector3.one;
                        letter.GetComponent<BlankLetter>().letterText.transform.localScale = Vector3.one;
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows letter letterIndex of word wordIndex either as a hint or as solved. As a hint
    /// (revealHint true), the hint text scales up from zero over 0.5 s. As solved, a particle and
    /// sound 4 play, and the letter image and text are reset to full scale and activated. The panel
    /// slot is updated on every call, and in list view the matching list item as well, so both
    /// views agree when switched. With isHintJustUsed, the word's hintCount grows and 25 coins are
    /// charged.
    /// </summary>
    public void RevealLetter(int wordIndex, int letterIndex, bool revealHint, bool isHintJustUsed)
    {
        if (GameManager.instance.blankWordsViewType == 1)
        {
            foreach (Transform word in blankWordList.transform.GetChild(0))
            {
                if (word.GetComponent<BlankWord>().wordIndex == wordIndex)
                {
                    if (revealHint)
                    {
                        word.GetChild(letterIndex + 1).GetComponent<BlankLetter>().hintLetterText.gameObject.SetActive(true);
                        word.GetChild(letterIndex + 1).GetComponent<BlankLetter>().hintLetterText.transform.localScale = Vector3.zero;
                        word.GetChild(letterIndex + 1).GetComponent<BlankLetter>().hintLetterText.transform.DOScale(Vector3.one, 0.5f);
                    }
                    else
                    {
                        ParticleHolder.instance.playParticle(0, word.GetChild(letterIndex + 1).position);
                        word.GetChild(letterIndex + 1).GetComponent<BlankLetter>().letterImage.gameObject.SetActive(true);
                        word.GetChild(letterIndex + 1).GetComponent<BlankLetter>().letterText.gameObject.SetActive(true);
                    }
                    break;
                }
            }
        }
        else
        {
            // In panel view the particle plays at the panel slot; in list view it already played
            // at the list item.
            if (!revealHint)
                ParticleHolder.instance.playParticle(0, blankWords[wordIndex].transform.GetChild(letterIndex + 1).position);
        }

        if (!revealHint)
        {
            AudioManager.instance.PlaySound(4);
            blankWords[wordIndex].transform.GetChild(letterIndex + 1).GetComponent<BlankLetter>().letterImage.transform.localScale = Vector3.one;
            blankWords[wordIndex].transform.GetChild(letterIndex + 1).GetComponent<BlankLetter>().letterText.transform.localScale = Vector3.one;
            blankWords[wordIndex].transform.GetChild(letterIndex + 1).GetComponent<BlankLetter>().letterImage.gameObject.SetActive(true);
            blankWords[wordIndex].transform.GetChild(letterIndex + 1).GetComponent<BlankLetter>().letterText.gameObject.SetActive(true);
        }
        else
        {
            blankWords[wordIndex].transform.GetChild(letterIndex + 1).GetComponent<BlankLetter>().hintLetterText.gameObject.SetActive(true);
            blankWords[wordIndex].transform.GetChild(letterIndex + 1).GetComponent<BlankLetter>().hintLetterText.transform.localScale = Vector3.zero;
            blankWords[wordIndex].transform.GetChild(letterIndex + 1).GetComponent<BlankLetter>().hintLetterText.transform.DOScale(Vector3.one, 0.5f);
        }

        if (isHintJustUsed)
        {
            AudioManager.instance.PlaySound(10);
            blankWords[wordIndex].GetComponent<BlankWord>().hintCount++;

            User.AddTransactionData(User.TransactionType.LETTER, "coin", -25);
        }
    }

    /// <summary>
    /// Flags the word's category as revealed and pops its panel text from zero to full scale over
    /// 0.5 s; in list view, the matching item's first child Text is also enabled. A 25-coin charge
    /// is recorded only for a newly bought hint, not when replaying saved flags.
    /// </summary>
    public void RevealCategory(int wordIndex, bool isHintJustUsed)
    {
        if (GameManager.instance.blankWordsViewType == 1)
        {
            foreach (Transform word in blankWordList.transform.GetChild(0))
            {
                if (word.GetComponent<BlankWord>().wordIndex == wordIndex)
                {
                    word.transform.GetChild(0).GetComponent<Text>().enabled = true;
                    break;
                }
            }
        }

        blankWords[wordIndex].GetComponent<BlankWord>().isCategoryRevealed = true;
        blankWords[wordIndex].GetComponent<BlankWord>().categoryText.enabled = true;
        blankWords[wordIndex].GetComponent<BlankWord>().categoryText.rectTransform.localScale = Vector3.zero;
        blankWords[wordIndex].GetComponent<BlankWord>().categoryText.rectTransform.DOScale(Vector3.one, 0.5f);

        if (isHintJustUsed)
        {
            User.AddTransactionData(User.TransactionType.CATEGORY, "coin", -25);
        }
    }

    /// <summary>
    /// Rebuilds the word display from userWord. ValidateWord is stopped and the fade tween killed
    /// first, so a fade from a previous word cannot clear or hide the new one; the colour is then
    /// reset to opaque white.
    /// </summary>
    public void UpdateWordText()
    {
        userWordText.text = string.Empty;
        StopCoroutine("ValidateWord");
        userWordText.DOKill();
        userWordText.color = new Color(1f, 1f, 1f, 1f);

        for (int i = 0; i < userWord.Count; i++)
        {
            userWordText.text += userWord[i].letter.ToString();
        }
    }
    /// <summary>
    /// Disabling takes effect at any level; enabling takes effect only from level 5 up, so below
    /// that the button stays off.
    /// </summary>
    public void ToggleViewButton(bool activate)
    {
        Debug.Log("Toggle View (" + activate + ") at level " + GameManager.instance.selectedLevel);
        if (activate)
        {
            if (GameManager.instance.selectedLevel >= 5)
                viewButton.interactable = true;
        }
        else
        {
            viewButton.interactable = false;
        }
    }

    /// <summary>
    /// On every 20th wrong word (20, 40, ...), one of three help dialogs is picked with equal
    /// chance, since Random.Range's int overload excludes 3. The hint offer reads the coin count
    /// from PlayerPrefs and offers a purchase instead when it is under 25.
    /// </summary>
    public void IncrementError()
    {
        errorCount++;
        if (errorCount % 20 == 0)
        {
            int rand = UnityEngine.Random.Range(0, 3);
            if (rand == 0)
            {
                MessageDialog.instance.Show(MessageDialog.MessageDialogType.AskFriend, Localization.GetText("NEEDHELP?"), Localization.GetText("ASKAFRIEND?"), Localization.GetText("ASKAFRIEND"), Localization.GetText("ICANDOITBYMYSELF"));
            }
            else if (rand == 1)
            {
                if (PlayerPrefs.GetInt("coins") < 25)
                {
                    MessageDialog.instance.Show(MessageDialog.MessageDialogType.PurchaseCoins, Localization.GetText("NEEDHELP?"), Localization.GetText("NEEDHINT?"), Localization.GetText("PURCHASECOINS"), Localization.GetText("IDONTNEEDIT"));
                }
                else
                {
                    MessageDialog.instance.Show(MessageDialog.MessageDialogType.UseHint, Localization.GetText("NEEDHELP?"), Localization.GetText("NEEDHINT?"), Localization.GetText("OK"));
                }
            }
            else if (rand == 2)
            {
                MessageDialog.instance.Show(MessageDialog.MessageDialogType.YellowFirst, Localization.GetText("NEEDHELP?"), Localization.GetText("YELLOWFIRST"), Localization.GetText("OK"));
            }
        }
    }

    /// <summary>
    /// Each revealed letter costs 25 coins and a null array counts as none, so [1, 0, 2] gives 75.
    /// </summary>
    int CalculateLetterHintCoinSpent(int[] arr)
    {
        int sum = 0;
        if (arr != null)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                sum += arr[i];
            }
        }
        return sum * 25;
    }

    /// <summary>
    /// 25 coins per revealed category; a null array counts as none.
    /// </summary>
    int CalculateCategoryHintCoinSpent(bool[] arr)
    {
        int wordCount = 0;
        if (arr != null)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i])
                    wordCount++;
            }
        }
        return wordCount * 25;
    }

    /// <summary>
    /// The outer loop walks columns and the inner one rows from the bottom, despite the variable
    /// names.
    /// </summary>
    void PrintLetters2D()
    {
        Debug.Log("---Letters---");
        for (int r = 0; r < currentPuzzleData.columns; r++)
        {
            for (int c = 0; c < currentPuzzleData.rows; c++)
            {
                if (letters2D[r][c] != null)
                {
                    Debug.Log("-" + letters2D[r][c].GetComponent<Letter>().letter + "-");
                }
                else
                {
                    Debug.Log("null");
                }
            }
        }
    }

    /// <summary>
    /// Needs at least one snapshot, since Last() throws on an empty list.
    /// </summary>
    void PrintUndoArray()
    {
        Debug.Log("---Undo---");
        for (int r = 0; r < currentPuzzleData.columns; r++)
        {
            for (int c = 0; c < currentPuzzleData.rows; c++)
            {
                if (undoArrayList.Last()[r][c] != null)
                {
                    Debug.Log("+" + undoArrayList.Last()[r][c].GetComponent<Letter>().letter + "+");
                }
                else
                {
                    Debug.Log("null");
                }
            }
        }
    }

    /// <summary>
    /// Logs the picked letters in pick order.
    /// </summary>
    void PrintUserWord()
    {
        Debug.Log("---Word---");
        for (int i = 0; i < userWord.Count; i++)
        {
            Debug.Log(userWord[i].letter.ToString());
        }
    }
}
