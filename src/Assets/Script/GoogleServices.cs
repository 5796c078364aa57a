/*
 * Keeps the game's progress in sync between a JSON copy in PlayerPrefs and a Google Play Games
 * saved game, and sends scores to a leaderboard. Awake makes sure a local copy exists, loads it
 * into GameData.instance, then activates Play Games and signs in; a successful sign-in starts a
 * cloud load. Loading and saving both open the same named cloud slot, and the shared saveFlag
 * tells OnSaveGameLoad whether to commit the current data or read it back. Cloud saving stays off
 * until a cloud read has succeeded, so before that saves go only to PlayerPrefs.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi.SavedGame;
using System.Text;

public class GoogleServices : MonoBehaviour
{
    String SAVE_NAME = "gameData";
    public TextMeshProUGUI moneyUI;
    public TextMeshProUGUI cashUI;
    public TextMeshProUGUI moneyShop;
    public TextMeshProUGUI cashShop;
    /// <summary>
    /// Static, so it outlives each component; once sign-in succeeds, later Awake calls skip the
    /// Play Games setup.
    /// </summary>
    public static bool signInFlag = true;
    /// <summary>
    /// Set only by a successful cloud read in OnSavedGameDataRead; until then saveData writes only
    /// locally.
    /// </summary>
    static bool cloudFlag;
    /// <summary>
    /// Set by loadData or saveData before each open; if both run before the callback arrives, the
    /// later call decides the direction for both.
    /// </summary>
    bool saveFlag;
    static Action<bool> pf;
    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened component.
    /// </summary>
    public static GoogleServices instance { get; private set; }

    // Start is called before the first frame update
    void Start()
    {
    }

    private void Awake()
    {
        instance = this;
        if (!PlayerPrefs.HasKey("firstTime"))
        {
            PlayerPrefs.SetInt("firstTime", 1);
        }

        // On first run no JSON is stored yet, so the current data is saved first and loadLocal
        // always has something to read.
        if (!PlayerPrefs.HasKey(SAVE_NAME))
        {
            saveLocal();
        }
        loadLocal();

        if (!Social.localUser.authenticated && signInFlag)
        {
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
            signIn();
        }
    }

    void signIn()
    {
        // A failed sign-in leaves signInFlag true, so the next Awake tries again.
        Social.localUser.Authenticate((bool success) => {
            if (success)
            {
                loadData();
                signInFlag = false;
            }
        });
    }

    public void signOut()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    public void loadData()
    {
        saveFlag = false;
        if (Social.localUser.authenticated)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            savedGameClient.OpenWithManualConflictResolution(SAVE_NAME, DataSource.ReadCacheOrNetwork, true, ResolveConflit, OnSaveGameLoad);
        }
        else
        {
            // Without an account only PlayerPrefs is read, and the labels are refreshed at once
            // rather than in a callback.
            loadLocal();
            updateUI();
        }
    }

    public void saveData()
    {
        saveFlag = true;
        // Until one cloud read has worked, a save could replace cloud progress that was never
        // loaded, so it stays local.
        if(cloudFlag == false)
        {
            saveLocal();
        }
        else
        {
            if (Social.localUser.authenticated)
            {
                ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
                savedGameClient.OpenWithManualConflictResolution(SAVE_NAME, DataSource.ReadCacheOrNetwork, true, ResolveConflit, OnSaveGameLoad);
            }
            else
            {
                saveLocal();
            }
        }
    }

    private void saveLocal()
    {
        PlayerPrefs.SetString(SAVE_NAME, JsonUtility.ToJson(GameData.instance));
    }

    private void loadLocal()
    {
        string data = PlayerPrefs.GetString(SAVE_NAME);
        JsonUtility.FromJsonOverwrite(data, GameData.instance);
    }

    void ResolveConflit(IConflictResolver resolver, ISavedGameMetadata original,
                byte[] originalData, ISavedGameMetadata unmerged,
                byte[] unmergedData)
    {

        // When one side's bytes are missing, the other side is kept.
        if (originalData == null)
        {
            resolver.ChooseMetadata(unmerged);
        }
        else if (unmergedData == null)
        {
            resolver.ChooseMetadata(original);
        }
        else
        {
            string strOriginal = Encoding.ASCII.GetString(originalData);
            string strUnmerged = Encoding.ASCII.GetString(unmergedData);
            GameData originalGameData = new GameData();
            GameData unmergedGameData = new GameData();
            JsonUtility.FromJsonOverwrite(strOriginal, originalGameData);
            JsonUtility.FromJsonOverwrite(strUnmerged, unmergedGameData);

            // The copy with the higher highscore wins and a tie keeps the original; for example,
            // an original at 120 and an unmerged copy at 150 keep the unmerged one.
            if (unmergedGameData.highscore > originalGameData.highscore)
            {
                resolver.ChooseMetadata(unmerged);
            }
            else
            {
                resolver.ChooseMetadata(original);
            }
        }
    }

    void OnSaveGameLoad(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
            if (saveFlag)
            {
                // PlayerPrefs is written before the commit, so the local copy is current even if
                // the upload fails.
                saveLocal();
                byte[] savedData = Encoding.ASCII.GetBytes(JsonUtility.ToJson(GameData.instance));
                SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
                // The update carries no metadata changes; only the data bytes are replaced.
                SavedGameMetadataUpdate updatedMetadata = builder.Build();
                savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten);
            }
            else
            {
                savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
            }
        }
        else
        {
            // If the slot cannot be opened, the same direction is carried out against PlayerPrefs
            // instead.
            if (saveFlag)
            {
                saveLocal();
            }
            else
            {
                loadLocal();
            }
        }
    }

    void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            // An empty slot leaves the in-memory data as it is; it is still saved locally, and
            // cloud saving is turned on.
            if (data.Length != 0)
            {
                string savedData = Encoding.ASCII.GetString(data);
                JsonUtility.FromJsonOverwrite(savedData, GameData.instance);
            }
            cloudFlag = true;
            saveLocal();
            updateUI();
        }
    }

    void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
    }

    public void addScore2LeaderBoard(int data)
    {
        // The result of the report is ignored.
        Social.ReportScore(data, "YOUR_LEADERBOARD_ID", (bool success) => {

        });
    }

    public void showLeaderBoard()
    {
        // signIn only starts authentication, so the leaderboard is requested before sign-in has
        // finished.
        if (!Social.localUser.authenticated)
        {
            signIn();
        }
        PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
    }

    public void updateUI()
    {
        if (moneyUI != null)
        {
            // The "0" format shows a whole number with no separators.
            moneyUI.text = GameData.instance.coin.ToString("0");
        }
        if (cashUI != null)
        {
            cashUI.text = GameData.instance.cash.ToString("0");
        }
        if (moneyShop != null)
        {
            moneyShop.text = GameData.instance.coin.ToString("0");
        }
        if (cashShop != null)
        {
            cashShop.text = GameData.instance.cash.ToString("0");
        }
    }
}
