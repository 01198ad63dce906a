/*
 * Shows a reward panel and animates the reward into a target on screen. SetValue fills in the star
 * image and count (or a lost message), PlayAnimationShowReward flies the panel in from a start
 * position and then reveals the claim button, and ClaimReward hides the button and calls
 * PlayAnimationHideReward. That method turns valueOfReward into a star count through GetSpriteIdx,
 * and SpawnStar flies that many stars to a target chosen by whether CanvasSpinWheel and CanvasShop
 * instances exist. Star arrivals first check the static instance set in Awake, so once it is gone
 * they do nothing, and onComplete is not called either.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


namespace JALBEVIK
{
    public class PanelReward : MonoBehaviour
    {
        /// <summary>
        /// Last PanelReward to run Awake; star arrival callbacks test it before doing any work.
        /// </summary>
        public static PanelReward instance;
        [Header("Components")]
        public Image imgStar;
        public Text txtNumStar;
        public Text txtLost;
        public GameObject prefabParticleHolder;
        public GameObject particleHolder;
        public GameObject canvasStar;
        /// <summary>
        /// Set only by the non-lost branch of SetValue and read by PlayAnimationHideReward to
        /// choose how many stars to spawn.
        /// </summary>
        [HideInInspector]
        public int valueOfReward;

        [Header("Star Components")]
        public GameObject prefabStar;
        public Sprite[] listStarSprites;
        public GameObject starHolder;
        /// <summary>
        /// SpawnStar overwrites this with the shop's or spin wheel's particle holder when either
        /// canvas exists, so the panel's own particle is used only when neither does.
        /// </summary>
        public ParticleSystem particle;

        [Header("Button Claim")]
        public Button btnClaim;
        [Space]
        public bool destroyAfterClaim;
        [Space]
        public GameObject[] listStars;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// A lost reward shows only txtLost and leaves valueOfReward and the sprite untouched.
        /// Otherwise the star and count are shown, the sprite is replaced only when one is given,
        /// and with a shop open both are made transparent so that PlayAnimationShowReward can fade
        /// them in.
        /// </summary>
        public void SetValue(int value, Sprite sprite = null, bool isLost = false)
        {
            if (isLost)
            {
                imgStar.gameObject.SetActive(false);
                txtNumStar.gameObject.SetActive(false);
                txtLost.gameObject.SetActive(true);
            }
            else
            {
                imgStar.gameObject.SetActive(true);
                txtNumStar.gameObject.SetActive(true);
                txtLost.gameObject.SetActive(false);

                if (sprite)
                {
                    imgStar.sprite = sprite;
                }

                valueOfReward = value;
                txtNumStar.text = value.ToString();

                if (CanvasShop.instance)
                {
                    txtNumStar.color = Board.transparentColor;
                    imgStar.color = Board.transparentColor;
                }
            }
        }

        /// <summary>
        /// Maps a reward amount to a star index from 0 to 3, which SpawnStar turns into idx + 1
        /// stars. With a shop open only the exact amounts 1200, 4000 and 9000 give 1, 2 and 3, and
        /// any other amount gives 0. With only the spin wheel, 1 to 10 gives 0, 11 to 34 gives 1,
        /// and any other value gives 2, so 50 gives 2. With neither open the result is always 0.
        /// </summary>
        public int GetSpriteIdx(int value)
        {
            if (CanvasSpinWheel.instance != null)
            {
                if (CanvasShop.instance != null)
                {
                    switch (value)
                    {
                        case 1200:
                            return 1;
                        case 4000:
                            return 2;
                        case 9000:
                            return 3;
                        default:
                            return 0;
                    }
                }
                else
                {
                    if (value > 0 && value <= 10)
                    {
                        return 0;
                    }

                    if (value > 10 && value < 35)
                    {
                        return 1;
                    }
                    else
                    {
                        return 2;
                    }

                }
            }
            else
            {
                if (CanvasShop.instance != null)
                {
                    switch (value)
                    {
                        case 1200:
                            return 1;
                        case 4000:
                            return 2;
                        case 9000:
                            return 3;
                        default:
                            return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }

        }

        /// <summary>
        /// idx is the star index from GetSpriteIdx and creates idx + 1 stars; an index outside 0 to
        /// 3 leaves the array slots empty.
        /// </summary>
        public void SpawnStar(int idx, System.Action onComplete)
        {
            // The flight target is chosen first: the shop's star transform whenever a shop is
            // open, the spin wheel's when only it is open, otherwise the local starHolder with z
            // flattened to 0.
            var starSprites = listStarSprites;
            Vector3 starHolderPosition = Vector3.zero;
            if (CanvasSpinWheel.instance != null)
            {
                starSprites = CanvasSpinWheel.instance.listStarSprites;

                if (CanvasShop.instance != null)
                {
                    starHolderPosition = CanvasShop.instance.transformStar.position;
                    particle = CanvasShop.instance.particleStarHolder;
                }
                else
                {
                    starHolderPosition = CanvasSpinWheel.instance.transformStar.position;
                    particle = CanvasSpinWheel.instance.particleStarHolder;
                }

            }
            else if (CanvasShop.instance != null)
            {
                starHolderPosition = CanvasShop.instance.transformStar.position;
                particle = CanvasShop.instance.particleStarHolder;
            }
            else
            {
                starHolderPosition = starHolder.transform.position;
                starHolderPosition.z = 0;
            }

            // Offset, in world units, between each star and the reward image; case 3 widens it to
            // 0.4.
            float distance = 0.3f;

            GameObject[] go = new GameObject[idx + 1];

            switch (idx)
            {
                case 0:
                    var go1 = Instantiate(prefabStar);
                    go[0] = go1;
                    go1.transform.position = imgStar.transform.position;
                    break;
                case 1:
                    // Side-by-side pair 0.3 units left and right of the image; outside the
                    // spin-wheel-only case the pair is also tilted by plus and minus 10 degrees.
                    if (CanvasSpinWheel.instance && !CanvasShop.instance)
                    {
                        var go2x = Instantiate(prefabStar);
                        var go3x = Instantiate(prefabStar);

                        go[0] = go2x;
                        go[1] = go3x;

                        go2x.transform.position = imgStar.transform.position + Vector3.left * distance;
                        go3x.transform.position = imgStar.transform.position + Vector3.right * distance;
                    }
                    else
                    {
                        var go2 = Instantiate(prefabStar);
                        var go3 = Instantiate(prefabStar);

                        go[0] = go2;
                        go[1] = go3;

                        go2.transform.eulerAngles = Vector3.forward * 10;
                        go3.transform.eulerAngles = Vector3.back * 10;

                        go2.transform.position = imgStar.transform.position + Vector3.left * distance;
                        go3.transform.position = imgStar.transform.position + Vector3.right * distance;
                    }

                    break;
                case 2:
                    var go4 = Instantiate(prefabStar);
                    var go5 = Instantiate(prefabStar);
                    var go6 = Instantiate(prefabStar);


                    go[0] = go4;
                    go[1] = go5;
                    go[2] = go6;

                    Vector3 starPos;
                    // Two stars sit at the lower corners (plus or minus 0.3 in x, minus 0.15 in
                    // y). With only the spin wheel open the third goes above (plus 0.15),
                    // otherwise it goes below at minus 0.39 and the corner stars shrink to 0.6.
                    if (CanvasSpinWheel.instance && !CanvasShop.instance)
                    {
                        starPos = imgStar.transform.position +
                                  (Vector3.left * distance) +
                                  (Vector3.down * distance / 2);

                        go4.transform.position = starPos;

                        starPos = imgStar.transform.position +
                                  (Vector3.right * distance) +
                                  (Vector3.down * distance / 2);

                        go5.transform.position = starPos;

                        starPos = imgStar.transform.position +
                                  Vector3.up * distance / 2;

                        go6.transform.position = starPos;
                    }
                    else
                    {
                        starPos = imgStar.transform.position +
                                  (Vector3.left * distance) +
                                  (Vector3.down * distance / 2);

                        go4.transform.position = starPos;
                        go4.transform.localScale = Vector3.one * 0.6f;

                        starPos = imgStar.transform.position +
                                  (Vector3.right * distance) +
                                  (Vector3.down * distance / 2);

                        go5.transform.position = starPos;
                        go5.transform.localScale = Vector3.one * 0.6f;

                        starPos = imgStar.transform.position +
                                  Vector3.down * distance * 1.3f;

                        go6.transform.position = starPos;
                    }

                    break;
                case 3:
                    // With distance 0.4 the four stars form a diamond: corners at plus or minus
                    // 0.4 in x and minus 0.2 in y, one at plus 0.2 and one at minus 0.4 in y.
                    distance = 0.4f;
                    var go7 = Instantiate(prefabStar);
                    var go8 = Instantiate(prefabStar);
                    var go9 = Instantiate(prefabStar);
                    var go10 = Instantiate(prefabStar);

                    go[0] = go7;
                    go[1] = go8;
                    go[2] = go9;
                    go[3] = go10;

                    var middlePos1 = imgStar.transform.position +
                                     (Vector3.left * distance) +
                                     (Vector3.down * distance / 2);

                    go7.transform.position = middlePos1;

                    middlePos1 = imgStar.transform.position +
                                 (Vector3.right * distance) +
                                 (Vector3.down * distance / 2);

                    go8.transform.position = middlePos1;

                    middlePos1 = imgStar.transform.position +
                                 Vector3.up * distance / 2;

                    go9.transform.position = middlePos1;

                    go10.transform.position = imgStar.transform.position +
                                              Vector3.down * distance;

                    // The tilt and shrink are skipped only when the spin wheel is open without a
                    // shop.
                    if (!CanvasSpinWheel.instance || CanvasShop.instance)
                    {
                        go7.transform.eulerAngles = Vector3.forward * 10;
                        go8.transform.eulerAngles = Vector3.back * 10;

                        go7.transform.localScale = Vector3.one * 0.6f;
                        go8.transform.localScale = Vector3.one * 0.6f;
                        go9.transform.localScale = Vector3.one * 0.4f;
                    }

                    break;
            }

            listStars = go;

            // Each star's effect is switched off before it starts to fly.
            for (int i = 0; i < go.Length; i++)
            {
                go[i].GetComponent<Star>().ShowEffect(false);
            }

            // Runs when a follower star lands: it hides and destroys the star, replays the
            // particle unless battery saving is on, and plays the collision sound at starIdx, so
            // starCollision needs one entry per star index used.
            var FuncHidingStar = new System.Action<GameObject, int>((starObj, starIdx) =>
            {
                if (instance)
                {
                    var star = starObj.GetComponent<Star>();
                    star.StartCoroutine(star.HidingStarWithDestroy());

                    if (!GlobalServices.isSavingBattery)
                    {
                        particle.Clear();
                        particle.Play();
                    }

                    //Play Audio
                    AudioManager.PlaySound(AudioManager.Instance().starCollision[starIdx], 1f);
                }
            });

            void FlyStar(GameObject starObj, Vector3 endPosition, Vector3 midPosition, float duration, float startDelay,
                int starIdx)
            {
                Utilities.AnimateStarMove2(starObj, endPosition, midPosition, duration, startDelay, () => { },
                    () => { FuncHidingStar(starObj, starIdx); });
            }

            // Star k (0-based) flies for 0.7 + 0.1 × (k + 1) seconds after a 0.1 × (k + 1) second
            // delay, so with four stars the last one waits 0.4 s and flies 1.1 s and lands last.
            float animDuration = 0.7f;
            float delay = 0.1f;

            Vector3 middlePos = GetMiddlePos(go[0].transform.position);
            // The first callback of the lead star's animation launches the remaining stars; only
            // the lead star's landing callback calls onComplete.
            Utilities.AnimateStarMove2(go[0], starHolderPosition, middlePos, animDuration + (delay * 1), delay * 1,
                () =>
                {
                    if (go.Length == 2)
                    {
                        Vector3 middlePos2 = GetMiddlePos(go[1].transform.position);
                        FlyStar(go[1], starHolderPosition, middlePos, animDuration + (delay * 2), delay * 2, 1);
                    }
                    else if (go.Length == 3)
                    {
                        Vector3 middlePos2 = GetMiddlePos(go[1].transform.position);
                        FlyStar(go[1], starHolderPosition, middlePos, animDuration + (delay * 2), delay * 2, 1);

                        Vector3 middlePos3 = GetMiddlePos(go[2].transform.position);
                        FlyStar(go[2], starHolderPosition, middlePos, animDuration + (delay * 3), delay * 3, 2);
                    }
                    else if (go.Length == 4)
                    {
                        Vector3 middlePos2 = GetMiddlePos(go[1].transform.position);
                        FlyStar(go[1], starHolderPosition, middlePos, animDuration + (delay * 2), delay * 2, 1);

                        Vector3 middlePos3 = GetMiddlePos(go[2].transform.position);
                        FlyStar(go[2], starHolderPosition, middlePos, animDuration + (delay * 3), delay * 3, 2);

                        Vector3 middlePos4 = GetMiddlePos(go[3].transform.position);
                        FlyStar(go[3], starHolderPosition, middlePos, animDuration + (delay * 4), delay * 4, 3);
                    }
                }, () =>
                {
                    if (instance)
                    {
                        var star = go[0].GetComponent<Star>();
                        star.StartCoroutine(star.HidingStarWithDestroy());

                        if (!GlobalServices.isSavingBattery)
                        {
                            particle.Clear();
                            particle.Play();
                        }

                        onComplete.Invoke();
                        // The running text is animated only when no spin wheel is open and a
                        // TextMagicHat exists.
                        if (CanvasSpinWheel.instance == null && TextMagicHat.instance != null)
                        {
                            TextMagicHat.instance.AnimateRunningText(valueOfReward);
                        }

                        //Play Audio
                        AudioManager.PlaySound(AudioManager.Instance().starCollision[0], 1f);
                    }
                });
        }

        /// <summary>
        /// Bends the flight path downward: x moves by a random amount in [-0.5, 0.5] and y by one
        /// in [-1, -0.5]; for pos (0, 2, 0) the result lies in x [-0.5, 0.5], y [1, 1.5].
        /// </summary>
        public Vector3 GetMiddlePos(Vector3 pos)
        {
            return new Vector3(pos.x + UnityEngine.Random.Range(-0.5f, 0.5f),
                pos.y + UnityEngine.Random.Range(-1f, -0.5f),
                pos.z);
        }

        /// <summary>
        /// Like GetMiddlePos, but x is also pushed left by 0.5 to 1; for (0, 0.5, 0) the result
        /// lies in x [-1, -0.5], y [-0.5, 0].
        /// </summary>
        public Vector3 GetMiddlePos2(Vector3 pos)
        {
            return new Vector3(pos.x + UnityEngine.Random.Range(-1f, -0.5f),
                pos.y + UnityEngine.Random.Range(-1f, -0.5f),
                pos.z);
        }

        public void SetActiveParticle(bool isActive)
        {
            particleHolder.SetActive(isActive);
        }

        public void PlayAnimationShowReward(Piece piece, System.Action callback)
        {
            PlayAnimationShowReward(piece.transform.position, callback);
        }

        /// <summary>
        /// Plays the gift sound, then starts the panel at 0.4 scale one unit above startPos and
        /// flies it to the fixed world point (0, 0.5, 0). When it lands the particles are shown,
        /// the claim button appears if one is assigned, and callback runs.
        /// </summary>
        public void PlayAnimationShowReward(Vector3 startPos, System.Action callback)
        {
            //Play Audio
            AudioManager.PlaySound(AudioManager.Instance().receiveGift, 1f);

            // The count text is moved onto the lost text's spot and reset to unit scale before the
            // panel appears.
            txtNumStar.transform.position = txtLost.transform.position;
            txtNumStar.transform.localScale = Vector3.one;

            canvasStar.transform.localScale = Vector3.one * 0.4f;
            canvasStar.transform.position = startPos + Vector3.up * 1;

            Vector3 endPos = Vector3.up * 0.5f;

            Vector3 middlePos = GetMiddlePos2(endPos);
            float duration = 0.8f;

            float wait = 0;
            // With a shop open, SetValue left the star and count transparent; they fade in over
            // 0.2 s, and the flight is held back by the same 0.2 s.
            if (CanvasShop.instance)
            {
                txtNumStar.DOFade(1, 0.2f);
                imgStar.DOFade(1, 0.2f);
                wait = 0.2f;
            }

            // A new particle holder is created under this panel and replaces the field's
            // reference; PlayAnimationHideReward destroys whichever one the field holds at that
            // time.
            particleHolder = Instantiate(prefabParticleHolder, transform);
            Utilities.AnimateStarMove3(canvasStar,
                endPos,
                middlePos, duration, wait, () =>
                {
                    // Grows the panel back to full size over 0.4 s, starting halfway (0.4 s) into
                    // the 0.8 s flight.
                    canvasStar.transform.DOScale(1f, 0.4f).SetDelay(duration / 2);
                }, () =>
                {
                    particleHolder.SetActive(true);

                    //Show Button Claim
                    if (btnClaim)
                    {
                        SetButtonClaimActive(true);
                    }

                    callback?.Invoke();
                });
        }


        /// <summary>
        /// Hides the star, count and particles, flies stars worth valueOfReward to the target, then
        /// shows the star and count again before calling callback. The callback is invoked without
        /// a null check, so it must not be null.
        /// </summary>
        public void PlayAnimationHideReward(System.Action callback)
        {
            imgStar.gameObject.SetActive(false);

            if (particleHolder != null)
            {
                Destroy(particleHolder);
            }

            txtNumStar.gameObject.SetActive(false);

            int idx = GetSpriteIdx(valueOfReward);

            SpawnStar(idx, () =>
            {
                //Show the star before turning off the reward
                imgStar.gameObject.SetActive(true);
                txtNumStar.gameObject.SetActive(true);

                callback();
            });
        }

        /// <summary>
        /// Showing keeps the button non-interactable until its 0.3 s scale and fade-in finish, then
        /// sets a CustomEventTrigger, added when missing, to the same rest scale. Hiding shrinks
        /// the button to 0.3 and fades it out, and deactivates it only when the shrink finishes.
        /// </summary>
        public void SetButtonClaimActive(bool isActive)
        {
            float duration = 0.3f;
            if (isActive)
            {
                btnClaim.interactable = false;
                var startScale = 0.6830507f;
                btnClaim.gameObject.SetActive(isActive);
                btnClaim.transform.DOScale(startScale, duration);
                btnClaim.image.DOFade(1, duration).OnComplete(() =>
                {
                    btnClaim.interactable = true;

                    var customEventTrigger = btnClaim.GetComponent<CustomEventTrigger>();
                    if (customEventTrigger == null)
                    {
                        customEventTrigger = btnClaim.gameObject.AddComponent<CustomEventTrigger>();
                        customEventTrigger.localScale = Vector3.one * startScale;
                    }
                    else
                    {
                        customEventTrigger.localScale = Vector3.one * startScale;
                    }
                });
            }
            else
            {
                btnClaim.transform.DOScale(0.3f, duration).OnComplete(() => { btnClaim.gameObject.SetActive(isActive); });
                btnClaim.image.DOFade(0, duration);
            }
        }

        /// <summary>
        /// The hide animation runs only when this panel's object is active; afterwards the panel is
        /// deactivated.
        /// </summary>
        public void ClaimReward()
        {
            SetButtonClaimActive(false);
            if (gameObject.activeSelf)
            {
                PlayAnimationHideReward(() =>
                {
                    gameObject.SetActive(false);
                    if (destroyAfterClaim)
                    {
                        Invoke(nameof(DestroyAfterClaim), 2);
                    }
                });
            }
        }

        /// <summary>
        /// When a parent exists, the star holder's parent slides up to y 6.2, the parent's first
        /// child (which must carry an Image) fades out over 1 s, and the whole parent is destroyed;
        /// otherwise only this panel is destroyed.
        /// </summary>
        void DestroyAfterClaim()
        {
            var parentObj = gameObject.transform.parent.gameObject;
            if (parentObj)
            {
                var starParent = starHolder.transform.parent.gameObject;
                starParent.transform.DOMoveY(6.2f, 0.7f);
                parentObj.transform.GetChild(0).GetComponent<Image>().DOFade(0, 1).OnComplete(() =>
                {
                    Destroy(parentObj);
                });
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
