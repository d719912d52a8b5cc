using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The levels map, scene 0. It sets up the data at the first start, shows the player's coins,
/// plays the music and starts the level that a map button picks.
/// </summary>
public class MapController : MonoBehaviour
{
    [SerializeField]
    private Text creditsText;

    void Start()
    {
        if (!DataManager.Instance.Initialized)
        {
            DataManager.Instance.Initialize();
        }
        else
        {
            IABHandler.Instance.CheckLoadInterstetial();
        }
        creditsText.text = DataManager.Instance.PlayerData.Credits + string.Empty;
        AudioManager.Instance.PlayGameMusic();
    }

    /// <summary>
    /// A tier of 0 or more is level tier of episode speed; a negative tier is speed level speed.
    /// A level that the player still holds locked does not start.
    /// </summary>
    public void PlayLevel(int tier, int speed)
    {
        PlayerData playerData = DataManager.Instance.PlayerData;
        PlayerLevelData level = tier < 0 ? playerData.Episodes[3].Levels[speed] : playerData.Episodes[speed].Levels[tier];
        if (level.IsLocked)
        {
            return;
        }
        if (!playerData.HasSeenTutorial)
        {
            // A new player plays the tutorial first; its game-over dialog starts the picked level.
            DataManager.Instance.TutorialSavedTier = tier;
            DataManager.Instance.TutorialSavedSpeed = speed;
            playerData.HasSeenTutorial = true;
            DataManager.Instance.InvalidateData();
            DataManager.Instance.IsTutorial = true;
            DataManager.Instance.PlayLevel(0, 0, false);
        }
        else
        {
            DataManager.Instance.IsTutorial = false;
            DataManager.Instance.PlayLevel(speed, tier, tier >= 0);
        }
        Application.LoadLevel(1);
    }
}
