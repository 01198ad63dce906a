/*
 * Plays the new-best-score effect on the game-over screen. Two lights fade in at the first UI
 * marker and fly along separate two-point paths to a shared end marker, in parallel sequences of
 * equal length. When the second light finishes, the main graphic is hidden, and the
 * "NewBestEffect" animation starts along with the particles unless battery saving is on.
 * FinishEffect then flies the "new" label to the best-score image and leaves a growing, fading
 * copy there.
 */
using UnityEngine;
using DG.Tweening;

public class EffectNewBestScore : MonoBehaviour 
{
	public GameObject[] listPathPosUI;
	public ParticleSystem particle;
	public Animator animator;
	public GameObject textNew;
	public GameObject mainGeo;
	private GameObject light1;
	private GameObject light2;
	private Vector3[] listPathPos1; 
	private Vector3[] listPathPos2;
	
	void Start()
	{
        transform.position = CanvasGameOver.instance.textFinalPoints.transform.position;
        GameObject lightPrefab = Resources.Load<GameObject>("Prefab/PointLight");
        light1 = Instantiate(lightPrefab);
        light2 = Instantiate(lightPrefab);
       
        // The markers are UI objects; their z is set to the light's z so the light paths stay in
        // the light's depth plane.
        foreach (GameObject pos in listPathPosUI)
        {
            Vector3 posTmp = pos.transform.position;
            posTmp.z = light1.transform.position.z;
            pos.transform.position = posTmp;
        }
        
		// Needs at least four markers: 0 is the start, 1 and 2 are each light's midpoint, and 3 is
		// the shared end.
		listPathPos1 = new[]{listPathPosUI[1].transform.position, listPathPosUI[3].transform.position};
		listPathPos2 = new[]{listPathPosUI[2].transform.position, listPathPosUI[3].transform.position};
        
		light1.gameObject.SetActive(true);
		light2.gameObject.SetActive(true);

		SpriteRenderer sp1 = light1.GetComponent<SpriteRenderer>();
		sp1.color = new Color(1, 1, 1, 0);
		light1.transform.position = listPathPosUI[0].transform.position;
        AudioManager.PlaySound(AudioManager.Instance().explosionBeatHighScore);
		var sequence1 = DOTween.Sequence();
		sequence1.Append(sp1.DOFade(1, 0.25f));
		sequence1.Append(light1.transform.DOPath(listPathPos1, 1, PathType.Linear).OnStart(()=>
		{
			// The fade-out starts 0.65 s into the 1 s path and lasts 0.35 s, so the light reaches
			// zero alpha just as it arrives.
			sp1.DOFade(0, 0.35f).SetDelay(0.65f);
		}));
		sequence1.AppendCallback(()=>
		{
			light1.SetActive(false);
		});
		sequence1.Play();

		SpriteRenderer sp2 = light2.GetComponent<SpriteRenderer>();
		sp2.color = new Color(1, 1, 1, 0);
		light2.transform.position = listPathPosUI[0].transform.position;
		var sequence2 = DOTween.Sequence();
		sequence2.Append(sp2.DOFade(1, 0.25f));
		sequence2.Append(light2.transform.DOPath(listPathPos2, 1, PathType.Linear).OnStart(()=>
		{
			sp2.DOFade(0, 0.35f).SetDelay(0.65f);
		}));
		// Only the second sequence triggers the follow-up; each sequence ends after 0.25 + 1 =
		// 1.25 s.
		sequence2.AppendCallback(()=>
		{
			light2.SetActive(false);
			mainGeo.SetActive(false);
			animator.Play("NewBestEffect");
            if (!GlobalServices.isSavingBattery)
            {
                particle.Play();
            }
		});
		sequence2.Play();
	}

	public void FinishEffect()
	{
		animator.StopPlayback();
        CanvasGameOver.instance.panelDark.SetActive(false);
        textNew.gameObject.SetActive(true);
        Vector3 targetPos = CanvasGameOver.instance.imageBest.transform.position;
		// Scaling and moving run together for 0.3 s with InBack. Once scaling ends, a copy is
		// spawned at the target, stretched to 0.6 by 0.5, faded out over 0.3 s and then destroyed.
		textNew.transform.DOScale(0.4f, 0.30f).SetEase(Ease.InBack).OnComplete(()=>
		{
            AudioManager.PlaySound(AudioManager.Instance().punch);
			GameObject goTextNew = Instantiate(textNew);
			goTextNew.transform.position = targetPos; 
			goTextNew.transform.DOScaleX(0.6f, 0.3f);
			goTextNew.transform.DOScaleY(0.5f, 0.3f);
			goTextNew.GetComponent<SpriteRenderer>().DOFade(0, 0.3f).OnComplete(()=>
			{	
				Destroy(goTextNew.gameObject);
			});
		});
		textNew.transform.DOMove(targetPos, 0.3f).SetEase(Ease.InBack);
	}
}
