/*
 * Shows a notice panel and plays the game-over sound when it appears. When it hides, it opens the
 * ranking panel for the saved best score. GetCurrentMedal maps that score to a medal index using
 * the same remote-config threshold table as the other canvases, and DidHidePanelMain passes the
 * index to CanvasYourRanking.SetImage.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class CanvasShowNoti : CanvasGame
{
    public Text txtDescription;  
    public Text txtThanks;
    public Text txtTeamName;

    string strDescription;

    public List<UnityEngine.Sprite> listMedalEnable;

    public List<UnityEngine.Sprite> listMedalDisable;


    /// <summary>
    /// Same parser as the other canvases: rows are split on '|' and cells on ','. Column 1 of rows
    /// 0 to 5 is read as an integer threshold.
    /// </summary>
    public List<List<string>> GetRankingsInfo()
    {
        var listrankings = new List<List<string>>();
        var raw = FirebaseRemoteConfig.rankingsInfo;
        var listStr = raw.Split('|').ToList();
        foreach (var str in listStr)
        {
            var list = new List<string>();
            foreach (var str1 in str.Split(','))
            {
                list.Add(str1);
            }
            listrankings.Add(list);
        }
		
        return listrankings;
    }

    public override void Start()
    {
        base.Start();
    }

    void Update()
    {

    }

    /// <summary>
    /// Only hides the panel; the ranking panel opens from DidHidePanelMain.
    /// </summary>
    public void ButtonCheckItNow()
    {
        HidePanelMain();

    }

    public GameObject prefabPanelYourRanking;

    /// <summary>
    /// Uses the saved best score, not the current run. It returns 0 up to the first threshold, n
    /// above threshold n-1 up to threshold n, and 6 above the last.
    /// </summary>
    public int GetCurrentMedal()
    {
        var listRank = GetRankingsInfo();
        var score = GameData.GetSharedGamedata().bestScored;
        
        if(score <= int.Parse((listRank[0][1]))) 
        {
            return 0;
        }
        else if (score > (int.Parse((listRank[0][1]))) && score <= (int.Parse((listRank[1][1]))))
        {
            return (1);
            
        }
        else if (score > (int.Parse((listRank[1][1]))) && score <= (int.Parse((listRank[2][1]))))
        {
            return (2);
            
        }
        else if (score > (int.Parse((listRank[2][1]))) && score <= (int.Parse((listRank[3][1]))))
        {
            return (3);
        }
        else if (score > (int.Parse((listRank[3][1]))) && score <= int.Parse((listRank[4][1])))
        {
            return (4);
        }
        else if (score > (int.Parse((listRank[4][1]))) && score <= int.Parse((listRank[5][1])))
        {
            return (5);
        }
        return (6);
    }

    #region DidShowPanel&DidHidePanel
    
    public override void DidShowPanelMain()
    {
        base.DidShowPanelMain();
        AudioManager.PlaySound(AudioManager.Instance().gameOver);
    }
    
    public override void DidHidePanelMain()
    {
        base.DidHidePanelMain();
        // SetImage runs right after Instantiate and before the new object's Start. That order
        // matters because CanvasYourRanking hands the prepared sprites to its scroll view in
        // Start.
        var canvasCongratulation = Instantiate(prefabPanelYourRanking).GetComponent<CanvasYourRanking>();
        canvasCongratulation.SetImage(GetCurrentMedal());
    }
    
    #endregion
}
