/*
 * Tracks three timed quests that unlock once their saved progress reaches the number of ad views
 * QuestData requires. LoadQuestData rebuilds each countdown from a start time saved in
 * PlayerPrefs, at Start and on each resume. Update then counts down each unlocked quest, firing
 * its Active event every frame and its Deactive event once the time runs out. ResetLimitValue
 * stores KEY_UNLOCK_LIMIT according to which quests remain unlocked.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class QuestTimeManager : MonoBehaviour
{
    [Header("Components")]
    public static QuestTimeManager instance;

    [Header("Settings")]
    public bool isQuest1Unlocked;
    public bool isQuest2Unlocked;
    public bool isQuest3Unlocked;

    public float quest1TimeRemaining;
    public float quest2TimeRemaining;
    public float quest3TimeRemaining;

    public UnityEvent OnQuest1Active;
    public UnityEvent OnQuest2Active;
    public UnityEvent OnQuest3Active;

    public UnityEvent OnQuest1Deactive;
    public UnityEvent OnQuest2Deactive;
    public UnityEvent OnQuest3Deactive;


    private void Awake()
    {
        // When the build has quests turned off the object is destroyed and claims nothing.
        if (!VersionConfig.QUEST)
        {
            Destroy(gameObject);
            return;
        }

        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        LoadQuestData();
    }

    /// <summary>
    /// A quest counts as unlocked when its progress is at least the required number of ad views and
    /// time is still left; otherwise its start time and progress keys are deleted. KEY_UNLOCK_LIMIT
    /// is removed when no quest is unlocked.
    /// </summary>
    public void LoadQuestData()
    {
        int currentQuest1 = PlayerPrefs.GetInt("KEY_QUEST1_CURRENT_PROGRESS", 0);
        int currentQuest2 = PlayerPrefs.GetInt("KEY_QUEST2_CURRENT_PROGRESS", 0);
        int currentQuest3 = PlayerPrefs.GetInt("KEY_QUEST3_CURRENT_PROGRESS", 0);

        int quest1NumOfTimeToWatchAd = QuestData.quest1NumOfTimeToWatchAds;
        int quest2NumOfTimeToWatchAd = QuestData.quest2NumOfTimeToWatchAds;
        int quest3NumOfTimeToWatchAd = QuestData.quest3NumOfTimeToWatchAds;

        int quest1TimeToNextQuest = QuestData.quest1TimeToNextQuest;
        int quest2TimeToNextQuest = QuestData.quest2TimeToNextQuest;
        int quest3TimeToNextQuest = QuestData.quest3TimeToNextQuest;

        var isUnlocked = false;

        // The timers are set again below from the saved start times, so a quest still running from
        // before a pause whose window has since run out ends on the next Update.
        quest1TimeRemaining = 0f;
        quest2TimeRemaining = 0f;
        quest3TimeRemaining = 0f;

        if (currentQuest1 >= quest1NumOfTimeToWatchAd)
        {
            var timeRemaining = GetRemainingTime(QuestData.Quest.Quest1);
            if (timeRemaining > 0)
            {
                isQuest1Unlocked = true;
                isUnlocked = true;
                quest1TimeRemaining = timeRemaining;
            }
            else
            {
                PlayerPrefs.DeleteKey("KEY_QUEST1_START_TIME");
                PlayerPrefs.DeleteKey("KEY_QUEST1_CURRENT_PROGRESS");
            }
        }

        if (currentQuest2 >= quest2NumOfTimeToWatchAd)
        {
            var timeRemaining = GetRemainingTime(QuestData.Quest.Quest2);
            if (timeRemaining > 0)
            {
                isQuest2Unlocked = true;
                isUnlocked = true;
                quest2TimeRemaining = timeRemaining;
            }
            else
            {
                PlayerPrefs.DeleteKey("KEY_QUEST2_START_TIME");
                PlayerPrefs.DeleteKey("KEY_QUEST2_CURRENT_PROGRESS");
            }
        }


        if (currentQuest3 >= quest3NumOfTimeToWatchAd)
        {
            var timeRemaining = GetRemainingTime(QuestData.Quest.Quest3);
            if (timeRemaining > 0)
            {
                isQuest3Unlocked = true;
                isUnlocked = true;
                quest3TimeRemaining = timeRemaining;
            }
            else
            {
                PlayerPrefs.DeleteKey("KEY_QUEST3_START_TIME");
                PlayerPrefs.DeleteKey("KEY_QUEST3_CURRENT_PROGRESS");
            }
        }

        if (!isUnlocked)
        {
            PlayerPrefs.DeleteKey("KEY_UNLOCK_LIMIT");
        }
    }

    /// <summary>
    /// Returns the seconds left in a quest's window: the window length minus the seconds elapsed
    /// since its saved start. For a 3600 s window started 1000 s ago this gives 2600. A missing
    /// start time, an expired window, or a start time in the future (elapsed -10 gives 3610, above
    /// 3600) all return 0.
    /// </summary>
    public float GetRemainingTime(QuestData.Quest _questType)
    {
        TimeSpan? dif = null;

        double timeDistance = 0;

        switch (_questType)
        {
            case QuestData.Quest.Quest1:
                dif = GetDifferenceTime("KEY_QUEST1_START_TIME");
                if (dif != null)
                {
                    timeDistance = QuestData.quest1TimeToNextQuest - dif.Value.TotalSeconds;
                    if (timeDistance > 0 && timeDistance <= QuestData.quest1TimeToNextQuest)
                    {
                        return (float)timeDistance;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            case QuestData.Quest.Quest2:
                dif = GetDifferenceTime("KEY_QUEST2_START_TIME");
                if (dif != null)
                {
                    timeDistance = QuestData.quest2TimeToNextQuest - dif.Value.TotalSeconds;
                    if (timeDistance > 0 && timeDistance <= QuestData.quest2TimeToNextQuest)
                    {
                        return (float)timeDistance;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }

            case QuestData.Quest.Quest3:
                dif = GetDifferenceTime("KEY_QUEST3_START_TIME");
                if (dif != null)
                {
                    timeDistance = QuestData.quest3TimeToNextQuest - dif.Value.TotalSeconds;
                    if (timeDistance > 0 && timeDistance <= QuestData.quest3TimeToNextQuest)
                    {
                        return (float)timeDistance;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }

            default:
                return 0;
        }
    }

    /// <summary>
    /// The saved value must be a DateTime.ToBinary number stored as a string; Convert.ToInt64
    /// throws on a non-numeric string. The result is the time since that moment, or null when the
    /// key is absent.
    /// </summary>
    public TimeSpan? GetDifferenceTime(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            DateTime newTime = DateTime.Now;

            long temp = Convert.ToInt64(PlayerPrefs.GetString(key));

            DateTime oldDate = DateTime.FromBinary(temp);

            TimeSpan difference = newTime.Subtract(oldDate);
            return difference;
        }

        return null;
    }

    /// <summary>
    /// Active fires on every frame a quest is unlocked, including the frame it runs out. The flag
    /// is cleared before ResetLimitValue, so the stored limit only counts the quests still running.
    /// </summary>
    void Update()
    {
        if (isQuest1Unlocked)
        {
            quest1TimeRemaining -= Time.deltaTime;
            OnQuest1Active.Invoke();

            if (quest1TimeRemaining <= 0f)
            {
                isQuest1Unlocked = false;
                quest1TimeRemaining = 0f;
                ResetLimitValue();
                OnQuest1Deactive.Invoke();
            }
        }

        if (isQuest2Unlocked)
        {
            quest2TimeRemaining -= Time.deltaTime;
            OnQuest2Active.Invoke();

            if (quest2TimeRemaining <= 0f)
            {
                isQuest2Unlocked = false;
                quest2TimeRemaining = 0f;
                ResetLimitValue();
                OnQuest2Deactive.Invoke();
            }
        }

        if (isQuest3Unlocked)
        {
            quest3TimeRemaining -= Time.deltaTime;
            OnQuest3Active.Invoke();

            if (quest3TimeRemaining <= 0f)
            {
                isQuest3Unlocked = false;
                quest3TimeRemaining = 0f;
                ResetLimitValue();
                OnQuest3Deactive.Invoke();
            }
        }
    }

    /// <summary>
    /// Later checks overwrite earlier ones, so the highest unlocked quest wins: quests 1 and 3 both
    /// unlocked store 4, and none unlocked stores 0.
    /// </summary>
    public void ResetLimitValue()
    {
        PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 0);

        if (isQuest1Unlocked)
        {
            PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 2);
        }

        if (isQuest2Unlocked)
        {
            PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 3);
        }

        if (isQuest3Unlocked)
        {
            PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 4);
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Only the resume call reloads, so time spent paused, which Time.deltaTime does not count,
        // is taken into account.
        if (!pause)
        {
            LoadQuestData();
        }
    }
}
