/*
 * Congratulations panel shown for a newly reached medal. On Start it fills the fixed texts and a
 * top-percentage line from GetCurrentTopUser, logging an analytics event. After a short delay it
 * plays a sound, places a light effect by the current medal and scales the medal up. SetImage,
 * called by CanvasMainGame right after instantiation, takes the medal index from
 * CanvasMainGame.instance and shows the previous, current and next medal sprites.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class CanvasShowRanking : CanvasGame
{
    public static CanvasShowRanking instance; 
    
    public Text txtDescription;

    public Image imgPreviousMedal;   
    public Image imgCurrentMedal;   
    public Image imgNextMedal;

    public Text txtCongrat;
    public Text txtBastOnBest;

    string strDescription;
    /// <summary>
    /// Each read recomputes the rank and logs an analytics event, so reading it twice logs twice.
    /// The event name uses the invariant culture with '.' turned into '_', so rank 2.5 gives
    /// ranking_top_2_5. The displayed text uses the current culture.
    /// </summary>
    public string StrDescription
    {
        get
        {
            float rank = GetCurrentTopUser();
            strDescription = string.Format("You are in top {0}%", rank);
            var appEvent = string.Format(CultureInfo.InvariantCulture, "ranking_top_{0}", rank).Replace('.', '_');
            FirebaseAnalytics.LogEvent(appEvent);
            return strDescription;

        }

    }

    /// <summary>
    /// Uses the current run's score while a GameController instance exists, otherwise the saved
    /// best score.
    /// </summary>
    public float GetCurrentTopUser()
    {
        var listRank = GetRankingsInfo();
        var score = 0;  
        if (GameController.instance)
        {
            score = GameController.instance.pointsScored;     
        }
        else
        {
            score = GameData.GetSharedGamedata().bestScored;
        }

        // Scores up to the first threshold give 100. Otherwise it returns column 0 of the row just
        // below the score's band: a score between thresholds 1 and 2 reads row 1, and a score
        // above the last threshold reads row 5.
        if (score <= (int.Parse((listRank[0][1]))))
        {
            return 100f;
        }
        else if (score > (int.Parse((listRank[0][1]))) && score <= (int.Parse((listRank[1][1]))))
        {
            return float.Parse(listRank[0][0], CultureInfo.InvariantCulture);

        }
        else if (score > (int.Parse((listRank[1][1]))) && score <= (int.Parse((listRank[2][1]))))
        {
            return float.Parse(listRank[1][0], CultureInfo.InvariantCulture);

        }
        else if (score > (int.Parse((listRank[2][1]))) && score <= (int.Parse((listRank[3][1]))))
        {
            return float.Parse(listRank[2][0], CultureInfo.InvariantCulture);

        }
        else if (score > (int.Parse((listRank[3][1]))) && score <= int.Parse((listRank[4][1])))
        {
            return float.Parse(listRank[3][0], CultureInfo.InvariantCulture);
        }
        else if (score > (int.Parse((listRank[4][1]))) && score <= int.Parse((listRank[5][1])))
        {
            return float.Parse(listRank[4][0], CultureInfo.InvariantCulture);
        }
        return float.Parse(listRank[5][0], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Same parsing as CanvasMainGame.GetRankingsInfo.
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
    #region Singleton Awake

    private void Awake()
    {
        instance = this;
    }
    #endregion
    
    public UnityEngine.GameObject lightEffectPrefab;
    
    public override void Start()
    {
        base.Start();
        txtCongrat.text = "Congratulations!";
        txtBastOnBest.text = "Based on your best score";
        txtDescription.text = StrDescription;

        // Invoke runs on scaled time, so the animation does not fire while Time.timeScale is 0.
        Invoke("ShowIconAnimation", 0.3f);
        
    }

    private void Update()
    {
    }

    public void ShowIconAnimation()
    {
        AudioManager.PlaySound(AudioManager.Instance().bigBonus);
        var lightEffect = Instantiate(lightEffectPrefab, imgCurrentMedal.transform.position, UnityEngine.Quaternion.identity,
            imgCurrentMedal.transform.parent);
        lightEffect.transform.localScale = Vector3.one * 1.3f;
        
        // Index 1 places the effect just after the first child of the medal's parent, so it draws
        // over that child and under the later ones.
        lightEffect.transform.SetSiblingIndex(1);
        
        imgCurrentMedal.transform.DOScale(1.6f, 0.3f).SetEase(Ease.OutElastic);
    }
    

    /// <summary>
    /// Reads index _current - 1, so it expects a current medal index of at least 1. Above the last
    /// threshold the next slot is hidden, and index _current + 1 is never read.
    /// </summary>
    public void SetImage()
    {
        var _current = CanvasMainGame.instance.GetCurrentMedal();
        Debug.Log("Set image: " + _current);
        imgPreviousMedal.sprite = CanvasMainGame.instance.listMedalEnable[_current - 1];
        imgCurrentMedal.sprite = CanvasMainGame.instance.listMedalEnable[_current];
        var listRank = GetRankingsInfo();
        if (GameController.instance.pointsScored > int.Parse(listRank[5][1]))
        {
            imgNextMedal.gameObject.SetActive(false);
        }
        else
        {
            imgNextMedal.sprite = CanvasMainGame.instance.listMedalDisable[_current + 1];
        }
    }
    public void ButtonOk()
    {
        HidePanelMain();
    }
    #region DidShowPanel&DidHidePanel
    
    public override void ShowPanelMain()
    {
        base.ShowPanelMain();

        AudioManager.PlaySound(AudioManager.Instance().newBlocks);

        // Lets the background image receive raycasts, so clicks on it do not reach UI behind the
        // panel.
        panelBgr.GetComponent<Image>().raycastTarget = true;
    }

  
    #endregion
}
