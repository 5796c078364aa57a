// Stand-in for the Google Play Games plugin (sign-in, saved games, leaderboard) and Unity Ads. The services are
// not here: a local player signs in, saved games and leaderboard scores are kept in memory, and an ad is always
// watched to the end unless a test sets another result. Only the members that the game's scripts call.
using System;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static LocalUser localUser = new LocalUser();
        public static Dictionary<string, long> leaderboards = new Dictionary<string, long>();

        // keeps the best score of each leaderboard
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated && score > leaderboards.GetValueOrDefault(board))
                leaderboards[board] = score;
            callback(localUser.authenticated);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public bool authenticated;
        /// <summary>
        /// Sign-in always succeeds at once with no sign-in screen, unlike the plugin.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static ShowResult result = ShowResult.Finished;
        static bool ready;
        public static void Initialize(string gameId) => ready = true;
        public static bool IsReady() => ready;
        /// <summary>
        /// The callback runs at once with the set result and no ad is shown; IsReady ignores the
        /// game id.
        /// </summary>
        public static void Show(string placementId, ShowOptions options) => options.resultCallback(result);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance = new PlayGamesPlatform();
        public SavedGameClient SavedGame = new SavedGameClient();
        /// <summary>
        /// Both do nothing here; the plugin's Activate makes Play Games the active Social platform.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }
        public static void Activate() { }
        public void SignOut() => UnityEngine.Social.localUser.authenticated = false;
        /// <summary>
        /// Prints the stored best score instead of opening the leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI(string board) =>
            Console.WriteLine($"leaderboard {board}: {UnityEngine.Social.leaderboards.GetValueOrDefault(board)}");
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success }

    public interface ISavedGameMetadata { }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData,
        ISavedGameMetadata unmerged, byte[] unmergedData);

    public interface ISavedGameClient
    {
        void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
            ConflictCallback resolveFunction, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate();
        }
    }

    public class SavedGameMetadata : ISavedGameMetadata
    {
        public string filename;
        public byte[] data;
    }

    // one byte[] a save name; a test may put a second, unmerged version in `unmerged`
    public class SavedGameClient : ISavedGameClient, IConflictResolver
    {
        public Dictionary<string, byte[]> saves = new Dictionary<string, byte[]>(), unmerged = new Dictionary<string, byte[]>();
        SavedGameMetadata chosen;

        public void ChooseMetadata(ISavedGameMetadata chosenMetadata) => chosen = (SavedGameMetadata)chosenMetadata;

        /// <summary>
        /// Every request succeeds at once, while the plugin answers later and can fail.
        /// </summary>
        public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
            ConflictCallback resolveFunction, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            if (unmerged.Remove(filename, out byte[] other))
            {
                var original = new SavedGameMetadata { filename = filename, data = saves.GetValueOrDefault(filename) };
                resolveFunction(this, original, original.data, new SavedGameMetadata { filename = filename, data = other }, other);
                saves[filename] = chosen.data;
            }
            completedCallback(SavedGameRequestStatus.Success, new SavedGameMetadata { filename = filename });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback) =>
            completedCallback(SavedGameRequestStatus.Success, saves.GetValueOrDefault(((SavedGameMetadata)metadata).filename) ?? new byte[0]);

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            saves[((SavedGameMetadata)metadata).filename] = updatedBinaryData;
            callback(SavedGameRequestStatus.Success, metadata);
        }
    }
}
