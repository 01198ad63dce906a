/*
 * Central sound player kept across scene loads. Static helpers find the object named AudioManager
 * and cache two of its AudioSources: the one with playOnAwake off is used for effects, and the one
 * with it on is used for background music. PlaySound checks the saved settings and hands each clip
 * to a coroutine that plays it on a throwaway AudioSource and destroys that source when done.
 * PlaySound reads sharedInstance directly, so Instance() must have run first, which Start does.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	private static AudioManager sharedInstance = null;
	private static AudioSource sharedAudioSource = null;
	private static AudioSource sharedAudioSourceBirdSing = null;
	private static AudioSource sharedAudioSourceBackground = null;

	public AudioSource audioSource;
	public AudioSource audioBirdSing;
	public AudioClip musicBackground;

	public AudioClip[] collapseLevel1_1;
	public AudioClip[] collapseLevel2_1;
	public AudioClip[] collapseLevel3_1;
	public AudioClip[] collapseLevel1_2;
	public AudioClip[] collapseLevel2_2;
	public AudioClip[] collapseLevel3_2;
	public AudioClip[] streaks;
	public AudioClip[] starCollision;
	public AudioClip[] woodFallen;
	public AudioClip[] birdSings;

	public AudioClip wow;
	public AudioClip yay;
	public AudioClip bombExploded;
	public AudioClip outOfMove;
	public AudioClip buttonClicked;
	public AudioClip fingerMove;
	public AudioClip drop;
	public AudioClip returned;
	public AudioClip newBlocks;
	public AudioClip gameOver;
	public AudioClip bombOpen;
	public AudioClip newMagicHat;
	public AudioClip bombCancel;
	public AudioClip clockCountDown;
	public AudioClip iceAppear;
	public AudioClip iceBroken;
	public AudioClip iceClearedAll;
	public AudioClip useMagicHat;
	public AudioClip clearAllBoard;
	public AudioClip clearAllBoard2;
	public AudioClip newBonus;
	public AudioClip bigBonus;
	public AudioClip touch;
	public AudioClip musicWelcome;
	public AudioClip touchBlock;
	public AudioClip rotateBlock;
	public AudioClip showItem;
	public AudioClip restartGame;
	public AudioClip explosionBeatHighScore;
	public AudioClip punch;

	public AudioClip countdownNormal;
	public AudioClip countdownEnd;

	public AudioClip runScore;
	public AudioClip levelCompleted;
	public AudioClip receiveGift;
	public AudioClip spinning;

	public AudioClip continuePop;
	public AudioClip buttonPauseClip;
	public AudioClip panelPauseTransistionIn;
	public AudioClip panelPauseTransistionOut;

	private static int playingSoundCount = 0;

	public static AudioManager Instance()
	{ 
		if (sharedInstance == null)
		{
			var ob = GameObject.Find("AudioManager");
			sharedInstance = ob.GetComponent<AudioManager>();
		}
		
		return sharedInstance; 
	}

	public static AudioSource AudioSource()
	{
		if (sharedAudioSource == null)
		{
			var ob = GameObject.Find("AudioManager");
			var audios = ob.GetComponents<AudioSource>();
			foreach (var audio in audios)
			{
				// The first source with playOnAwake off becomes the effects source; the background
				// lookup below takes the first one with it on.
				if (audio.playOnAwake == false)
				{
					sharedAudioSource = audio;
					break;
				}
			}
		}
		
		return sharedAudioSource; 
	}

	public static AudioSource AudioSourceBackground()
	{
		if (sharedAudioSourceBackground == null)
		{
			var ob = GameObject.Find("AudioManager");
			var audios = ob.GetComponents<AudioSource>();
			foreach (var audio in audios)
			{
				if (audio.playOnAwake == true)
				{
					sharedAudioSourceBackground = audio;
					break;
				}
			}
		}
		
		return sharedAudioSourceBackground; 
	}

	/// <summary>
	/// Plays a one-shot clip. The wow clip is skipped while another clip is playing.
	/// </summary>
	/// <param name="clip"></param>
	/// <param name="volume"></param>
	public static void PlaySound(AudioClip clip, float volume = 1.0f)
	{
		if ((clip == sharedInstance.wow) && playingSoundCount > 0)
		{
			return;
		}

		GameData gameData = GameData.GetSharedGamedata();

		if (!gameData.isSoundOff && clip != null)
		{
			sharedInstance.CallPlayAndDestroySource(clip, volume);
		}
	}

	void CallPlayAndDestroySource (AudioClip clip, float volume = 1.0f)
	{
		StartCoroutine(PlayAndDestroySource(clip, volume));
	}
	
	IEnumerator PlayAndDestroySource (AudioClip clip, float volume = 1.0f)
	{
		// Each clip gets its own temporary GameObject under this manager, so overlapping clips do
		// not cut each other off.
		AudioSource ads = new GameObject().AddComponent<AudioSource>();
		ads.transform.SetParent(this.transform);
        ads.name = clip.name + "_AudioSource";
        ads.clip = clip;
		ads.volume = volume;
		ads.Play();

		// This counts every clip played here, not only wow, so wow is skipped while any clip
		// started here is playing.
		playingSoundCount++;

		// Checked once per frame; when the clip ends the count drops and the temporary object is
		// destroyed.
		while (ads.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		playingSoundCount--;
		Destroy(ads.gameObject);
	}

	void Start ()
	{
		Instance();
		// Applies the saved sound and music settings to both cached sources at startup.
		UpdateSound();
        UpdateMusic();
	}

	void PlayBirdSings()
	{
		// Integer Random.Range excludes its upper bound, so rng is 1 to 99 and the first clip
		// plays for 9 of those 99 values, about 9%.
		int rng = Random.Range(1, 100);
		if (rng < 10) 
		{
			audioBirdSing.PlayOneShot(birdSings[0]);
		}
		else
		{
			// Picks an index from 1 up to the last clip, so the array needs at least two clips.
			audioBirdSing.PlayOneShot(birdSings[Random.Range(1, birdSings.Length)]);
		}
	}

	public void PlaySoundWelcome()
	{
		GameData gameData = GameData.GetSharedGamedata();
		// With music off the welcome clip is skipped entirely, even when sound effects are on.
		if (gameData.isMusicOff)
		{
			return;
		}

		// Background music is silenced by disabling its source, then re-enabled through Invoke
		// after half the welcome clip, for example 3 s for a 6 s clip.
		PauseBackgroundMusic();

		AudioManager.PlaySound(AudioManager.Instance().musicWelcome, 1f);
		var timePlaySound = AudioManager.Instance().musicWelcome.length / 2;
		Invoke("ResumeBackgroundMusic", timePlaySound);
	}

	public void ResumeBackgroundMusic()
	{
		AudioSourceBackground().enabled = true;
	}

	public void PauseBackgroundMusic()
	{
		AudioSourceBackground().enabled = false;
	}

	public static void UpdateSound()
	{
		GameData gameData = GameData.GetSharedGamedata();
		var audioSource = AudioSource();
		var value = !gameData.isSoundOff;
		// Only the cached effects source is toggled; clips from PlaySound play on their own
		// temporary sources and are gated by isSoundOff inside PlaySound instead.
		AudioSource().enabled = value;
		audioSource.enabled = value;
	}

	public static void UpdateMusic()
    {
		GameData gameData = GameData.GetSharedGamedata();

		AudioSourceBackground().enabled = !gameData.isMusicOff;
	}

    void Awake()
	{
		DontDestroyOnLoad(this);
	}

	// Update is called once per frame
	void Update ()
	{
		
	}
}
