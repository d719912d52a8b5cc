/*
 * Drives the in-game dialogs and pause state: pausing sets Time.timeScale to 0, and resuming sets
 * it back to 1. The back key acts on whichever dialog is open. Game over waits half a second
 * before freezing time and showing the result dialog. Leaving loads scene 0, replaying selects the
 * level in DataManager and loads scene 1, and sharing passes the score to the share helper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class GameUiController : MonoBehaviour {

	[SerializeField]
	MainDialog tutorialHelpDialog;

	[SerializeField]
	MainDialog pauseDialog;

	[SerializeField]
	GameOverDialog gameOverDialog;

	private bool gameOver = false;

	bool isPaused = false;

	[SerializeField]
	ShareUtils shareUtils;

	public bool IsPaused
	{
		get{ return isPaused; }
		set{ isPaused = value; }
	}

	public void GameOver(bool hasWon)
	{
		IABHandler.Instance.AdScript.ShowBanner ();

		// Started by name so that it can take the win flag as an argument.
		StartCoroutine ("StopAnimationsCoroutine", hasWon);
		gameOver = true;

	}

	IEnumerator StopAnimationsCoroutine(bool hasWon)
	{
		yield return new WaitForSeconds (0.5f);
		// WaitForSeconds runs on scaled time, so the wait has to finish before timeScale is set to
		// 0.
		Time.timeScale = 0;
		gameOverDialog.ShowDialog (hasWon);
	}

	public void LoadLevelsMenu()
	{
		Application.LoadLevelAsync (0);
	}

	public void CloseGameOverDialog()
	{
		LoadLevelsMenu ();
		gameOverDialog.DismissDialog ();
		// Restored so the loaded scene doesn't start frozen.
		Time.timeScale = 1;
	}

	public void QuitGame()
	{
		isPaused = true;
		LoadLevelsMenu ();
		Time.timeScale = 1;
		if (pauseDialog.gameObject.activeInHierarchy) {
			pauseDialog.DismissDialog ();
		}
		// The interstitial is shown only to players without Pro.
		if (!DataManager.Instance.HasPro ()) {
			IABHandler.Instance.AdScript.ShowInterstitial ();
		}
	}

	public void ShowPauseGame()
	{
		isPaused = true;
		pauseDialog.ShowDialog ();
		Time.timeScale = 0;
		IABHandler.Instance.AdScript.ShowBanner ();
	}

	public void ResumeGame()
	{
		IABHandler.Instance.AdScript.HideBanner ();
		isPaused = false;
		pauseDialog.DismissDialog ();
		Time.timeScale = 1;
	}

	public void ShowTutorialHelpGame()
	{
		isPaused = true;
		tutorialHelpDialog.ShowDialog ();
		Time.timeScale = 0;
	}

	public void ResumeGameFromTutorialHelp()
	{
		isPaused = false;
		tutorialHelpDialog.DismissDialog ();
		Time.timeScale = 1;
	}

	void Update()
	{
		// Back key priority: an open pause dialog resumes, then game over closes, then tutorial
		// help resumes; with none of them open, the game pauses.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (pauseDialog.gameObject.activeInHierarchy) {
				ResumeGame ();
			}
			else if(gameOverDialog.gameObject.activeInHierarchy)
			{
				CloseGameOverDialog ();
			}
			else if(tutorialHelpDialog.gameObject.activeInHierarchy)
			{
				ResumeGameFromTutorialHelp ();
			}
			else if(!pauseDialog.gameObject.activeInHierarchy && !gameOverDialog.gameObject.activeInHierarchy)
			{
				ShowPauseGame ();
			}
		}
	}

	public void PlayLevel(int tier, int speed)
	{
		gameOverDialog.DismissDialog ();
		Time.timeScale = 1;
		DataManager.Instance.IsTutorial = false;
		// DataManager.PlayLevel takes speed before tier, and the last played index is saved only
		// for tier levels (tier 0 or more).
		DataManager.Instance.PlayLevel (speed, tier, tier >= 0);
		Application.LoadLevel (1);
	}
	public string getExternalAndroidPath() {
		AndroidJavaClass envCls = new AndroidJavaClass("android.os.Environment");
		AndroidJavaObject obj = envCls.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");        
		string fstr = obj.Call <string>("getPath");
		return fstr + "/mc_ss.png";
	}

	public void ShareImage()
	{
		shareUtils.ScreenshotEncodeAndShare (DataManager.Instance.CurrentScore, true);
	}

	Texture2D mScreenImage;

	bool hasSavedPng = false;

	/// <summary>
	/// Writes the screenshot PNG to external storage once, then starts an Android ACTION_SEND
	/// intent with its file URI; any exception is logged and ignored.
	/// </summary>
	IEnumerator ShareImageAndroid()
	{
		try
		{
			string savePath = getExternalAndroidPath ();
			if (!hasSavedPng) {
				byte[] bytes = mScreenImage.EncodeToPNG ();
				// The texture is destroyed after encoding, so hasSavedPng stops later calls from
				// encoding it again.
				Destroy (mScreenImage);
				File.Delete (savePath);
				File.WriteAllBytes (savePath, bytes);
				hasSavedPng = true;
			}

			AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
			intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
			AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("parse", "file://" + savePath);
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_STREAM"), uriObject);
			intentObject.Call<AndroidJavaObject> ("setType", "image/*");

			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			currentActivity.Call("startActivity", intentObject);
		}
		catch(System.Exception e)
			{
				Debug.Log(e.Message);
			}

		yield return null;
	}
}
