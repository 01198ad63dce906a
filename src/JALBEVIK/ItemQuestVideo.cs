/*
 * Drives one rewarded-video quest row whose state lives in PlayerPrefs under per-quest keys for
 * the watch count and the countdown start time, so it survives restarts. A click requests a reward
 * ad; after the reward, CallbackAfterRewardAds bumps the stored count and either shows how many
 * views remain or calls OnQuestComplete. OnQuestComplete stores the start time, starts the shared
 * QuestTimeManager countdown and raises the unlock limit. InitItemValue and the resume handler
 * rebuild the same state from storage, clearing it once GetRemainingTime reports the countdown
 * over. QuestTimeManager's Active and Deactive events, subscribed in InitItemValue, refresh the
 * timer text and reset the row.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JALBEVIK {
    public class ItemQuestVideo : ItemQuest
    {
        public QuestData.Quest questType;
        public Button btnWatchAds;
        public Text txtTitleOfButton;
        /// <summary>
        /// Views the quest requires; it is set from QuestData in InitItemValue and in the
        /// deactivate handler, and stays 0 until InitItemValue runs.
        /// </summary>
        public int numOfVideoNeedToWatch;
        /// <summary>
        /// Views counted so far; CallbackAfterRewardAds reloads it from PlayerPrefs instead of
        /// trusting this copy.
        /// </summary>
        public int currentProgress;

        public GameObject panelTimer;
        public Text txtTime;

        /// <summary>
        /// Set true whenever the row enters countdown mode; only the deactivate handler sets it
        /// back to false.
        /// </summary>
        public bool isQuestUnlocked;
        /// <summary>
        /// Seconds left in this quest's countdown; 0 means the countdown is not running.
        /// </summary>
        public float timeRemaining;
        /// <summary>
        /// Cached from QuestTimeManager.instance in InitItemValue, which therefore has to run
        /// before the other methods that use it.
        /// </summary>
        private QuestTimeManager questTimeManager;

        public Image img;

        /// <summary>
        /// Only starts the ad; the view count advances in CallbackAfterRewardAds, not here. Quest
        /// types other than the three known ones do nothing beyond the base call.
        /// </summary>
        public override void OnButtonClicked()
        {
            base.OnButtonClicked();

            // Each quest type maps to its own reward ad type, so the reward can be credited to the
            // matching quest.
            GoogleMobileAdsDemoScript instance = GoogleMobileAdsDemoScript.instance;
            switch (questType)
            {
                case QuestData.Quest.Quest1:
                    instance.ShowRewardAdsQuest(TypeOfRewardAds.Quest1);
                    break;
                case QuestData.Quest.Quest2:
                    instance.ShowRewardAdsQuest(TypeOfRewardAds.Quest2);
                    break;
                case QuestData.Quest.Quest3:
                    instance.ShowRewardAdsQuest(TypeOfRewardAds.Quest3);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the stored count rather than the field, so the value in PlayerPrefs decides
        /// progress. Example with 3 views needed: stored 1 becomes 2 and is saved, and since 2 &lt;
        /// 3 the Quest2 or Quest3 button reads "X1"; stored 2 becomes 3, which reaches the limit
        /// and calls OnQuestComplete.
        /// </summary>
        public override void CallbackAfterRewardAds()
        {
            base.CallbackAfterRewardAds();

            switch (questType)
            {
                case QuestData.Quest.Quest1:
                    // Saved right after the increment so the count is kept even if the app closes
                    // before the row is rebuilt.
                    currentProgress = PlayerPrefs.GetInt("KEY_QUEST1_CURRENT_PROGRESS", 0);
                    currentProgress++;
                    PlayerPrefs.SetInt("KEY_QUEST1_CURRENT_PROGRESS", currentProgress);
                    if (currentProgress < numOfVideoNeedToWatch)
                    {
                        // Quest1 always shows "Try!" instead of a remaining count.
                        txtTitleOfButton.text = "Try!";
                        panelTimer.SetActive(false);
                        btnWatchAds.gameObject.SetActive(true);
                    }
                    else
                    {
                        OnQuestComplete();
                    }
                    break;
                case QuestData.Quest.Quest2:
                    currentProgress = PlayerPrefs.GetInt("KEY_QUEST2_CURRENT_PROGRESS", 0);
                    currentProgress++;
                    Debug.Log("CallbackAfterRewardAds2: " + currentProgress);
                    PlayerPrefs.SetInt("KEY_QUEST2_CURRENT_PROGRESS", currentProgress);
                    if (currentProgress < numOfVideoNeedToWatch)
                    {
                        // Button text is "X" followed by the views still needed, e.g. 3 needed and
                        // 1 watched gives "X2".
                        txtTitleOfButton.text = string.Format("{0}{1}", "X", numOfVideoNeedToWatch - currentProgress);
                        panelTimer.SetActive(false);
                        btnWatchAds.gameObject.SetActive(true);
                    }
                    else
                    {
                        OnQuestComplete();
                    }
                    break;
                case QuestData.Quest.Quest3:
                    currentProgress = PlayerPrefs.GetInt("KEY_QUEST3_CURRENT_PROGRESS", 0);
                    currentProgress++;
                    Debug.Log("CallbackAfterRewardAds3: " + currentProgress);
                    PlayerPrefs.SetInt("KEY_QUEST3_CURRENT_PROGRESS", currentProgress);
                    if (currentProgress < numOfVideoNeedToWatch)
                    {
                        txtTitleOfButton.text = string.Format("{0}{1}", "X", numOfVideoNeedToWatch - currentProgress);
                        panelTimer.SetActive(false);
                        btnWatchAds.gameObject.SetActive(true);
                    }
                    else
                    {
                        OnQuestComplete();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Has to run first: it caches the time manager, subscribes this row to the manager's
        /// events for its quest, spawns the preview block and picks one of three states from the
        /// view count and the stored start time. _currentProgress is taken as given; this method
        /// does not read the stored count.
        /// </summary>
        public void InitItemValue(string description, Sprite sprite, string titleOfButton, int _currentProgress, QuestData.Quest _questType, GameObject blockPrefab)
        {
            if (QuestTimeManager.instance)
            {
                questTimeManager = QuestTimeManager.instance;
            }

            currentProgress = _currentProgress;
            txtDescription.text = description;
            questType = _questType;

            switch (questType)
            {
                case QuestData.Quest.Quest1:

                    // The argument differs per quest (2, 3 and 4). A null result means no block is
                    // spawned, and every later block call in this method is guarded for that case.
                    var shape1Idx = QuestData.GetRandomBlockIndexQuest1(2);
                    if (shape1Idx != null)
                    {
                        block = Instantiate(blockPrefab, imgBlock.transform.position, Quaternion.identity, this.transform).GetComponent<Block>();
                        // The x and y of the returned pair are cast to int and passed as the two
                        // block generation arguments.
                        block.GenerateBlockWithRandomStars((int)shape1Idx.Value.x, (int)shape1Idx.Value.y);
                        block.transform.localScale = Vector3.one * 40;
                    }

                    // These subscriptions are dropped in OnDestroy, which clears all listeners on
                    // the events.
                    questTimeManager.OnQuest1Active.AddListener(UpdateUIWhenQuestActive);
                    questTimeManager.OnQuest1Deactive.AddListener(UpdateUIWhenQuestDeactive);

                    numOfVideoNeedToWatch = QuestData.quest1NumOfTimeToWatchAds;
                    // Still collecting views: the button is shown and the block is marked not
                    // fillable.
                    if (currentProgress < numOfVideoNeedToWatch)
                    {
                        txtTitleOfButton.text = titleOfButton;
                        panelTimer.SetActive(false);
                        btnWatchAds.gameObject.SetActive(true);

                        if (shape1Idx != null)
                        {
                            block.UpdateCanFillStatus2(false);
                        }
                    }
                    else
                    {
                        // Enough views, so the countdown decides. If no start time is stored or
                        // the time has run out, stored progress and start time are wiped and the
                        // row starts over; otherwise the timer panel is shown and the block
                        // becomes fillable.
                        timeRemaining = GetRemainingTime(questType);
                        if (timeRemaining <= 0)
                        {
                            currentProgress = 0;
                            PlayerPrefs.DeleteKey("KEY_QUEST1_START_TIME");
                            PlayerPrefs.DeleteKey("KEY_QUEST1_CURRENT_PROGRESS");

                            txtTitleOfButton.text = titleOfButton;
                            panelTimer.SetActive(false);
                            btnWatchAds.gameObject.SetActive(true);

                            if (shape1Idx != null)
                            {
                                block.UpdateCanFillStatus2(false);
                            }
                        }
                        else
                        {
                            panelTimer.SetActive(true);
                            btnWatchAds.gameObject.SetActive(false);
                            // A fixed starting text; UpdateUIWhenQuestActive replaces it with the
                            // formatted remaining time whenever the Active event calls it.
                            txtTime.text = "00:05:00";
                            isQuestUnlocked = true;

                            if (shape1Idx != null)
                            {
                                block.UpdateCanFillStatus2(true);
                            }
                        }
                    }
                    break;
                case QuestData.Quest.Quest2:

                    // Quest2 and Quest3 subscribe before spawning the block, Quest1 after; the
                    // outcome is the same.
                    questTimeManager.OnQuest2Active.AddListener(UpdateUIWhenQuestActive);
                    questTimeManager.OnQuest2Deactive.AddListener(UpdateUIWhenQuestDeactive);

                    var shape2Idx = QuestData.GetRandomBlockIndexQuest1(3);
                    if (shape2Idx != null)
                    {
                        block = Instantiate(blockPrefab, imgBlock.transform.position, Quaternion.identity, this.transform).GetComponent<Block>();
                        block.GenerateBlockWithRandomStars((int)shape2Idx.Value.x, (int)shape2Idx.Value.y);
                        block.transform.localScale = Vector3.one * 40;
                    }

                    numOfVideoNeedToWatch = QuestData.quest2NumOfTimeToWatchAds;
                    if (currentProgress < numOfVideoNeedToWatch)
                    {
                        // The remaining count is appended to titleOfButton, e.g. title "X" with 3
                        // needed and 1 watched gives "X2".
                        txtTitleOfButton.text = string.Format("{0}{1}", titleOfButton, numOfVideoNeedToWatch - currentProgress);
                        panelTimer.SetActive(false);
                        btnWatchAds.gameObject.SetActive(true);

                        if (shape2Idx != null)
                        {
                            block.UpdateCanFillStatus2(false);
                        }
                    }
                    else
                    {
                        timeRemaining = GetRemainingTime(questType);
                        if (timeRemaining <= 0)
                        {
                            currentProgress = 0;
                            PlayerPrefs.DeleteKey("KEY_QUEST2_START_TIME");
                            PlayerPrefs.DeleteKey("KEY_QUEST2_CURRENT_PROGRESS");

                            // currentProgress was just zeroed, so the full count is shown, e.g.
                            // "X3" when 3 views are needed.
                            txtTitleOfButton.text = string.Format("{0}{1}", titleOfButton, numOfVideoNeedToWatch - currentProgress);
                            panelTimer.SetActive(false);
                            btnWatchAds.gameObject.SetActive(true);

                            if (shape2Idx != null)
                            {
                                block.UpdateCanFillStatus2(false);
                            }
                        }
                        else
                        {
                            panelTimer.SetActive(true);
                            btnWatchAds.gameObject.SetActive(false);
                            txtTime.text = "00:05:00";
                            isQuestUnlocked = true;

                            if (shape2Idx != null)
                            {
                                block.UpdateCanFillStatus2(true);
                            }
                        }
                    }
                    break;
                case QuestData.Quest.Quest3:

                    questTimeManager.OnQuest3Active.AddListener(UpdateUIWhenQuestActive);
                    questTimeManager.OnQuest3Deactive.AddListener(UpdateUIWhenQuestDeactive);

                    var shape3Idx = QuestData.GetRandomBlockIndexQuest1(4);
                    if (shape3Idx != null)
                    {
                        block = Instantiate(blockPrefab, imgBlock.transform.position, Quaternion.identity, this.transform).GetComponent<Block>();
                        block.GenerateBlockWithRandomStars((int)shape3Idx.Value.x, (int)shape3Idx.Value.y);
                        block.transform.localScale = Vector3.one * 40;
                    }

                    numOfVideoNeedToWatch = QuestData.quest3NumOfTimeToWatchAds;
                    if (currentProgress < numOfVideoNeedToWatch)
                    {
                        txtTitleOfButton.text = string.Format("{0}{1}", titleOfButton, numOfVideoNeedToWatch - currentProgress);
                        panelTimer.SetActive(false);
                        btnWatchAds.gameObject.SetActive(true);

                        if (shape3Idx != null)
                        {
                            block.UpdateCanFillStatus2(false);
                        }
                    }
                    else
                    {
                        // Same countdown check as Quest1 and Quest2, using the Quest3 keys and
                        // limit.
                        timeRemaining = GetRemainingTime(questType);
                        if (timeRemaining <= 0)
                        {
                            currentProgress = 0;
                            PlayerPrefs.DeleteKey("KEY_QUEST3_START_TIME");
                            PlayerPrefs.DeleteKey("KEY_QUEST3_CURRENT_PROGRESS");

                            txtTitleOfButton.text = string.Format("{0}{1}", titleOfButton, numOfVideoNeedToWatch - currentProgress);
                            panelTimer.SetActive(false);
                            btnWatchAds.gameObject.SetActive(true);

                            if (shape3Idx != null)
                            {
                                block.UpdateCanFillStatus2(false);
                            }
                        }
                        else
                        {
                            panelTimer.SetActive(true);
                            btnWatchAds.gameObject.SetActive(false);
                            txtTime.text = "00:05:00";
                            isQuestUnlocked = true;

                            if (shape3Idx != null)
                            {
                                block.UpdateCanFillStatus2(true);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Switches the row to countdown mode and persists it: the start time, and the manager's
        /// remaining seconds and unlocked flag for this quest. KEY_UNLOCK_LIMIT is only ever raised
        /// here: Quest1 lifts it to at least 2, Quest2 to at least 3, Quest3 to at least 4. For
        /// example, with a stored 3, completing Quest1 leaves it at 3.
        /// </summary>
        public void OnQuestComplete()
        {
            panelTimer.SetActive(true);
            btnWatchAds.gameObject.SetActive(false);
            isQuestUnlocked = true;
            txtTime.text = "00:05:00";

            int lastUnlockIdx = PlayerPrefs.GetInt("KEY_UNLOCK_LIMIT", 0);


            switch (questType)
            {
                case QuestData.Quest.Quest1:

                    // Both the row's own copy and the shared manager start from the full time
                    // limit of this quest.
                    timeRemaining = QuestData.quest1TimeToNextQuest;
                    questTimeManager.quest1TimeRemaining = QuestData.quest1TimeToNextQuest;
                    questTimeManager.isQuest1Unlocked = true;

                    // Stored as the decimal text of DateTime.ToBinary; GetRemainingTime parses it
                    // back with Convert.ToInt64 and FromBinary, so both sides must keep this
                    // format.
                    PlayerPrefs.SetString("KEY_QUEST1_START_TIME", System.DateTime.Now.ToBinary().ToString());
                    if (lastUnlockIdx < 2)
                    {
                        PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 2);
                    }
                    block.UpdateCanFillStatus2(true);
                    break;
                case QuestData.Quest.Quest2:

                    timeRemaining = QuestData.quest2TimeToNextQuest;
                    questTimeManager.quest2TimeRemaining = QuestData.quest2TimeToNextQuest;
                    questTimeManager.isQuest2Unlocked = true;

                    PlayerPrefs.SetString("KEY_QUEST2_START_TIME", System.DateTime.Now.ToBinary().ToString());
                    if (lastUnlockIdx < 3)
                    {
                        PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 3);
                    }
                    block.UpdateCanFillStatus2(true);
                    break;
                case QuestData.Quest.Quest3:

                    timeRemaining = QuestData.quest3TimeToNextQuest;
                    questTimeManager.quest3TimeRemaining = QuestData.quest3TimeToNextQuest;
                    questTimeManager.isQuest3Unlocked = true;

                    PlayerPrefs.SetString("KEY_QUEST3_START_TIME", System.DateTime.Now.ToBinary().ToString());
                    if (lastUnlockIdx < 4)
                    {
                        PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 4);
                    }
                    block.UpdateCanFillStatus2(true);
                    break;
                default:
                    break;
            }

            
        }


        /// <summary>
        /// Active-event handler: copies the manager's remaining seconds for this quest into the
        /// timer text through Utilities.FormatTime, sets the active background and marks any
        /// spawned block fillable.
        /// </summary>
        public void UpdateUIWhenQuestActive()
        {

            switch (questType)
            {
                case QuestData.Quest.Quest1:
                    timeRemaining = questTimeManager.quest1TimeRemaining;
                    break;
                case QuestData.Quest.Quest2:
                    timeRemaining = questTimeManager.quest2TimeRemaining;
                    break;
                case QuestData.Quest.Quest3:
                    timeRemaining = questTimeManager.quest3TimeRemaining;
                    break;
                default:
                    break;
            }

            txtTime.text = Utilities.FormatTime(timeRemaining);
            img.sprite = CanvasQuest.instance.sprBGActive;
            if (block)
            {
                block.UpdateCanFillStatus2(true);
            }
        }

        /// <summary>
        /// RemoveAllListeners clears every subscriber of this quest's Active and Deactive events,
        /// not only this row's handlers.
        /// </summary>
        private void OnDestroy()
        {
            switch (questType)
            {
                case QuestData.Quest.Quest1:
                    questTimeManager.OnQuest1Active.RemoveAllListeners();
                    questTimeManager.OnQuest1Deactive.RemoveAllListeners();
                    break;
                case QuestData.Quest.Quest2:
                    questTimeManager.OnQuest2Active.RemoveAllListeners();
                    questTimeManager.OnQuest2Deactive.RemoveAllListeners();
                    break;
                case QuestData.Quest.Quest3:
                    questTimeManager.OnQuest3Active.RemoveAllListeners();
                    questTimeManager.OnQuest3Deactive.RemoveAllListeners();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Deactive-event handler: wipes the stored progress and start time for this quest,
        /// restores the watch button, marks the block not fillable and recomputes KEY_UNLOCK_LIMIT
        /// from the other quests.
        /// </summary>
        public void UpdateUIWhenQuestDeactive()
        {
            img.sprite = CanvasQuest.instance.sprBGDeactive;
            timeRemaining = 0;
            isQuestUnlocked = false;
            // Cleared first, then raised again by whichever other quests the manager still reports
            // unlocked. Later checks overwrite earlier ones, so the highest value remains.
            // Example: Quest1 ends while Quest2 and Quest3 are unlocked gives 0, then 3, then 4.
            PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 0);


            switch (questType)
            {

                case QuestData.Quest.Quest1:
                    currentProgress = 0;
                    numOfVideoNeedToWatch = QuestData.quest1NumOfTimeToWatchAds;
                    PlayerPrefs.DeleteKey("KEY_QUEST1_START_TIME");
                    PlayerPrefs.DeleteKey("KEY_QUEST1_CURRENT_PROGRESS");
                    // Quest1 shows "Try!" here, while Quest2 and Quest3 show the full remaining
                    // count.
                    txtTitleOfButton.text = "Try!";
                    panelTimer.SetActive(false);
                    btnWatchAds.gameObject.SetActive(true);
                    if (questTimeManager.isQuest2Unlocked)
                    {
                        PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 3);
                    }
                    if (questTimeManager.isQuest3Unlocked)
                    {
                        PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 4);
                    }
                    if (block)
                    {
                        block.UpdateCanFillStatus2(false);
                    }

                    
                    break;
                case QuestData.Quest.Quest2:
                    currentProgress = 0;
                    numOfVideoNeedToWatch = QuestData.quest2NumOfTimeToWatchAds;
                    PlayerPrefs.DeleteKey("KEY_QUEST2_START_TIME");
                    PlayerPrefs.DeleteKey("KEY_QUEST2_CURRENT_PROGRESS");
                    // With currentProgress at 0 this shows the full count, e.g. "X3" when 3 views
                    // are needed.
                    txtTitleOfButton.text = string.Format("{0}{1}", "X", numOfVideoNeedToWatch - currentProgress);
                    panelTimer.SetActive(false);
                    btnWatchAds.gameObject.SetActive(true);
                    if (questTimeManager.isQuest1Unlocked)
                    {
                        PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 2);
                    }
                    if (questTimeManager.isQuest3Unlocked)
                    {
                        PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 4);
                    }
                    if (block)
                    {
                        block.UpdateCanFillStatus2(false);
                    }
                    break;
                case QuestData.Quest.Quest3:
                    currentProgress = 0;
                    numOfVideoNeedToWatch = QuestData.quest3NumOfTimeToWatchAds;
                    PlayerPrefs.DeleteKey("KEY_QUEST3_START_TIME");
                    PlayerPrefs.DeleteKey("KEY_QUEST3_CURRENT_PROGRESS");
                    txtTitleOfButton.text = string.Format("{0}{1}", "X", numOfVideoNeedToWatch - currentProgress);
                    panelTimer.SetActive(false);
                    btnWatchAds.gameObject.SetActive(true);
                    // Quest1 is checked before Quest2, so if both are unlocked the limit ends at
                    // 3.
                    if (questTimeManager.isQuest1Unlocked)
                    {
                        PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 2);
                    }
                    if (questTimeManager.isQuest2Unlocked)
                    {
                        PlayerPrefs.SetInt("KEY_UNLOCK_LIMIT", 3);
                    }
                    if (block)
                    {
                        block.UpdateCanFillStatus2(false);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the seconds left in the quest's countdown from the stored start time and the
        /// quest's limit. With a 300-second limit and 120 seconds elapsed it returns 180. It
        /// returns 0 when no start time is stored, when the time is used up, when the remainder
        /// exceeds the limit (a start time later than now), and for unknown quest types.
        /// </summary>
        public float GetRemainingTime(QuestData.Quest _questType)
        {
            // Local time, matching the DateTime.Now value that OnQuestComplete stores.
            System.DateTime currentDateTime = System.DateTime.Now;
            double remainingTime = 0;

            switch (_questType)
            {
                case QuestData.Quest.Quest1:
                    if (PlayerPrefs.HasKey("KEY_QUEST1_START_TIME"))
                    {
                        // Convert.ToInt64 throws on text that is not an integer, so this key must
                        // hold only what OnQuestComplete writes.
                        long temp = System.Convert.ToInt64(PlayerPrefs.GetString("KEY_QUEST1_START_TIME"));
                        System.DateTime oldDate = System.DateTime.FromBinary(temp);
                        System.TimeSpan difference = currentDateTime.Subtract(oldDate);
                        // Elapsed seconds are subtracted from the full limit; a negative result
                        // means the countdown ended in the past.
                        remainingTime = QuestData.quest1TimeToNextQuest - difference.TotalSeconds;

                        if (remainingTime > 0 && remainingTime <= QuestData.quest1TimeToNextQuest)
                        {
                            return (float)remainingTime;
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
                    if (PlayerPrefs.HasKey("KEY_QUEST2_START_TIME"))
                    {
                        long temp = System.Convert.ToInt64(PlayerPrefs.GetString("KEY_QUEST2_START_TIME"));
                        System.DateTime oldDate = System.DateTime.FromBinary(temp);
                        System.TimeSpan difference = currentDateTime.Subtract(oldDate);
                        remainingTime = QuestData.quest2TimeToNextQuest - difference.TotalSeconds;

                        if (remainingTime > 0 && remainingTime <= QuestData.quest2TimeToNextQuest)
                        {
                            return (float)remainingTime;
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
                    if (PlayerPrefs.HasKey("KEY_QUEST3_START_TIME"))
                    {
                        long temp = System.Convert.ToInt64(PlayerPrefs.GetString("KEY_QUEST3_START_TIME"));
                        System.DateTime oldDate = System.DateTime.FromBinary(temp);
                        System.TimeSpan difference = currentDateTime.Subtract(oldDate);
                        remainingTime = QuestData.quest3TimeToNextQuest - difference.TotalSeconds;

                        if (remainingTime > 0 && remainingTime <= QuestData.quest3TimeToNextQuest)
                        {
                            return (float)remainingTime;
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
        /// Unity calls this with pause false when the app returns to the foreground. The row is
        /// rebuilt from the stored start time because the countdown may have ended while the app
        /// was in the background. Unlike InitItemValue it relies on the in-memory currentProgress
        /// and does not subscribe to events again.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                if (questType == QuestData.Quest.Quest1)
                {
                    // Still collecting views: same look as the first branch of InitItemValue.
                    if (currentProgress < numOfVideoNeedToWatch)
                    {
                        txtTitleOfButton.text = "Try!";
                        panelTimer.SetActive(false);
                        btnWatchAds.gameObject.SetActive(true);
                        block.UpdateCanFillStatus2(false);
                    }
                    else
                    {
                        // Countdown over: storage is reset and the button comes back. Countdown
                        // still running: the timer panel stays.
                        timeRemaining = GetRemainingTime(questType);
                        if (timeRemaining <= 0)
                        {
                            currentProgress = 0;
                            PlayerPrefs.DeleteKey("KEY_QUEST1_START_TIME");
                            PlayerPrefs.DeleteKey("KEY_QUEST1_CURRENT_PROGRESS");

                            txtTitleOfButton.text = "Try!";
                            panelTimer.SetActive(false);
                            btnWatchAds.gameObject.SetActive(true);

                            block.UpdateCanFillStatus2(false);
                        }
                        else
                        {
                            panelTimer.SetActive(true);
                            btnWatchAds.gameObject.SetActive(false);
                            txtTime.text = "00:05:00";
                            isQuestUnlocked = true;

                            block.UpdateCanFillStatus2(true);
                        }
                    }
                }
                else if (questType == QuestData.Quest.Quest2)
                {
                    // Quest2 and Quest3 rebuild the button text with "X" plus the views still
                    // needed.
                    if (currentProgress < numOfVideoNeedToWatch)
                    {
                        txtTitleOfButton.text = string.Format("{0}{1}", "X", numOfVideoNeedToWatch - currentProgress);
                        panelTimer.SetActive(false);
                        btnWatchAds.gameObject.SetActive(true);
                        block.UpdateCanFillStatus2(false);
                    }
                    else
                    {

                        timeRemaining = GetRemainingTime(questType);
                        if (timeRemaining <= 0)
                        {
                            currentProgress = 0;
                            PlayerPrefs.DeleteKey("KEY_QUEST2_START_TIME");
                            PlayerPrefs.DeleteKey("KEY_QUEST2_CURRENT_PROGRESS");

                            txtTitleOfButton.text = string.Format("{0}{1}", "X", numOfVideoNeedToWatch - currentProgress);
                            panelTimer.SetActive(false);
                            btnWatchAds.gameObject.SetActive(true);

                            block.UpdateCanFillStatus2(false);
                        }
                        else
                        {
                            panelTimer.SetActive(true);
                            btnWatchAds.gameObject.SetActive(false);
                            txtTime.text = "00:05:00";
                            isQuestUnlocked = true;

                            block.UpdateCanFillStatus2(true);
                        }
                    }
                }
                else if (questType == QuestData.Quest.Quest3)
                {
                    if (currentProgress < numOfVideoNeedToWatch)
                    {
                        txtTitleOfButton.text = string.Format("{0}{1}", "X", numOfVideoNeedToWatch - currentProgress);
                        panelTimer.SetActive(false);
                        btnWatchAds.gameObject.SetActive(true);
                        block.UpdateCanFillStatus2(false);
                    }
                    else
                    {
                        // Same countdown check as in InitItemValue, using the Quest3 keys.
                        timeRemaining = GetRemainingTime(questType);
                        if (timeRemaining <= 0)
                        {
                            currentProgress = 0;
                            PlayerPrefs.DeleteKey("KEY_QUEST3_START_TIME");
                            PlayerPrefs.DeleteKey("KEY_QUEST3_CURRENT_PROGRESS");

                            txtTitleOfButton.text = string.Format("{0}{1}", "X", numOfVideoNeedToWatch - currentProgress);
                            panelTimer.SetActive(false);
                            btnWatchAds.gameObject.SetActive(true);

                            block.UpdateCanFillStatus2(false);
                        }
                        else
                        {
                            panelTimer.SetActive(true);
                            btnWatchAds.gameObject.SetActive(false);
                            txtTime.text = "00:05:00";
                            isQuestUnlocked = true;

                            block.UpdateCanFillStatus2(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the spawned block's stars before destroying it; does nothing when no block was
        /// spawned.
        /// </summary>
        public override void DestroyItem()
        {
            if (block)
            {
                block.RemoveAllStar();
                Destroy(block.gameObject);
            }
        }
    }
}
