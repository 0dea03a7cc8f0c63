/*
 * Plays the celebration shown when a puzzle is solved, then moves the game on to the next puzzle
 * or level. ShowPuzzleComplete resets the visuals, closes the circle mask and hands off to
 * PlayAnimation, which fills the level icon a tenth further and starts the particle coroutines. A
 * solved puzzle inside a level advances by itself through NextLevel, while a finished level also
 * shows the level name and description and reveals the next-level button. ShowNextLevelIntro
 * previews the following level before calling NextLevel, which loads the board and reopens the
 * mask, whose completion hides this screen. The firstTime and levelComplete flags set by
 * ShowPuzzleComplete, and GameManager's selected level and puzzle, are the state these steps
 * share.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
public class PuzzleCompleteScreen : MonoBehaviour {

    void Awake()
    {
        // Sets the shared instance and builds the localized phrase list, which also deactivates
        // this object so the screen starts hidden.
        instance = this;
        CreateCompletedTextArray();
    }
    
	public GameObject panel;
	public Image levelLogo, levelLogoBack, levelLogoMask;
	public Text gzText,levelCompletedText,levelDescriptionText;
	public Image whitePanel;
	bool firstTime,levelComplete;
    public string[] congArr;
    
    public static PuzzleCompleteScreen instance;
	public Button btn_nextLevel;
	
    /// <summary>
    /// Fills congArr with eight localized phrases, one of which PlayAnimation picks at random, then
    /// hides the screen.
    /// </summary>
    public void CreateCompletedTextArray()
    {
        congArr = new string[] {
            Localization.GetText("AWESOME"),
            Localization.GetText("SWEET"),
            Localization.GetText("GREAT"),
            Localization.GetText("WELL DONE"),
            Localization.GetText("YOU ROCK"),
            Localization.GetText("YEAH"),
            Localization.GetText("SPLENDID"),
            Localization.GetText("CONGRATULATIONS")
        };
 
        gameObject.SetActive(false);
    }

	public IEnumerator ShowPuzzleComplete(bool _firstTime,bool _levelComplete){
		firstTime = _firstTime;
		levelComplete = _levelComplete;

        if (firstTime)
        {
            AnalyticExtension.LogPuzzleSolved();
        }

		gameObject.SetActive(true);


		// Undo what a previous run left behind: full-size icons, a 40%-opaque background icon, and
		// a hidden next-level button that PlayParticleAnimation scales in later.
		levelLogoMask.rectTransform.localScale = levelLogoBack.rectTransform.localScale = Vector3.one;
		btn_nextLevel.enabled = true;
		btn_nextLevel.GetComponent<RectTransform>().localScale = Vector3.zero;
		levelLogoBack.color = new Color(1f,1f,1f,0.4f);
		levelLogo.sprite = levelLogoBack.sprite = GameManager.instance.levelIconsArr[GameManager.instance.selectedLevel];
		RectTransform rectSize = levelLogoBack.rectTransform;
		// Every icon image is sized to the current level's sprite rect times 1.9, e.g. a 100 x 100
		// sprite gives 190 x 190.
		Vector2 vector = levelLogoMask.rectTransform.sizeDelta = levelLogo.rectTransform.sizeDelta = rectSize.sizeDelta = GameManager.instance.levelIconsArr[GameManager.instance.selectedLevel].rect.size * 1.9f; 

		yield return new WaitForSeconds(1.1f);


		// The mask's height shows the puzzles already solved and the icon is stretched by the
		// inverse so it keeps its shape: at selectedPuzzle 3 the mask is 0.3 tall and the icon
		// 10/3, and 0.3 x 3.33 is about 1. Puzzle 0 uses a fixed 10 because 10f/0 would give an
		// infinite scale.
		levelLogoMask.rectTransform.localScale = new Vector3(1,(GameManager.instance.selectedPuzzle)*0.1f,1f);
		if(GameManager.instance.selectedPuzzle == 0){
			levelLogo.rectTransform.localScale = new Vector3(1,10f,1f);
		}else{
			levelLogo.rectTransform.localScale = new Vector3(1,10f/GameManager.instance.selectedPuzzle,1f);
		}

		// The texts start at zero scale so the elastic tweens pop them in.
		gzText.rectTransform.localScale = levelCompletedText.rectTransform.localScale = levelDescriptionText.rectTransform.localScale = Vector3.zero;

		// Shrink the circular mask to almost nothing over 0.5 s; NextLevel later grows it back to
		// 2800, and the completion callback turns the mask off again.
		GameManager.instance.circleMask.GetComponent<Mask>().enabled = true;
		GameManager.instance.circleMask.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0.01f,0.01f),0.5f).SetEase(Ease.Linear);
        AudioManager.instance.PlaySound(6);

        yield return new WaitForSeconds(0.5f);

		PlayAnimation();
		
	}

	void PlayAnimation(){
		// Grow the mask by one more tenth while keeping the product of both scales at 1, e.g. from
		// 0.3 and 3.33 to 0.4 and 2.5 over one second.
		levelLogoMask.rectTransform.DOScaleY((GameManager.instance.selectedPuzzle + 1)*0.1f,1f);
		levelLogo.rectTransform.DOScaleY(10f / (GameManager.instance.selectedPuzzle + 1),1f);


        // Random.Range with int bounds excludes the upper bound, so rand is 0 to 7, matching the
        // eight phrases in congArr.
        int rand = UnityEngine.Random.Range(0, 8);

        gzText.text = congArr[rand];
		gzText.rectTransform.DOScale(Vector3.one,1f).SetEase(Ease.OutElastic);

		// A finished level gets a single flash now plus the longer level sequence; otherwise the
		// single flash runs with nextLevel true so that the coroutine advances to the next puzzle
		// by itself.
		if(levelComplete){
			StartCoroutine(PlayParticleAnimation(false,1,false));
			StartCoroutine(PlayLevelCompleteAnimation());
		}else{
			StartCoroutine(PlayParticleAnimation(false,1,true));
		}
	}

	/// <summary>
	/// For each of the times rounds, flashes the white panel, plays a sound and a particle, then
	/// waits one second; the particle sits at a fixed point or a random one in local space, which
	/// this transform converts to world space.
	/// </summary>
	IEnumerator PlayParticleAnimation(bool randomPos,int times,bool nextLevel){
		for (int i = 0; i < times; i++) {
			Vector3 pos;
			if(randomPos){
				pos = new Vector3( UnityEngine.Random.Range(-300,300),UnityEngine.Random.Range(-300,700),0);
			}else{
				pos = new Vector3(0,200,0);
			}
			whitePanel.enabled = true;
			// Fade up to half alpha in 0.05 s, then FadeOutWhitePanel fades to zero over 0.9 s and
			// HideWhitePanel disables the panel.
			whitePanel.DOFade(0.5f,0.05f).OnComplete(FadeOutWhitePanel);

			AudioManager.instance.PlaySound(2);
			ParticleHolder.instance.playParticle(1,transform.TransformPoint(pos.x,pos.y,pos.z));

			// Only the fifth round (i == 4) of a finished level shows the next-level button, so a
			// call with fewer than five rounds never reveals it.
			if(i==4){
				if(nextLevel && levelComplete){
					btn_nextLevel.GetComponent<RectTransform>().DOScale(Vector3.one,0.5f).SetEase(Ease.OutBack);
				}
			}
			yield return new WaitForSeconds(1);
		}
		// After the last round and 1.5 s more, only an unfinished level advances by itself; a
		// finished level is not advanced here.
		if(nextLevel){
			yield return new WaitForSeconds(1.5f);
			if(!levelComplete){
				StartCoroutine(NextLevel());
			}
		}
	}


	void FadeOutWhitePanel(){
		whitePanel.DOFade(0,0.9f).OnComplete(HideWhitePanel);
	}

	void HideWhitePanel(){
		whitePanel.enabled = false;
	}

	IEnumerator PlayLevelCompleteAnimation(){
		yield return new WaitForSeconds(1f);
		levelCompletedText.text = PuzzleDB.Levels[GameManager.instance.selectedLevel].levelName + " " + Localization.GetText("INVENTED");
		levelCompletedText.rectTransform.DOScale(Vector3.one,1f).SetEase(Ease.OutElastic);

		levelLogoMask.rectTransform.DOScale(new Vector3(1.2f,1.2f,1.2f),0.5f).SetEase(Ease.OutBack);
		levelLogoBack.rectTransform.DOScale(new Vector3(1.2f,1.2f,1.2f),0.5f).SetEase(Ease.OutBack);


		yield return new WaitForSeconds(1f);

		StartCoroutine(PlayParticleAnimation(true,5,true));


		levelDescriptionText.text = PuzzleDB.Levels[GameManager.instance.selectedLevel].description;
		levelDescriptionText.rectTransform.DOScale(Vector3.one,1f).SetEase(Ease.OutElastic);

	}

	IEnumerator NextLevel(){
		

		// Disabling the button stops further clicks while the board is rebuilt.
		btn_nextLevel.enabled = false;

		Board.instance.ClearBoard();
		
		// An unfinished level moves to the next puzzle. A finished level resets to puzzle 0 of the
		// next level, and on a first solve it first updates the header and awards coins.
		if(!levelComplete){
			GameManager.instance.selectedPuzzle = GameManager.instance.selectedPuzzle + 1;
			Debug.Log("Level NOT Complete");
		}else{
			Debug.Log("Level Complete");
			if(firstTime){
				if(PlayerPrefs.GetInt(GameManager.instance.progressStr)<900){
				// The header icon index is the stored progress divided by ten, e.g. 245 gives icon
				// 24; progress of 900 or more leaves the header icon as it is.
				Header.instance.levelIcon.sprite = GameManager.instance.levelIconsArr[(PlayerPrefs.GetInt(GameManager.instance.progressStr) / 10)];
				Header.instance.progressBar.TickIndex = 0;
				}
				Header.instance.AwardCoins();
				// levelHint/250 is integer division: a levelHint of 600 gives (2 + 1) x 0.1 + 3.5
				// = 3.8 s of waiting before the next level loads.
				yield return new WaitForSeconds((PuzzleDB.Levels[GameManager.instance.selectedLevel].levelHint/250 + 1) * 0.1f +3.5f);
			}
			GameManager.instance.selectedPuzzle = 0;
			GameManager.instance.selectedLevel = GameManager.instance.selectedLevel + 1;
		}
		// The selection above must already be updated so that the board reads the new puzzle.
		Board.instance.ReadPuzzleData(GameManager.instance.selectedLevel,GameManager.instance.selectedPuzzle);

		Board.instance.blankWordList.GetComponent<Image>().raycastTarget = true;
		Header.instance.ChangeState(Header.MenuState.Game);
		// Reopening the mask shows the new board; when the tween completes,
		// DisablePuzzleCompleteScreen hides this screen.
		GameManager.instance.circleMask.GetComponent<RectTransform>().DOSizeDelta(new Vector2(2800f,2800f),0.5f).SetEase(Ease.Linear).OnComplete(DisablePuzzleCompleteScreen);
		GameManager.instance.userInteractionEnabled =  true;
        // The tutorial coin reward is given only once, guarded by the tutorial2 key in
        // PlayerPrefs.
        if (GameManager.instance.selectedLevel == 0 && GameManager.instance.selectedPuzzle == 2 && !PlayerPrefs.HasKey("tutorial2"))
        {
            PlayerPrefs.SetInt("tutorial2", 1);
            GameManager.instance.ShowCoinAnimation(500, User.TransactionType.TUTORIAL);
        }
    }

	public void ShowNextLevelIntroInit(){
		StartCoroutine("ShowNextLevelIntro");
	}

	IEnumerator ShowNextLevelIntro(){
		// The preview reads index selectedLevel + 1, so it runs only below 89; otherwise the
		// coroutine ends without calling NextLevel.
		if(GameManager.instance.selectedLevel<89){

            btn_nextLevel.enabled = false;
			panel.GetComponent<RectTransform>().DOScale(Vector3.zero,0.3f);
			yield return new WaitForSeconds(0.3f);

			// While the panel is shrunk, every element is zeroed and the panel is restored, so
			// each part can pop in on its own.
			btn_nextLevel.GetComponent<RectTransform>().localScale = Vector3.zero;
			gzText.GetComponent<RectTransform>().localScale = Vector3.zero;
			levelLogoMask.rectTransform.localScale = Vector3.zero;
			levelLogoBack.rectTransform.localScale = Vector3.zero;
			levelLogoBack.color = Color.white;
			levelCompletedText.rectTransform.localScale = Vector3.zero;
			levelDescriptionText.rectTransform.localScale = Vector3.zero;
			panel.GetComponent<RectTransform>().localScale = Vector3.one;

			gzText.text = Localization.GetText("YOUREINVENTING");
			gzText.rectTransform.DOScale(Vector3.one,0.5f).SetEase(Ease.OutBack);

			yield return new WaitForSeconds(0.5f);

			// Size the next level's icon the same way as in ShowPuzzleComplete, 1.9 times its
			// sprite rect.
			levelLogoBack.sprite = GameManager.instance.levelIconsArr[GameManager.instance.selectedLevel + 1];
			levelLogoBack.rectTransform.sizeDelta = GameManager.instance.levelIconsArr[GameManager.instance.selectedLevel + 1].rect.size * 1.9f; 
			levelLogoBack.rectTransform.DOScale(Vector3.one,0.5f).SetEase(Ease.OutBack);

			yield return new WaitForSeconds(0.5f);
			levelDescriptionText.text = PuzzleDB.Levels[GameManager.instance.selectedLevel+1].levelName;
			levelDescriptionText.rectTransform.DOScale(Vector3.one,0.5f).SetEase(Ease.OutBack);

			yield return new WaitForSeconds(2.5f);
			StartCoroutine(NextLevel());
		}
	}

	/// <summary>
	/// Runs when the mask finishes growing; turns the Mask off and deactivates this object.
	/// </summary>
	void DisablePuzzleCompleteScreen(){
        GameManager.instance.circleMask.GetComponent<Mask>().enabled = false;
        gameObject.SetActive(false);
	}


}
