using System;

// The saved progress: kept locally (PlayerPrefs) and in the cloud as JSON by GoogleServices
[Serializable]
public class GameData
{
    public static GameData instance = new GameData();

    public int coin, cash, highscore;
    public int cubeSkin;
    public int rocket, magnet, gun;
    public int cube01, cube02;
}
