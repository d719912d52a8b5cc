/*
 * Shows the end-of-level dialog: it picks the win or lose background and title, records the result
 * through DataManager, and gives the continue button an action through GameUiController. Players
 * without pro who are not in the tutorial see an interstitial ad first. A tutorial win hides the
 * share, label and text containers and may turn the button into "Play" for a saved tier and speed.
 * Both paths then show the current score and speed. Callers use ShowDialog(bool), which runs the
 * base MainDialog.ShowDialog first so that the dialog counter and background are updated.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GameOverDialog : MainDialog
{

    [SerializeField]
    private Text nextButtonText;

	[SerializeField]
    private GameObject[] labelObjects;
    [SerializeField]
    private GameObject[] textContainersObjects;
    [SerializeField]
    private GameObject tutorialCompleteText;

    [SerializeField]
    private GameUiController gameUiController;
    [SerializeField]
    private Image bgImage;
    [SerializeField]
    private Sprite[] bgs;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private Text speedText;
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private GameObject shareContainer;
    [SerializeField]
    private GameObject Next;

    private bool isWin;

    public void ShowDialog(bool isWin)
    {
        base.ShowDialog();
        this.isWin = isWin;
        // The ad is skipped for pro owners and during the tutorial.
        if (!DataManager.Instance.HasPro() && !DataManager.Instance.IsTutorial)
        {
            IABHandler.Instance.AdScript.ShowInterstitial();
        }
        

        if (isWin)
        {
            // This records whether the tutorial branch already gave the button a "Play" action, so
            // the close action below is added only when it did not.
            bool playButton = false;
            // Index 1 holds the win background and index 0 the lose one, so bgs needs at least two
            // sprites.
            bgImage.sprite = bgs[1];
            titleText.text = "YOU WIN!";

            // Only non-tutorial wins are recorded as completed levels.
            if (!DataManager.Instance.IsTutorial)
            {
                DataManager.Instance.CompleteLevel(true);

            }
            else
            {
                shareContainer.SetActive(false);
                tutorialCompleteText.SetActive(true);
                foreach (GameObject labObj in labelObjects)
                {
                    labObj.SetActive(false);
                }
                foreach (GameObject textCont in textContainersObjects)
                {
                    textCont.SetActive(false);
                }
                // Only a saved speed of zero or more makes the button start the saved tier and
                // speed. Otherwise the tutorial win closes like a normal win.
                if (DataManager.Instance.TutorialSavedSpeed >= 0)
                {
                    nextButtonText.text = "Play";
                    continueButton.onClick.AddListener(() =>
                    {
						// The saved tier and speed are read from DataManager on click, not when
						// the dialog opens.
						gameUiController.PlayLevel(DataManager.Instance.TutorialSavedTier, DataManager.Instance.TutorialSavedSpeed);
                    });
                    playButton = true;
                }


            }

			if (!playButton)
            {
                continueButton.onClick.AddListener(() =>
                {
                    gameUiController.CloseGameOverDialog();
                });
            }

        }
        else
        {

            // A loss is recorded whether or not the tutorial is running.
            DataManager.Instance.CompleteLevel(false);
            bgImage.sprite = bgs[0];
            titleText.text = "YOU LOOSE!";
            continueButton.onClick.AddListener(() =>
            {
                gameUiController.CloseGameOverDialog();
            });
        }

        // Adding string.Empty turns the numbers into label text.
        scoreText.text = DataManager.Instance.CurrentScore + string.Empty;
        speedText.text = DataManager.Instance.CurrentSpeed + string.Empty;


    }

    public void NextLevel()
    {
    }
}
