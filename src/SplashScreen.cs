/*
 * Localizes and fills the loading labels, starts an asynchronous load of levelToLoad, and shows
 * that load's progress on a bar in tenths.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
	public string levelToLoad;

	public Text loadingText;

	public Text versionText;

	public ProgressBarItem progressBar;

	private int loadProgress;

	private AsyncOperation async;

	private void Start()
	{
		Localization.Init();
		loadingText.text = Localization.GetText("LOADING").ToUpper();
		versionText.text = Constants.APP_VERSION;
		async = SceneManager.LoadSceneAsync(levelToLoad);
	}

	private void Update()
	{
		// Progress times ten is truncated, so 0.45 becomes tick 4, and the bar is set only when
		// that value changes.
		if (async != null && loadProgress != (int)(async.progress * 10f))
		{
			loadProgress = (int)(async.progress * 10f);
			progressBar.TickIndex = loadProgress;
		}
	}
}
