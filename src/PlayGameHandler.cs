/*
 * Lazily creates one GameObject named "PlayGame" that hosts this component and survives scene
 * loads, and routes Google Play Games sign-in, achievements and leaderboards through Unity's
 * Social API. Init activates the Play Games platform once. ShowLeaderboardOrInit signs the user in
 * if needed. After a fresh sign-in it re-sends every achievement whose key is saved in PlayerPrefs
 * and the stored best HP, ATK and DEF scores, then opens the leaderboard UI. Score and progress
 * reports are sent only while the user is authenticated, and their callbacks only log the result.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class PlayGameHandler : MonoBehaviour {

    /// <summary>
    /// Assigned only inside GetInstance and reused on every later access.
    /// </summary>
    private static PlayGameHandler mInstance = null;

    /// <summary>
    /// Instances come from AddComponent in GetInstance rather than from direct construction.
    /// </summary>
    private PlayGameHandler()
    {
    }

    public static PlayGameHandler GetInstance
    {
        get
        {
            // Unity's overloaded == also reports a destroyed component as null, so a destroyed
            // instance is replaced by a new GameObject here.
            if (mInstance == null )
            {
                GameObject go = new GameObject();
                go.name = "PlayGame";
                mInstance = go.AddComponent<PlayGameHandler>();
                // Without this, the host object would be destroyed on the next scene load and the
                // next access would build a fresh one.
                DontDestroyOnLoad(go);
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Guards Init so PlayGamesPlatform.Activate runs at most once per instance; later calls do
    /// nothing.
    /// </summary>
    private bool inited = false;

    public void Init()
    {
        if (!this.inited)
        {
            this.inited = true;
            PlayGamesPlatform.Activate();
        }
    }

    public void ShowLeaderboardOrInit()
    {
        // If the user is already signed in, the UI opens at once and nothing is re-sent; the
        // re-sync below runs only after a new authentication.
        if (!Social.localUser.authenticated)
        {
            Debug.Log("Authenticating...");


            // Authenticate is asynchronous, so everything in this callback runs later, once the
            // sign-in attempt finishes.
            Social.localUser
                .Authenticate(success =>
                {
                    if (success)
                    {
                        Debug.Log("Successfully authenticated");

                        // 2020.08.26 (매번 로그인할때마다 저장된 성적 보고)
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_1")) {
                            // Only the presence of each key matters, not its stored value, and the
                            // same string serves as both the PlayerPrefs key and the achievement
                            // id, so each is reported as 100 percent complete.
                            ReportProgress("ACHIEVEMENT_ID_BOSS_1", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_2")) {
                            ReportProgress("ACHIEVEMENT_ID_BOSS_2", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_3")) {
                            ReportProgress("ACHIEVEMENT_ID_BOSS_3", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_4")) {
                            ReportProgress("ACHIEVEMENT_ID_BOSS_4", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_5")) {
                            ReportProgress("ACHIEVEMENT_ID_BOSS_5", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_6")) {
                            ReportProgress("ACHIEVEMENT_ID_BOSS_6", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_BOSS_7")) {
                            ReportProgress("ACHIEVEMENT_ID_BOSS_7", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_10")) {
                            ReportProgress("ACHIEVEMENT_ID_KILL_10", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_20")) {
                            ReportProgress("ACHIEVEMENT_ID_KILL_20", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_50")) {
                            ReportProgress("ACHIEVEMENT_ID_KILL_50", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_80")) {
                            ReportProgress("ACHIEVEMENT_ID_KILL_80", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_100")) {
                            ReportProgress("ACHIEVEMENT_ID_KILL_100", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_KILL_150")) {
                            ReportProgress("ACHIEVEMENT_ID_KILL_150", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_5")) {
                            ReportProgress("ACHIEVEMENT_ID_LEVEL_5", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_10")) {
                            ReportProgress("ACHIEVEMENT_ID_LEVEL_10", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_20")) {
                            ReportProgress("ACHIEVEMENT_ID_LEVEL_20", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_50")) {
                            ReportProgress("ACHIEVEMENT_ID_LEVEL_50", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_70")) {
                            ReportProgress("ACHIEVEMENT_ID_LEVEL_70", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_LEVEL_100")) {
                            ReportProgress("ACHIEVEMENT_ID_LEVEL_100", 100);
                        }
                        if(PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_STAGE2")) {
                            ReportProgress("YOUR_ACHIEVEMENT_ID_STAGE2", 100);
                        }
                        if(PlayerPrefs.HasKey("YOUR_ACHIEVEMENT_ID_STAGE3")) {
                            ReportProgress("YOUR_ACHIEVEMENT_ID_STAGE3", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_22")) {
                            ReportProgress("ACHIEVEMENT_ID_22", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_23")) {
                            ReportProgress("ACHIEVEMENT_ID_23", 100);
                        }
                        if(PlayerPrefs.HasKey("ACHIEVEMENT_ID_24")) {
                            ReportProgress("ACHIEVEMENT_ID_24", 100);
                        }

                        // 업적 리더보드 HP ATK DEF
                        UpdateMaxValueToScoreLoaded(0, 0, 0);

                        // The reports above are only started here, not awaited, so the UI can open
                        // before their callbacks arrive.
                        ShowLeaderboard();
                    }
                    else
                    {
                        // On failure nothing is re-sent and the leaderboard UI is not shown.
                        Debug.Log("Authentication failed.");
                    }
                });
        }
        else {
            ShowLeaderboard();
        }
    }

    private void ShowLeaderboard()
    {
        Social.ShowLeaderboardUI();
    }
    
    /// <summary>
    /// Passing zeros never lowers a saved best, so after sign-in this call simply re-reports the
    /// stored value for each of the three boards.
    /// </summary>
    public void UpdateMaxValueToScoreLoaded(int hp, int atk, int def)
    {
        UpdateMaxValueToScoreLoaded("LEADERBOARD_ID_HP", hp); //hp
        UpdateMaxValueToScoreLoaded("LEADERBOARD_ID_ATK", atk); // atk
        UpdateMaxValueToScoreLoaded("LEADERBOARD_ID_DEF", def); // def
    }
    /// <summary>
    /// Keeps the larger of checkVal and the saved value; with 120 saved and checkVal 90, it saves
    /// and reports 120, while checkVal 150 saves and reports 150, and with no saved key checkVal is
    /// stored as is, even 0.
    /// </summary>
    private void UpdateMaxValueToScoreLoaded(string id, int checkVal)
    {
        int max = checkVal;

        if (PlayerPrefs.HasKey(id))
        {
            int storedMax = PlayerPrefs.GetInt(id);
            if (max < storedMax)
            {
                max = storedMax;
            }
        }

        // The best is saved even when the user is not signed in, so it survives and is sent by the
        // sign-in re-sync later.
        PlayerPrefs.SetInt(id, max);
        // Goes through the singleton accessor rather than this instance, creating the host object
        // if none exists yet.
        GetInstance.ReportScore(id, max);
    }

    /// <summary>
    /// Scores are dropped without a report when the user is not signed in; int values from the
    /// caller widen to long.
    /// </summary>
    public void ReportScore(string leaderboardId, long score)
    {
        if (Social.localUser.authenticated)
        {
            Debug.Log("****Start ReportScore");
            Social.ReportScore(score, leaderboardId, HandleScoreReported);
        }
    }

    public void HandleScoreReported(bool success)
    {
        Debug.Log("*** HandleScoreReported: success = " + success);
    }

    /// <summary>
    /// Unity's Social API reads progress as a percentage, so 100 marks the achievement complete;
    /// nothing is sent when the user is not signed in.
    /// </summary>
    public void ReportProgress(string achievementId, double progress)
    {
        if (Social.localUser.authenticated)
        {
            Debug.Log("*** Start ReportProgress");
            Social.ReportProgress(achievementId, progress, HandleProgressReported);
        }
    }

    private void HandleProgressReported(bool success)
    {
        Debug.Log("*** HandleProgressReported: success = " + success);
    }
}
