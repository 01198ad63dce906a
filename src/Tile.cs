/*
 * A board tile that can carry extras as child objects: a bomb countdown, a smile face, a pooled
 * star and a set of dots. Each is drawn just above the tile's own sprite. Adding a bomb subscribes
 * the tile to the "DecreaseBombCount" notification; every tick lowers the count, which turns red
 * at 3 and at 0 sets game over and explodes the board. OnDestroy unsubscribes. Removing a star
 * flies it to the controller's star target and then refreshes the hat counter. Colour, sorting and
 * hint effects carry from the tile to its children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALBEVIK;
using DG.Tweening;

public class Tile : MonoBehaviour
{
    public Color color;
    public SmileFace smileFace;
    public Star star;

    public GameObject smileFacePrefab;
    public GameObject starPrefab;

    /// <summary>
    /// The theme controller uses this index to pick the tile and star sprites; ResetColor returns
    /// to it after ChangeColorToNewShapeIndex.
    /// </summary>
    public int shapeIndex;
    public bool isSelected;
    public bool isHaveBomb;
    public int bombCount;
    /// <summary>
    /// Once set, bomb ticks are ignored and new dots skip the bounce animation.
    /// </summary>
    public bool isRemoved;
    public bool isHaveStar = false;

    /// <summary>
    /// Filled only in SetHaveBomb, the same place where the tile subscribes to the ticks that use
    /// it.
    /// </summary>
    Text textBomb;

    GameObject bombObject;
    /// <summary>
    /// The highest dot count shown so far; AddDots ignores any count that is not above it.
    /// </summary>
    public int myNumDots;
    GameObject tileDots;
    public SpriteRenderer sp;

    private void Awake()
    {
        sp = GetComponent<SpriteRenderer>();
    }

    public void SetHaveBomb()
    {
        // The default bomb starts at 9 turns and plays the opening effect.
        SetHaveBomb(9, true);
    }

    public void SetHaveBomb(int bombCountVal, bool effect)
    {
        // A count of zero adds no bomb and leaves the tile unchanged.
        if (bombCountVal == 0)
            return;

        isHaveBomb = true;
        bombCount = bombCountVal;

        // The tile's own sprite is hidden because the bomb object is drawn in its place.
        GetComponent<SpriteRenderer>().enabled = false;

        bombObject = GameObject.Instantiate(GameController.instance.bombPrefab);
        GameObject bombChild = bombObject.transform.Find("Bomb").gameObject;
        // Parenting before resetting the local scale and position makes the bomb match the tile's
        // scale and sit at its centre.
        bombObject.transform.parent = this.transform;
        bombObject.transform.localScale = Vector3.one;
        bombObject.transform.localPosition = new Vector3(0, 0);

        textBomb = bombObject.transform.Find("Canvas").GetChild(0).GetComponent<Text>();
        textBomb.text = bombCount.ToString();
        // With the effect, a sound plays and the bomb rotates to zero over two seconds. Without
        // it, the bomb is turned -90 degrees about Y at once.
        if (effect)
        {
            AudioManager.PlaySound(AudioManager.Instance().bombOpen, 1);
            iTween.RotateTo(bombObject, new Vector3(0, 0), 2.0f);
        }
        else
        {
            bombObject.transform.Rotate(new Vector3(0, -90, 0));
        }

        // A bomb that starts at 3 or less opens already in the warning state that
        // DecreaseBombCount would show on reaching 3.
        if (bombCount <= 3)
        {
            textBomb.color = Color.red;
            GameObject bombWarning = bombObject.transform.Find("BombWarning").gameObject;
            bombWarning.SetActive(true);
        }

        NotificationCenter.DefaultCenter.AddObserver(this, "DecreaseBombCount");
    }

    public void ChangeColorToNewShapeIndex(int newShapeIndex)
    {
        // Only the sprites change; shapeIndex keeps its value, so ResetColor can undo this.
        ThemeModeController.GetTileObject(gameObject, newShapeIndex);
        if (star)
        {
            star.sp.sprite = ThemeModeController.GetSpriteStar(newShapeIndex);
        }
    }

    public void ResetColor()
    {
        ThemeModeController.GetTileObject(gameObject, shapeIndex);
        if (star)
        {
            star.sp.sprite = ThemeModeController.GetSpriteStar(shapeIndex);
        }
    }

    public void AddSmileFace()
    {
        // The smile face is created once and parented to the tile; later calls reuse it.
        if (smileFace == null)
        {
            var smileFaceObj = Instantiate(smileFacePrefab);
            smileFace = smileFaceObj.GetComponent<SmileFace>();
            var smileFaceSp = smileFace.GetComponent<SpriteRenderer>();
            smileFaceSp.sortingLayerName = sp.sortingLayerName;
            // Sorting one above the tile keeps the face drawn over it.
            smileFaceSp.sortingOrder = sp.sortingOrder + 1;
            smileFace.transform.SetParent(transform);
            smileFace.transform.localPosition = Vector3.zero;
        }
        smileFace.StartAnimate();
        smileFace.gameObject.SetActive(true);
    }

    public void RemoveSmileFace()
    {
        if (smileFace)
        {
            smileFace.StopAnimate();
            smileFace.gameObject.SetActive(false);
        }
    }
    public void AddStar(bool isStarOnBlock = true)
    {
        // Does nothing if a star is already attached. A new one is taken from the "star" pool and
        // shrunk to 0.8 of the tile's scale.
        if (star == null)
        {
            GameObject starObj = ObjectPooler.instance.SpawnFromPool("star");
            star = starObj.GetComponent<Star>();
            star.transform.SetParent(transform);
            star.transform.localScale = Vector3.one;
            star.transform.localScale *= 0.8f;
            star.transform.localPosition = Vector3.zero;
            star.transform.eulerAngles = Vector3.zero;
            star.sp.sprite = ThemeModeController.GetSpriteStar(shapeIndex);
            star.sp.color = Color.white;

            // A star not on a block is drawn on the BoardFill layer instead of its default layer.
            if (!isStarOnBlock)
            {
                star.UpdateSortingLayerName("BoardFill");
                star.UpdateSortingOrder(1);
            }
        }
    }

    /// <summary>
    /// Returns three points: the tile position, a random control point offset by x in [-3, 2] and y
    /// in [-3, 3], and the target position.
    /// </summary>
    List<Vector3> CreatePath(Transform target){
        List<Vector3> path = new List<Vector3>();
        path.Add(transform.position);
        float randPathX = UnityEngine.Random.Range(-3f, 2f);
        float randPathY = UnityEngine.Random.Range(-3f, 3f);
        Vector3 c = new Vector3(transform.position.x + randPathX, transform.position.y + randPathY, transform.position.z);
        path.Add(c);
        path.Add(target.position);
        return path;
    }

    /// <summary>
    /// Samples a Bezier curve through the given control points. The count is points ×
    /// round(smoothness) − 1, plus one. For example, 3 points with smoothness 4 give curvedLength
    /// 11 and 12 samples at t = 0, 1/11, …, 1. Smoothness below 1 is raised to 1.
    /// </summary>
    public static Vector3[] MakeSmoothCurve(Vector3[] arrayToCurve, float smoothness)
    {
        List<Vector3> points;
        List<Vector3> curvedPoints;
        int pointsLength = 0;
        int curvedLength = 0;
 
        if(smoothness < 1.0f) smoothness = 1.0f;
 
        pointsLength = arrayToCurve.Length;
 
        curvedLength = (pointsLength * Mathf.RoundToInt(smoothness)) - 1;
        curvedPoints = new List<Vector3>(curvedLength);
 
        float t = 0.0f;
        for(int pointInTimeOnCurve = 0; pointInTimeOnCurve < curvedLength+1; pointInTimeOnCurve++){
            t = Mathf.InverseLerp(0, curvedLength, pointInTimeOnCurve);
 
            // A fresh copy is needed for every sample because the loop below overwrites the points
            // in place.
            points = new List<Vector3>(arrayToCurve);
 
            // Repeated linear interpolation between neighbours shrinks the active range by one
            // each pass, leaving the curve point for t in points[0].
            for(int j = pointsLength-1; j > 0; j--){
                for(int i= 0; i < j; i++){
                    points[i] = (1-t) * points[i] + t * points[i+1];
                }
            }           
            curvedPoints.Add(points[0]);
        }
 
        return(curvedPoints.ToArray());                                 
    }

    public void RemoveStar(bool isReset = false, float delay = 0f, int idx = 0)
    {
        // A tile without a star does nothing.
        if (star != null)
        {
            // Reset sends the star straight back to the pool hidden. Otherwise it is reparented to
            // the pool and animated toward the star target.
            if (isReset)
            {
                star.transform.SetParent(ObjectPooler.instance.transform);
                star.gameObject.SetActive(false);
                star.UpdateSortingLayerName("Block");
                star.UpdateSortingOrder(1);
            }
            else
            {
                star.UpdateSortingLayerName("Block");
                star.UpdateSortingOrder(1);
                star.transform.SetParent(ObjectPooler.instance.transform);

                Vector3 posTarget = GameController.instance.transformStar.position;

                float starMoveDistance = Vector2.Distance(GameController.instance.blockList.transform.position, posTarget);

                float starCurrentDistance = Vector2.Distance(star.transform.position, posTarget);

                // A point one unit beyond the tile on the side away from the target, with z set to
                // zero, passed to the move animation with the target.
                Vector3 posTargetLayer = transform.position + (transform.position - posTarget).normalized;
                posTargetLayer.z = 0;
                Utilities.Log(idx);
                // Travel time grows by 0.25 s per step of |idx|. For example, idx 2 or −2 both
                // give 1.5 s, so staggered stars arrive in order.
                float movingTime = 1f + idx * (0.25f);
                if (idx < 0)
                {
                    idx *= -1;
                    movingTime = 1f + idx * (0.25f);
                }

                Utilities.AnimateStarMoveTo(star.gameObject, posTarget, posTargetLayer, movingTime, delay + 0.2f, () =>
                {
                    star.ShowEffect(false);
                }, () =>
                {
                    if (star.gameObject.activeSelf) star.StartCoroutine(star.HidingStar());
                    if (GameController.instance != null)
                    {
                        GameController.instance.UpdateNumMagicHatText2();
                        Utilities.Log("GlobalServices.isSavingBattery:" + GlobalServices.isSavingBattery);
                        GameController.instance.PlayParticleStarHolder();
                    }
                    else if (GameControllerHex.instance != null)
                    {
                        GameControllerHex.instance.UpdateNumMagicHatText();
                    }
                });
            }
        }
    }

    /// <summary>
    /// The smile face and star follow the tile at one above its order, so they stay in front of it.
    /// </summary>
    public void UpdateSortingOrder(int order)
    {
        sp.sortingOrder = order;
        if (smileFace)
        {
            smileFace.sp.sortingOrder = sp.sortingOrder + 1;
        }
        if (star)
        {
            star.sp.sortingOrder = sp.sortingOrder + 1;
        }
    }

    /// <summary>
    /// Only the smile face follows the layer change; the star keeps its own layer.
    /// </summary>
    public void UpdateSortingLayerName(string layerName)
    {
        sp.sortingLayerName = layerName;
        if (smileFace)
        {
            smileFace.sp.sortingLayerName = sp.sortingLayerName;
        }
    }


    /// <summary>
    /// The smile face stops animating but stays visible.
    /// </summary>
    public void SetRemoved()
    {
        isRemoved = true;
        if (smileFace)
            smileFace.StopAnimate();
    }

    public void DecreaseBombCount()
    {
        // Removed tiles keep their count frozen.
        if (isRemoved)
            return;

        bombCount--;

        textBomb.text = bombCount.ToString();
        // Checking for exactly 3 means a bomb that starts at 5 turns red after two ticks. Three
        // more ticks reach 0, which ends the game.
        if (bombCount == 3)
        {
            textBomb.color = Color.red;
            GameObject bombWarning = bombObject.transform.Find("BombWarning").gameObject;
            bombWarning.SetActive(true);
        }
        else if (bombCount == 0)
        {
            // Game over is set before the explosion plays, so the state has already changed while
            // the board explodes.
            GameController.gameState = GameController.GameState.GameOver;
            GameObject bombWarning = bombObject.transform.Find("BombWarning").gameObject;
            bombWarning.GetComponent<Animator>().SetBool("isExploded", true);
            GameController.instance.board.GetComponent<Board>().Explode();
        }
    }

    void OnDestroy()
    {
        // Only tiles that got a bomb subscribed, and the call is skipped if the notification
        // center is already gone.
        if (isHaveBomb && NotificationCenter.DefaultCenter)
        {
            NotificationCenter.DefaultCenter.RemoveObserver(this, "DecreaseBombCount");
        }
    }

    public void UpdateSkinDots()
    {
        // Tiles without dots are skipped. Otherwise the first three dot children are recoloured
        // for the current theme.
        if (tileDots == null) return;
        for (int i = 0; i < 3; i++)
        {
            GameObject dot = tileDots.transform.GetChild(i).gameObject;
            if (dot != null)
            {
                UpdateSkinDot(dot);
            }
        }
    }

    void UpdateSkinDot(GameObject dot)
    {
        // Applies only when the CHANGE_SKIN flag is on: white in day mode, black otherwise.
        if (VersionConfig.CHANGE_SKIN)
        {
            dot.GetComponent<SpriteRenderer>().color = ThemeModeController.IsDayMode() ? Color.white : Color.black;
        }
    }

    public void AddDots(int numDots)
    {
        // Zero dots adds nothing and does not create the dot container.
        if (numDots == 0)
            return;

        // usingTile2 is fixed to true here, so the TileDots2 prefab is loaded and only one dot is
        // shown per count.
        bool usingTile2 = true;
        if (tileDots == null)
        {
            GameObject prefab = usingTile2 ? Resources.Load<GameObject>("Prefab/TileDots2") : Resources.Load<GameObject>("Prefab/TileDots");
            tileDots = GameObject.Instantiate<GameObject>(prefab);
            tileDots.transform.SetParent(gameObject.transform);
            tileDots.transform.localPosition = Vector3.zero;
            tileDots.transform.localScale = Vector3.one;
        }

        if (numDots > myNumDots)
        {
            myNumDots = numDots;
            // Hides children 0 through numDots−1, then shows only the last one. For example, going
            // from 1 to 2 dots hides child 0 and shows child 1.
            for (int i = 0; i < numDots; i++)
            {
                GameObject dot = tileDots.transform.GetChild(i).gameObject;
                dot.SetActive(false);

                if (usingTile2)
                {
                    if (i == myNumDots - 1)
                    {
                        dot.SetActive(true);
                    }
                }
                else
                {
                    UpdateSkinDot(dot);
                    dot.SetActive(true);
                }
            }

            if (!isRemoved)
            {
                // A quick bounce to 1.05 times the board's tile scale over 0.1 s, then back after
                // a 0.1 s delay.
                Vector3 def = Vector3.one * Board.tileScale;
                iTween.ScaleTo(gameObject, iTween.Hash("scale", def * 1.05f, "time", 0.1f));
                iTween.ScaleTo(gameObject, iTween.Hash("scale", def, "delay", 0.1f, "time", 0.1f));
            }
        }
    }

    public void RotateStar()
    {
        if (star)
        {
            star.RotateToDefault();
        }
    }

    public void RunHintEffect()
    {
        // The tile and its star start at 0.7 alpha, then fade to 0.3 and back every second,
        // looping until their tweens are killed.
        Color fadeColor = new Color(1, 1, 1, 0.7f);
        sp.color = fadeColor;
        sp.DOFade(0.3f, 1).SetLoops(-1, LoopType.Yoyo);
        if (star)
        {
            star.sp.color = fadeColor;
            star.sp.DOFade(0.3f, 1).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void SelfDestroy(float delay)
    {
        // Destroys the whole tile object, including its attached children, after the given delay
        // in seconds.
        Destroy(this.gameObject, delay);
    }
}
