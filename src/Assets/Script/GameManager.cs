/*
 * Drives the menu and in-game panels, the end of a run, purchases and rewarded ads. Start copies
 * coin and cash from GameData and restores the volume setting. StartGame swaps to the in-game
 * panels. EndGame runs once per scene: it adds the player's run money to the stored coins, saves
 * through GoogleServices, shows the game-over panel and reloads the scene after restartDelay.
 * Purchase and ad callbacks add cash to GameData, then refresh the UI and save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.Advertisements;

public class GameManager : MonoBehaviour
{
    public bool gameStart = false;
    public bool gameOver = false;
    public GameObject gameOverUI;
    public GameObject gameStartUI;
    public GameObject gameScoreUI;
    public GameObject gameMoneyUI;
    public GameObject gameShopUI;
    public GameObject gameIAP;
    public GameObject gameError;
    public GameObject gameScope;
    public GameObject gameSettingUI;
    public GameObject gameLoadUI;
    public GameObject learn1;
    public Slider loader;
    public Slider volumeSlider;
    int money = 0;
    int cash = 0;
    float restartDelay = 2f;

    void Start()
    {
        money = GameData.instance.coin;
        cash = GameData.instance.cash;

        // On first launch the volume is stored as 1 but the slider keeps its scene value.
        if (PlayerPrefs.HasKey("volume"))
        {
            volumeSlider.value = PlayerPrefs.GetFloat("volume");
        }
        else
        {
            PlayerPrefs.SetFloat("volume", 1f);
        }

        Advertisement.Initialize("YOUR_ADS_GAME_ID");
    }

    public void StartGame()
    {
        gameStart = true;
        gameStartUI.SetActive(false);
        gameShopUI.SetActive(false);
        gameScoreUI.SetActive(true);
        gameMoneyUI.SetActive(true);
        gameScope.SetActive(true);
        gameSettingUI.SetActive(false);

        // The key is written before the tip is shown, so the tutorial appears only in the first
        // game; it hides itself after 7 seconds.
        if (!PlayerPrefs.HasKey("learn1"))
        {
            PlayerPrefs.SetInt("learn1", 1);
            learn1.SetActive(true);
            Invoke("hideLearn1", 7f);
        }
        AudioManager.instance.PlayAudio("button");
    }

    public void hideLearn1()
    {
        learn1.SetActive(false);
    }

    public void EndGame()
    {
        // Repeated calls during one run are ignored, so the run's money is added and the restart
        // scheduled only once.
        if (gameOver == false)
        {
            hideLearn1();
            // Stored data is loaded before reading coin, then the run's total is added, e.g. 120
            // stored plus 15 collected saves 135.
            GoogleServices.instance.loadData();
            money = GameData.instance.coin;
            PlayerControls playerControls = GameObject.FindWithTag("Player").GetComponent<PlayerControls>();
            money += playerControls.getMoney();
            GameData.instance.coin = money;
            GoogleServices.instance.saveData();

            gameMoneyUI.SetActive(false);
            gameScope.SetActive(false);
            gameOverUI.SetActive(true);
            gameOver = true;

            GoogleServices.signInFlag = false;

            // Reloading the active scene resets gameStart, gameOver and every panel to their scene
            // defaults.
            Invoke("Restart", restartDelay);
        }
    }

    void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void ExitGame()
    {
        AudioManager.instance.PlayAudio("button");
        GoogleServices.instance.signOut();
        Application.Quit();
    }

    public void OpenLeaderBoard()
    {
        AudioManager.instance.PlayAudio("button");
        GoogleServices.instance.showLeaderBoard();
    }

    public void OpenShop()
    {
        AudioManager.instance.PlayAudio("button");
        gameStartUI.SetActive(false);
        gameShopUI.SetActive(true);
        gameScoreUI.SetActive(false);
        gameMoneyUI.SetActive(false);
        gameScope.SetActive(false);
    }

    public void CloseShop()
    {
        AudioManager.instance.PlayAudio("button");
        gameStartUI.SetActive(true);
        gameShopUI.SetActive(false);
        gameScoreUI.SetActive(false);
        gameMoneyUI.SetActive(false);
        gameScope.SetActive(false);
    }

    public void OpenIAP()
    {
        AudioManager.instance.PlayAudio("button");
        // CloseError plays the button sound as well as hiding the error panel.
        CloseError();
        gameIAP.SetActive(true);
    }

    public void CloseIAP()
    {
        AudioManager.instance.PlayAudio("button");
        gameIAP.SetActive(false);
    }

    public void OpenError()
    {
        AudioManager.instance.PlayAudio("button");
        gameError.SetActive(true);
    }

    public void CloseError()
    {
        AudioManager.instance.PlayAudio("button");
        gameError.SetActive(false);
    }

    public void onCash30Success()
    {
        AudioManager.instance.PlayAudio("button");
        // Each purchase callback adds a fixed amount of cash, refreshes the UI and saves.
        GameData.instance.cash += 30;
        GoogleServices.instance.updateUI();
        GoogleServices.instance.saveData();
    }

    public void onCash60Success()
    {
        AudioManager.instance.PlayAudio("button");
        GameData.instance.cash += 60;
        GoogleServices.instance.updateUI();
        GoogleServices.instance.saveData();
    }

    public void onCash150Success()
    {
        AudioManager.instance.PlayAudio("button");
        GameData.instance.cash += 150;
        GoogleServices.instance.updateUI();
        GoogleServices.instance.saveData();
    }

    public void openSetting()
    {
        AudioManager.instance.PlayAudio("button");
        gameStartUI.SetActive(false);
        gameSettingUI.SetActive(true);
    }

    public void closeSetting()
    {
        AudioManager.instance.PlayAudio("button");
        gameStartUI.SetActive(true);
        gameSettingUI.SetActive(false);
    }

    IEnumerator LoadGameAsync()
    {
        gameLoadUI.SetActive(true);
        // Loads the scene at build index 0 while the loading panel shows progress.
        AsyncOperation operation = SceneManager.LoadSceneAsync(0);
        while (!operation.isDone)
        {
            // Async loading reports at most 0.9 until the scene activates, so progress is rescaled
            // to reach 1, e.g. 0.45 becomes 0.5.
            float progress = Mathf.Clamp01(operation.progress / .9f);
            loader.value = progress;
            yield return null;
        }
    }

    public void showAds()
    {
        // If no ad is ready, nothing is shown and no reward is given.
        if (Advertisement.IsReady())
        {
            Advertisement.Show("rewardedVideo", new ShowOptions
            {
                resultCallback = HandleAdResults
            });
        }
    }

    void HandleAdResults(ShowResult result)
    {
        switch (result)
        {
            // Only a fully watched ad adds 3 cash; skipped and failed results change nothing.
            case ShowResult.Finished:
                GameData.instance.cash += 3;
                GoogleServices.instance.updateUI();
                GoogleServices.instance.saveData();
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }

}
