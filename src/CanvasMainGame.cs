/*
 * Drives the in-game medal progress bar from a remotely configured ranking table. GetRankingsInfo
 * splits FirebaseRemoteConfig.rankingsInfo into rows, and column 1 of each row is a cumulative
 * score threshold. The band helpers map a score to a band index, its offset inside the band, and
 * the band's scaled width or upper bound. InitProgressBarValue sets the medals, both bar fills and
 * the shared currentLevel and currentLevel1 fields, and UpdateValueProgressBar then adds score
 * increments against them. When a band's upper threshold is passed, WaitForProgressBarPaused
 * animates the medal change, recomputes those fields and refills the bars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Firebase.Analytics;
using ProgressBar;
using UnityEngine;
using UnityEngine.UI;

public class CanvasMainGame : CanvasGame
{
	/// <summary>
	/// Set in both Awake and OnEnable, so it points at the most recently enabled canvas.
	/// ShowCanvasRankingCongratulations and CanvasShowRanking.SetImage read medal data through it.
	/// </summary>
	public static CanvasMainGame instance;

	public CanvasPause panelPause;
	public Button buttonMagicHat;
	public Button buttonPause;
	public ScoreLabel labelScore;
	public ScoreLabel labelBestScore;
	public Text txtMagicHatQuantity;
	public GameObject prefabPanelGift;
	public ProgressBarBehaviour progressBar;

	public GameObject lighEffectPrefab;
	public GameObject canvasCongratulationsPrefab;

	public Image medalCurrent;
	public Image medalNext;
	public Image medalHighest;
	/// <summary>
	/// Length of the bar in score points. It is the current band's width times 1.25 while medalNext
	/// is shown, or the plain width when it is hidden, where the factor is divided back out. Every
	/// increment is divided by it.
	/// </summary>
	public float currentLevel;
	/// <summary>
	/// Upper threshold of the current band, scaled the same way as currentLevel. Dividing by 1.25
	/// while medalNext is shown, or using it directly when hidden, gives the raw threshold that
	/// UpdateValueProgressBar compares against.
	/// </summary>
	public float currentLevel1;
	
	
	/// <summary>
	/// Indexed by medal numbers 0 to 6 from the medal helpers. listMedalDisable holds the greyed
	/// versions at the same positions, and WaitForProgressBarPaused relies on that when it swaps
	/// one for the other.
	/// </summary>
	public List<Sprite> listMedalEnable;
	public List<Sprite> listMedalDisable;

	public Image textImg;
	public Image imgTopPanel;  

	public static string key_reopen_panel = "KEY_REOPEN_PANEL"; 

	GameObject hand;

	#region Singleton Awake

	public void Awake()
	{
		instance = this;
	}
	#endregion
	
	private void OnEnable () {
		instance = this;
	}

	public override void Start()
	{
		
	}
	
	/// <summary>
	/// Adds _score points to the bar. Once pointsScored passes the band's upper threshold, it pins
	/// the bar and starts the medal-change coroutine instead. It needs InitProgressBarValue to have
	/// run first. Example: with currentLevel 187.5, a _score of 15 adds 8 percent.
	/// </summary>
	public void UpdateValueProgressBar(int _score)
	{
		var listRank = GetRankingsInfo();
		float surplus = 0;
		
		var progressRatio = _score*100f/currentLevel;
		if(medalNext.gameObject.activeSelf)
		{
			// currentLevel1/1.25 undoes the scaling applied while medalNext is shown, so this
			// compares against the band's raw upper threshold.
			if (GameController.instance.pointsScored > currentLevel1/1.25f)
			{
				// Points already earned inside the new band, carried into the refill after the
				// animation.
				surplus = GetScore(GameController.instance.pointsScored);
				progressBar.SetFillerSizeAsPercentage(75f );
				// Skipped once the current medal sprite is the last enabled one, so the bar simply
				// stays pinned at the top rank.
				if (listMedalEnable.IndexOf(medalCurrent.sprite) < listMedalEnable.Count - 1)
					StartCoroutine(WaitForProgressBarPaused(surplus));
			}
			else
			{
				progressBar.IncrementValue(progressRatio);
			}
		}
		else if (GameController.instance.pointsScored > currentLevel1)
		{
			surplus = GetScore(GameController.instance.pointsScored);
			progressBar.SetFillerSizeAsPercentage(100f);
			if (listMedalEnable.IndexOf(medalCurrent.sprite) < listMedalEnable.Count - 1)
			{
				StartCoroutine(WaitForProgressBarPaused(surplus));
			}
		}
		else
		{
			progressBar.IncrementValue(progressRatio);
		}
	}
	
	/// <summary>
	/// Plays the medal-gain animation, then rebuilds the medal images, currentLevel, currentLevel1
	/// and both fills for the band pointsScored has entered. The main bar is refilled with surplus.
	/// The unscaled waits let it run while time is paused.
	/// </summary>
	IEnumerator WaitForProgressBarPaused(float surplus)
	{
		GameObject lightEffect = null;
		AudioManager.PlaySound(AudioManager.Instance().newBonus);
		if (medalNext.gameObject.activeSelf)
		{
			medalNext.transform.DOPunchScale(Vector3.one * 1.1f, 0.5f, 10, 0.5f)
				.OnComplete(() => { medalNext.transform.DOScale(1f, 0.1f); });
			medalNext.color = Color.white;
			lightEffect = Instantiate(lighEffectPrefab, medalNext.transform.position, Quaternion.identity,
				medalNext.transform.parent);
		}
		else
		{
			medalHighest.transform.DOPunchScale(Vector3.one * 1.1f, 0.5f, 10, 0.5f)
				.OnComplete(() => { medalHighest.transform.DOScale(1f, 0.1f); });
			

			// Swaps medalHighest to its enabled sprite: it finds the sprite's position in the
			// disabled list and reads the same position in the enabled list.
			medalHighest.sprite = listMedalEnable[listMedalDisable.IndexOf(medalHighest.sprite)];
			
			lightEffect = Instantiate(lighEffectPrefab, medalHighest.transform.position, Quaternion.identity,
				medalNext.transform.parent);
			
			yield return new WaitForSecondsRealtime(1f);

			ShowCanvasRankingCongratulations();
		}
		// The first sibling draws behind the medal images that share its parent.
		lightEffect.transform.SetAsFirstSibling();
		yield return new WaitForSecondsRealtime(1.5f);
		Destroy(lightEffect);


		if (GameController.instance.pointsScored >= GameController.instance.GetBestScore())
			progressBar.HideHighScoreProgressbar();
		else
			progressBar.ShowHighScoreProgressbar();
		
		// Cleared before the band is recalculated, so the surplus increment below starts from an
		// empty bar.
		progressBar.SetFillerSizeAsPercentage(0f);

		medalCurrent.sprite = listMedalEnable[GetCurrentMedal()];
		var listRank = GetRankingsInfo();
		// Same visibility rule as InitProgressBarValue. There is no next medal when the best score
		// lies within the first band, equals the current run, or when the next medal is the
		// highest one.
		if (GameController.instance.GetBestScore() <= int.Parse(listRank[0][1]) ||
		    GameController.instance.GetBestScore() == GameController.instance.pointsScored)
		{
			medalNext.gameObject.SetActive(false);
		}
		else
		{
			if (GetNextMedal() == GetHighestMedal())
			{
				medalNext.gameObject.SetActive(false);
			}
			else
			{
				medalNext.gameObject.SetActive(true);
				
				medalNext.color = new Color(.75f, .75f, .75f);
			}
			medalNext.sprite = listMedalEnable[GetNextMedal()];
		}
		
		// Divided by 1.25 only when medalNext ended hidden, so the comparisons in
		// UpdateValueProgressBar still match.
		currentLevel = GetCurrentLevel(GameController.instance.pointsScored) / (medalNext.gameObject.activeSelf ? 1f : 1.25f);   
		currentLevel1 = GetCurrentLevel1(GameController.instance.pointsScored) / (medalNext.gameObject.activeSelf ? 1f : 1.25f);
		
		
		// Above the last threshold the bar stays full, medalHighest shrinks away and the current
		// medal takes its sprite.
		if (GameController.instance.pointsScored > int.Parse(listRank[5][1]))
		{
			progressBar.SetFillerSizeAsPercentage(100f);
			medalHighest.transform.DOScale(0f, 0.4f);
			medalCurrent.sprite = medalHighest.sprite;
		}
		else
		{
			progressBar.IncrementValue(surplus * 100 / currentLevel);
			
			// This divisor undoes the scaling, giving the raw upper threshold of the new band.
			if (GameController.instance.GetBestScore() > currentLevel1/(medalNext.gameObject.activeSelf ? 1.25f : 1))
			{
				float _step2Ratio = 0;
				if (medalNext.gameObject.activeSelf)
				{
					// Ratio of the best score to the upper threshold of its own band; it adds up
					// to 25 percent beyond the 75 mark.
					_step2Ratio = GameController.instance.GetBestScore()/(GetCurrentLevel1(GameController.instance.GetBestScore())/1.25f);
				}
				else
				{
					// With medalNext hidden, _step2Ratio stays 0, so the next call leaves the fill
					// at 100.
					progressBar.SetFillerSizeAsPercentageHighScore(0f);
				}
				progressBar.SetFillerSizeAsPercentageHighScore((medalNext.gameObject.activeSelf ? 75f : 100f) + 25f*_step2Ratio);
			}
			else
				progressBar.SetFillerSizeAsPercentageHighScore(GetScore(GameController.instance.GetBestScore())*100f/currentLevel);

		}

		// Runs on both paths, leaving medalHighest greyed at the index GetHighestMedal gives for
		// the updated scores.
		medalHighest.sprite = listMedalDisable[GetHighestMedal()];


		yield return null;
	}

	/// <summary>
	/// Sets the medal images, currentLevel, currentLevel1, the high-score fill and the main fill
	/// for a run starting at score. Example: with a first threshold of 100, medalNext hidden and
	/// score 40, currentLevel is 125/1.25 = 100, so the main bar shows 40 percent.
	/// </summary>
	public void InitProgressBarValue(int score)
	{
		var listRank = GetRankingsInfo();
		// Logs and carries on if the ranking data cannot be parsed or indexed, leaving the
		// previous sprite in place.
		try
		{
			medalCurrent.sprite = listMedalEnable[GetCurrentMedal()];
		}
		catch (Exception e)
		{
			
			Debug.Log(e.Message);
		}
		medalHighest.transform.localScale = Vector3.one;
		medalHighest.gameObject.SetActive(true);
		medalCurrent.transform.DOPunchScale(Vector3.one * 1.1f, 0.5f, 10, 0.5f);
		// When the run already equals or beats the best score, the high-score bar is hidden and
		// medalHighest shows the greyed next medal instead of the greyed highest one.
		if(GameController.instance.pointsScored >= GameController.instance.GetBestScore())
		{
			progressBar.HideHighScoreProgressbar();
			medalHighest.sprite = listMedalDisable[GetNextMedal()];
		}
		else
		{
			medalHighest.sprite = listMedalDisable[GetHighestMedal()];
			progressBar.ShowHighScoreProgressbar();
		}
			
			
		
		// Hiding medalNext divides both lengths by 1.25, so the hidden case works with the raw
		// band width and threshold.
		if (GameController.instance.GetBestScore() <= int.Parse(listRank[0][1])
		    || GameController.instance.GetBestScore() == GameController.instance.pointsScored)
		{
			currentLevel = GetCurrentLevel(score)/1.25f;    
			currentLevel1 = GetCurrentLevel1(score)/1.25f  ;
			medalNext.gameObject.SetActive(false);
			
			progressBar.SetFillerSizeAsPercentageHighScore(GetScore(GameController.instance.GetBestScore())*100f/currentLevel);
			
		}
		else
		{
			if (GetNextMedal() == GetHighestMedal())
			{
				currentLevel = GetCurrentLevel(score)/1.25f;
				currentLevel1 = GetCurrentLevel1(score) / 1.25f;
				medalNext.gameObject.SetActive(false);
				
				progressBar.SetFillerSizeAsPercentageHighScore(GetScore(GameController.instance.GetBestScore())*100f/currentLevel);
			}
			else
			{
				currentLevel = GetCurrentLevel(score);
				currentLevel1 = GetCurrentLevel1(score);
				medalNext.gameObject.SetActive(true);
				medalNext.sprite = listMedalEnable[GetNextMedal()];
				medalNext.color = new Color(.75f, .75f, .75f);
			}
		}
		
		if(medalNext.gameObject.activeSelf)
		{
			// Here currentLevel/1.25 is the raw band width. A best score within it fills up to 75
			// percent proportionally; for example, best 50 of width 100 gives 37.5.
			if (GameController.instance.GetBestScore() <= (currentLevel/1.25f))
			{
				float _step2Ratio = (GameController.instance.GetBestScore())/(currentLevel/1.25f);
				progressBar.SetFillerSizeAsPercentageHighScore(75f * _step2Ratio);
			}
			else 
			{
				// Otherwise the fill starts at 75 and adds 25 times the best score's ratio to the
				// upper threshold of its own band.
				float _step2Ratio = (GameController.instance.GetBestScore())/(GetCurrentLevel1(GameController.instance.GetBestScore())/1.25f);
				progressBar.SetFillerSizeAsPercentageHighScore(75f + 25f*_step2Ratio);
			}
		}
		else
		{
			if (GameController.instance.GetBestScore() <= (currentLevel))
			{
				float _value = (GameController.instance.GetBestScore())*100f /(currentLevel);
				progressBar.SetFillerSizeAsPercentageHighScore(_value);
			}

		}
		
		// The main fill is the score's offset inside its band, as a percentage of currentLevel.
		progressBar.SetFillerSizeAsPercentage(GetScore(score)*100f/currentLevel);
		


		// Overrides the fills for scores above the last threshold: top medal, full bar, no
		// high-score bar.
		if (GameController.instance.pointsScored > int.Parse(listRank[5][1]))
		{
			medalCurrent.sprite = listMedalEnable[listMedalEnable.Count - 1];
			medalHighest.gameObject.SetActive(false);
			progressBar.SetFillerSizeAsPercentage(100f);
			progressBar.HideHighScoreProgressbar();
		
		}

	}

	/// <summary>
	/// Rebuilt from the remote config string on every call. Rows are split on '|' and cells on ','.
	/// The callers read rows 0 to 5, column 1 as an integer threshold, and in the other canvases
	/// column 0 as a float.
	/// </summary>
	public static List<List<string>> GetRankingsInfo()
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
	
	/// <summary>
	/// Returns score minus the lower threshold of its band, or score itself in the first band.
	/// Example: with thresholds 100 and 250, a score of 180 gives 80.
	/// </summary>
	public int GetScore(int score)
	{
		var listRank = GetRankingsInfo();
	
		if(score <= int.Parse((listRank[0][1]))) 
		{
			return score;
		}
		else if (score > int.Parse((listRank[0][1])) && score <= int.Parse((listRank[1][1])))
		{
			return score - int.Parse((listRank[0][1]));
		}
		else if (score > int.Parse((listRank[1][1])) && score <= int.Parse((listRank[2][1])))
		{
			return score - int.Parse((listRank[1][1]));
		}
		else if (score > int.Parse((listRank[2][1])) && score <= int.Parse((listRank[3][1])))
		{
			return score - int.Parse((listRank[2][1]));
		}
		else if (score > int.Parse((listRank[3][1])) && score <= int.Parse((listRank[4][1])))
		{
			return score - int.Parse((listRank[3][1]));
		}
		else if (score > int.Parse((listRank[4][1])) && score <= int.Parse((listRank[5][1])))
		{
			return score - int.Parse((listRank[4][1]));
		}
		
		return score - int.Parse((listRank[5][1]));
	}

	/// <summary>
	/// Returns the width of score's band times 1.25. The first band runs from 0, and scores above
	/// the last threshold reuse the last band's width. Example: with thresholds 100 and 250, a
	/// score of 180 gives 150 * 1.25 = 187.5.
	/// </summary>
	public float GetCurrentLevel(int score)
	{
		var listRank = GetRankingsInfo();
		if(score <= int.Parse((listRank[0][1]))) 
		{
			return int.Parse((listRank[0][1]))*1.25f;
		}
		else if (score > int.Parse((listRank[0][1])) && score <= int.Parse((listRank[1][1])))
		{
			return (int.Parse((listRank[1][1])) - int.Parse((listRank[0][1])))*1.25f;
			
		}
		else if (score > int.Parse((listRank[1][1])) && score <= int.Parse((listRank[2][1])))
		{
			return (int.Parse((listRank[2][1])) - int.Parse((listRank[1][1])))*1.25f;
			
		}
		else if (score > int.Parse((listRank[2][1])) && score <= int.Parse((listRank[3][1])))
		{
			return (int.Parse((listRank[3][1])) - int.Parse((listRank[2][1])))*1.25f;
		}
		else if (score > int.Parse((listRank[3][1])) && score <= int.Parse((listRank[4][1])))
		{
			return (int.Parse((listRank[4][1])) - int.Parse((listRank[3][1])))*1.25f;
		}
		else if (score > int.Parse((listRank[4][1])) && score <= int.Parse((listRank[5][1])))
		{
			return (int.Parse((listRank[5][1])) - int.Parse((listRank[4][1])))*1.25f;
		}
		return (int.Parse((listRank[5][1])) - int.Parse((listRank[4][1])))*1.25f;
	}
	
	
	/// <summary>
	/// Returns the upper threshold of score's band times 1.25, capped at the last threshold.
	/// </summary>
	public float GetCurrentLevel1(int score)
	{
		var listRank = GetRankingsInfo();
		if(score <= int.Parse((listRank[0][1]))) 
		{
			return int.Parse((listRank[0][1]))*1.25f;
		}
		else if (score > int.Parse((listRank[0][1])) && score <= int.Parse((listRank[1][1])))
		{
			return (int.Parse((listRank[1][1])))*1.25f;
			
		}
		else if (score > int.Parse((listRank[1][1])) && score <= int.Parse((listRank[2][1])))
		{
			return ( int.Parse((listRank[2][1])))*1.25f;
			
		}
		else if (score > int.Parse((listRank[2][1])) && score <= int.Parse((listRank[3][1])))
		{
			return (int.Parse((listRank[3][1])))*1.25f;
		}
		else if (score > int.Parse((listRank[3][1])) && score <= int.Parse((listRank[4][1])))
		{
			return (int.Parse((listRank[4][1])))*1.25f;
		}
		else if (score > int.Parse((listRank[4][1])) && score <= int.Parse((listRank[5][1])))
		{
			return (int.Parse((listRank[5][1])))*1.25f;
		}
		return int.Parse((listRank[5][1]))*1.25f;
	}

	/// <summary>
	/// Band index 0 to 6: 0 up to the first threshold, n above threshold n-1 up to threshold n, and
	/// 6 above the last.
	/// </summary>
	public static int GetCurrentMedal(int score)
	{
		var listRank = GetRankingsInfo();
		
		if(score <= int.Parse((listRank[0][1]))) 
		{
			return 0;
		}
		else if (score > int.Parse((listRank[0][1])) && score <= int.Parse((listRank[1][1])))
		{
			return (1);
			
		}
		else if (score > int.Parse((listRank[1][1])) && score <= int.Parse((listRank[2][1])))
		{
			return (2);
			
		}
		else if (score > int.Parse((listRank[2][1])) && score <= int.Parse((listRank[3][1])))
		{
			return (3);
		}
		else if (score > int.Parse((listRank[3][1])) && score <= int.Parse((listRank[4][1])))
		{
			return (4);
		}
		else if (score > int.Parse((listRank[4][1])) && score <= int.Parse((listRank[5][1])))
		{
			return (5);
		}
		return (6);
	}

	public int GetCurrentMedal()
	{
		var score = GameController.instance.pointsScored;

		return GetCurrentMedal(score);
	}

	/// <summary>
	/// One above GetCurrentMedal for pointsScored, capped at 6.
	/// </summary>
	public int GetNextMedal()
	{
		var listRank = GetRankingsInfo();
		var score = GameController.instance.pointsScored;
		
		if(score <= int.Parse((listRank[0][1]))) 
		{
			return (1);
		}
		else if (score > int.Parse((listRank[0][1])) && score <= int.Parse((listRank[1][1])))
		{
			return (2);
			
		}
		else if (score > int.Parse((listRank[1][1])) && score <= int.Parse((listRank[2][1])))
		{
			return (3);
			
		}
		else if (score > int.Parse((listRank[2][1])) && score <= int.Parse((listRank[3][1])))
		{
			return (4);
		}
		else if (score > int.Parse((listRank[3][1])) && score <= int.Parse((listRank[4][1])))
		{
			return (5);
		}
		else if (score > int.Parse((listRank[4][1])) && score <= int.Parse((listRank[5][1])))
		{
			return (6);
		}

		return (6);
	}
	
	/// <summary>
	/// Same mapping as GetNextMedal, applied to the larger of the best score and pointsScored.
	/// </summary>
	public int GetHighestMedal()
	{
		var listRank = GetRankingsInfo();
		var score = Math.Max(GameController.instance.GetBestScore(),GameController.instance.pointsScored);
		
		if(score <= int.Parse((listRank[0][1]))) 
		{
			return (1);
		}
		else if (score > int.Parse((listRank[0][1])) && score <= int.Parse((listRank[1][1])))
		{
			return (2);
			
		}
		else if (score > int.Parse((listRank[1][1])) && score <= int.Parse((listRank[2][1])))
		{
			return (3);
			
		}
		else if (score > int.Parse((listRank[2][1])) && score <= int.Parse((listRank[3][1])))
		{
			return (4);
		}
		else if (score > int.Parse((listRank[3][1])) && score <= int.Parse((listRank[4][1])))
		{
			return (5);
		}
		else if (score > int.Parse((listRank[4][1])) && score <= int.Parse((listRank[5][1])))
		{
			return (6);
		}

		return (6);
	}

	/// <summary>
	/// Fills the new canvas's images through SetImage, which reads back through instance.
	/// </summary>
	public void ShowCanvasRankingCongratulations()
	{
		var canvasCongratulation = Instantiate(canvasCongratulationsPrefab).GetComponent<CanvasShowRanking>();
		var currentMedal = instance.GetCurrentMedal();

		canvasCongratulation.SetImage();
	}
}
