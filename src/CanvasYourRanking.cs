/*
 * Ranking panel that lists every medal in a scroll view, enabled up to the player's medal and
 * greyed after it. SetImage must run before Start, because it stores the medal index and builds
 * the sprite list that Start hands to scrollView. Start also sets the texts and a top-percentage
 * line from the saved best score, logging an analytics event. After 0.7 seconds, ShowIconAnimation
 * starts a coroutine that scrolls to each medal in turn and highlights the one reached.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CanvasYourRanking : CanvasGame
{
    public static CanvasYourRanking instance; 
    
   public ScrollViewController scrollView;
    public Text txtDescription;

    /// <summary>
    /// Built by SetImage and passed to scrollView in Start; it is null until SetImage runs.
    /// </summary>
    List<UnityEngine.Sprite> sprites;

    public List<UnityEngine.Sprite> listMedalEnable;
    public List<UnityEngine.Sprite> listMedalDisable;

    string strDescription;
    public Text txtCongrat;
    public Text txtBastOnBest;
    /// <summary>
    /// Medal index given to SetImage; the coroutine scrolls through the items up to it.
    /// </summary>
    int _mainIndex;
    /// <summary>
    /// Like CanvasShowRanking.StrDescription, every read recomputes the rank and logs a ranking_top
    /// event named in the invariant culture.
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
    /// Always uses the saved best score. Scores up to the first threshold give 100; otherwise it
    /// returns column 0 of the row just below the score's band, with row 5 above the last
    /// threshold.
    /// </summary>
    public float GetCurrentTopUser()
    {
        var listRank = GetRankingsInfo();
        var score = GameData.GetSharedGamedata().bestScored;
  
        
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
        scrollView.SetListItem(sprites);

        Invoke("ShowIconAnimation", 0.7f);
    }

    private void Update()
    {
    }

    int idx;
    public void ShowIconAnimation()
    {   
        idx = 0;
        StartCoroutine(CallGoToItemOfScrollView());
    }

    /// <summary>
    /// Moves scrollView on by one item every 0.2 real-time seconds, playing a sound at each step.
    /// Example: _mainIndex 2 calls GotoItem(1), GotoItem(2) and GotoItem(3), then highlights
    /// imgs[2].
    /// </summary>
    public IEnumerator CallGoToItemOfScrollView()
    {
        for (int i = 0; i <= _mainIndex; i++)
        {
            scrollView.GotoItem(i + 1);
            yield return new UnityEngine.WaitForSecondsRealtime(0.2f);
            AudioManager.PlaySound(AudioManager.Instance().newBlocks);
            if (i == _mainIndex)
            {
                AudioManager.PlaySound(AudioManager.Instance().bigBonus);
                var imgCurrentMedal = scrollView.imgs[_mainIndex];
                // Punches the reached medal, then settles it at scale 1.2.
                imgCurrentMedal.transform.DOPunchScale(Vector3.one * 1.2f, 0.5f, 10, 0.5f)
                    .OnComplete(() => { imgCurrentMedal.transform.DOScale(1.2f, 0.1f); });
                var lightEffect = Instantiate(lightEffectPrefab, scrollView.center.transform.position, UnityEngine.Quaternion.identity,
                    scrollView.center.transform.parent);
                lightEffect.transform.localScale = UnityEngine.Vector3.one * 1.3f;
                // The first sibling draws behind the other children under the scroll view center's
                // parent.
                lightEffect.transform.SetAsFirstSibling();
            }
        }

      
    }

    /// <summary>
    /// Takes sprite i from listMedalEnable when i &lt;= mainIndex and from listMedalDisable
    /// otherwise, so the disabled list must be at least as long as the enabled one. Example:
    /// mainIndex 1 with seven medals gives two enabled sprites then five greyed.
    /// </summary>
    public void SetImage(int mainIndex)
    {
        _mainIndex = mainIndex;
        sprites = new List<Sprite>();
        for (int i = 0; i < listMedalEnable.Count; i++)
        {
            if (i <= mainIndex)
            {
                sprites.Add(listMedalEnable[i]);  
            }

            else
            {
                sprites.Add(listMedalDisable[i]);
            }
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
