/*
 * Keeps an unlocked flag and an in-use flag for each quest in one list, stored as JSON under a
 * single PlayerPrefs string. getSharedInstance creates the shared object empty, and the list stays
 * null until LoadData or InitNewData fills it, so one of them must run before any index-based
 * call. Every mutator saves the whole list right away. Saving an empty list instead resets to
 * freshly initialised defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class Quest2DataList {
    private const string KEY_QUEST2 = "KEY_QUEST2_LIST_ITEM_DATA";
    private static Quest2DataList sharedInstance;
    public List<Quest2ItemData> quest2ItemDatas;

    public Quest2DataList()
    {
        
    }

    public Quest2DataList(List<Quest2ItemData> list)
    {
        this.quest2ItemDatas = list;
    }

    /// <summary>
    /// Creates the instance without loading it; callers must call LoadData themselves.
    /// </summary>
    public static Quest2DataList getSharedInstance() {
        if (sharedInstance == null)
        {
            sharedInstance = new Quest2DataList();
           
        }
        return sharedInstance;
    }

    public void LoadData() {
        
        
        // A missing key or an empty stored string both lead to fresh defaults, which are saved at
        // once.
        if (PlayerPrefs.HasKey(KEY_QUEST2))
        {
            var data = PlayerPrefs.GetString(KEY_QUEST2);
            if (String.IsNullOrEmpty(data))
            {
                InitNewData();
                return;
            }
            
            
            // The stored list replaces the current one as-is, even if its length differs from
            // QuestData.numOfQuest2.
            var storedList = JsonUtility.FromJson<Quest2DataList>(data);
            this.quest2ItemDatas = storedList.quest2ItemDatas;
        }
        else
        {
            InitNewData();
        }
    }

    public void SaveData()
    {
        
        // A null or empty list is never written; it is replaced by numOfQuest2 default entries,
        // which are saved instead.
        if (quest2ItemDatas == null || quest2ItemDatas.Count == 0)
        {
            InitNewData();
            return;
        }

        var result = JsonUtility.ToJson(this);
        PlayerPrefs.SetString(KEY_QUEST2, result);
        Utilities.Log(result);
    }

    public void InitNewData()
    {
        quest2ItemDatas = new List<Quest2ItemData>();
        // Adds one entry per quest, all locked and unused, so indices run from 0 to numOfQuest2 -
        // 1.
        for (var i = 0; i < QuestData.numOfQuest2; i++)
        {
            var t = new Quest2ItemData(false, false);
            this.quest2ItemDatas.Add(t);
        }
        
        var result = JsonUtility.ToJson(this);
        PlayerPrefs.SetString(KEY_QUEST2, result);
        Utilities.Log(result);
    }

    /// <summary>
    /// questIdx must be within the list's range, or the list indexer throws.
    /// </summary>
    public void UnlockQuest(int questIdx)
    {
        quest2ItemDatas[questIdx].isUnlocked = true;
        SaveData();
    }

    public void UseQuest(int questIdx)
    {
        quest2ItemDatas[questIdx].isUsing = true;
        SaveData();
    }

    public void UnUseQuest(int questIdx)
    {
        quest2ItemDatas[questIdx].isUsing = false;
        SaveData();
    }

    public void ToggleUseQuest(int questIdx)
    {
        // Flips the flag in place, so calling this twice restores the original state, and each
        // call saves.
        quest2ItemDatas[questIdx].isUsing = !quest2ItemDatas[questIdx].isUsing;
        SaveData();
    }

    public bool IsUnlocked(int questIdx)
    {
        return quest2ItemDatas[questIdx].isUnlocked;
    }

    public bool IsUsing(int questIdx)
    {
        return quest2ItemDatas[questIdx].isUsing;
    }
}

[System.Serializable]
public class Quest2ItemData
{
    public bool isUnlocked = false;
    public bool isUsing = false;

    public Quest2ItemData(bool _isUnlocked, bool _isUsing)
    {
        isUnlocked = _isUnlocked;
        isUsing = _isUsing;
    }
}
