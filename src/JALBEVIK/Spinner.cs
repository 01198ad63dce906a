/*
 * Drives a prize wheel through a fixed sequence of iTween rotations. StartSpin picks a random
 * index and resolves the Piece it maps to. After a one-second wait, StartStep runs an accelerating
 * spin whose completion calls RotateInfinityStep, which loops the wheel until StopStep decelerates
 * it toward the chosen slot and CallBackAfterSpin raises OnSpinComplete. spinStep carries the
 * phase between these calls: 1 during the opening spin, 2 while looping, and 0 once stopping has
 * begun. A stop request during the opening spin is remembered in isStopPressed and honoured
 * shortly after the loop starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JALBEVIK
{
    public class Spinner : MonoBehaviour
    {
        [HideInInspector]
        public float reducer;
        [HideInInspector]
        public float multiplier;
        [HideInInspector]
        public float time;
        [HideInInspector]
        public bool round1;
        [HideInInspector]
        public bool isRotating;
        [HideInInspector]
        public bool isButtonStopPressed;
        [HideInInspector]
        public bool isWaitForStopSpinner;
        [HideInInspector]
        public Piece resultPiece;

        [SerializeField] private Button btnStart;
        [SerializeField] private Button btnStop;
        [SerializeField] private Button btnWatchAds;
        [SerializeField] private Button btnNoThanks;
        [SerializeField] private Sprite sprite1Star;
        [SerializeField] private Sprite sprite2Stars;
        [SerializeField] private Sprite sprite3Stars;

        private Transform _transform;

        public UnityEvent OnSpinComplete;
        public UnityEvent OnSpinStart;
        public UnityEvent OnSpinRotateInfinity;
        public UnityEvent OnStopSpin;
        /// <summary>
        /// Bounds of the random reducer drawn in Awake.
        /// </summary>
        private const float minValue = 0.4f;
        private const float maxValue = 0.9f;
        private const float maxMultiplier = 12;
        /// <summary>
        /// Seconds before the end of the opening spin at which the stop button becomes usable.
        /// </summary>
        private const float timeCanStopAfterSpin = 2f;
        private const int numOfRotate = 6; 
        /// <summary>
        /// Negates every rotation amount so the wheel always turns the same way.
        /// </summary>
        private const int direction = -1;
        /// <summary>
        /// Scales rotateSpeed in StartStep.
        /// </summary>
        private const float speed = 0.22f;
        private int randomPieceIdx;
        private static Vector3 angle = new Vector3(0, 0, 360);
        private float rotateSpeed;
        /// <summary>
        /// Set when stop is requested while spinStep is 1 and consumed by RotateInfinityStep.
        /// </summary>
        public bool isStopPressed = false;
        public int spinStep = 0;

        /// <summary>
        /// Draws reducer between 0.4 and 0.9 and fills every child Piece before any spin can start.
        /// </summary>
        private void Awake()
        {
            _transform = GetComponent<Transform>();
            reducer = Random.Range(minValue, maxValue);
            multiplier = 0;
            LoadSpinnerData();
            isRotating = false;
        }

        // Start is called before the first frame update
        void Start()
        {
            
        }

        public IEnumerator StartSpin()
        {
            isRotating = true;
            // The integer overload of Range excludes its upper bound, so the index is 0 to 6.
            randomPieceIdx = UnityEngine.Random.Range(0, 7);
            resultPiece = null;
            List<int> listData = GetSpinnerDataFromFirebase();
            listData.Reverse();
            Debug.Log(randomPieceIdx + " " + listData[randomPieceIdx]);
            // Index 0 maps to child 0 and any other index k to child 8 - k; for example, k = 2
            // selects child 6.
            if (randomPieceIdx == 0)
            {
                resultPiece = transform.GetChild(randomPieceIdx).GetComponent<Piece>();
            }
            else
            {
                resultPiece = transform.GetChild(8 - randomPieceIdx).GetComponent<Piece>();
            }

            Debug.Log("Result Piece: " +resultPiece.value);
            yield return new WaitForSeconds(1);
            OnSpinStart.Invoke();
            StartStep();
        }

        public void StartStep()
        {
            // Three full turns plus 45 degrees per index; for index 2 this is 1170 degrees, which
            // RotateBy receives as 3.25 turns because its amount is measured in whole rotations.
            float totalAngle = 1080 + 45 * randomPieceIdx;
            CanvasSpinWheel.instance.PlayLoopSpinning(1.5f);
            rotateSpeed = totalAngle * speed;
            iTween.EaseType easeType = iTween.EaseType.easeInQuad;
            var hash = iTween.Hash("amount", new Vector3(0, 0, (totalAngle * direction) / 360f),
                "time", 8/(1.76f),
                "easetype", easeType,
                "oncomplete", "RotateInfinityStep",
                "oncompletetarget", this.gameObject);
            iTween.RotateBy(this.gameObject, hash);
            // The opening tween lasts 8 / 1.76, about 4.55 s, so the stop button is enabled
            // roughly 2.55 s in, two seconds before the loop begins.
            StartCoroutine(Utilities.CallBlockCodeAfterWaitForSeconds(8 / 1.76f - timeCanStopAfterSpin, () =>
             {
                 CanvasSpinWheel.instance.SetButtonStopActive(true);
                 var btnStop = CanvasSpinWheel.instance.GetButtonStop();
                 if (btnStop != null)
                 {
                     btnStop.interactable = true;
                 }
             }));
            // Marks the opening phase so StopStep defers the request instead of interrupting this
            // tween.
            spinStep++;
        }

        /// <summary>
        /// Runs as the opening tween's oncomplete; moves spinStep to 2 and loops three turns every
        /// 1 / 0.44, about 2.27 s, at constant speed.
        /// </summary>
        public void RotateInfinityStep()
        {
            spinStep++;
            Debug.Log("RotateInfinityStep");
            OnSpinRotateInfinity.Invoke();
            var beforeAmount = 3 * 360f;
            var percentageAmount = (45f / speed * randomPieceIdx) / (beforeAmount + 45 * randomPieceIdx);
            var hash = iTween.Hash("amount", new Vector3(0, 0, (beforeAmount * direction) / 360f),
                    "time", 1f/0.44f,
                    "looptype", iTween.LoopType.loop,
                    "easetype", iTween.EaseType.linear,
                    "oncompletetarget", this.gameObject);
            iTween.RotateBy(this.gameObject, hash);
            // A stop requested during the opening spin is acted on 0.2 s into the loop.
            StartCoroutine(Utilities.CallBlockCodeAfterWaitForSeconds(0.2f, () =>
            {
                if (isStopPressed)
                {
                    StopStep();
                    isStopPressed = false;
                }
            }));
        }

        public void StopStep()
        {
            // Still in the opening spin, so the request is only recorded.
            if (spinStep == 1)
            {
                isStopPressed = true;
                return;
            }
            if (spinStep >= 2)
            {
                iTween.Stop(this.gameObject);
                float angleZ = transform.localEulerAngles.z;
                // Three turns plus the current angle plus 45 degrees per index, less half of a
                // 45-degree slot; with angleZ 90 and index 2 this is 1080 + 90 + 90 - 22.5 =
                // 1237.5 degrees, about 3.44 turns.
                var totalAngle = 3f * 360f + angleZ + (45f * randomPieceIdx) - 22.5f;
                Debug.Log(angleZ);
                Debug.Log(angleZ);
                iTween.EaseType easeType = iTween.EaseType.easeOutQuad;
                // Ranges from 0.9 / 0.22, about 4.09 s, at angle 0 up to 1.05 / 0.22, about 4.77
                // s, near 360; the LED animation and the sound fade reuse this duration.
                var time = (0.9f + (0.15f * angleZ / 360f)) * 1 / 0.22f;
                var hash = iTween.Hash("amount", new Vector3(0, 0, (totalAngle * direction) / 360f),
                    "time", time,
                    "easetype", easeType,
                    "oncomplete", "CallBackAfterSpin",
                    "oncompletetarget", this.gameObject);
                CanvasSpinWheel.instance.coroutineLedLightStopSpin = CanvasSpinWheel.instance.StartCoroutine(CanvasSpinWheel.instance.AnimationLedWhenStopSpin(time));
                iTween.RotateBy(this.gameObject, hash);
                // Resets the phase so that further StopStep calls do nothing until another
                // StartStep.
                spinStep = 0;
                Debug.Log("StarFAdeOut");
                CanvasSpinWheel.instance.FadeOutSoundLoopSpinning(time * 0.3f, time * 0.7f);
            }
        }

        

        public void CallBackAfterSpin()
        {
            Debug.Log("CallBackAfterSpin");
            isRotating = false;
            OnSpinComplete.Invoke();
        }

        //Test data
        public virtual List<int> GetSpinnerDataFromFirebase()
        {
            // Nine values; LoadSpinnerData reads one per child, so the wheel must have at most
            // nine children.
            List<int> listData = new List<int>() { 15, 5, 50, 20, 25, 5, 35, 10, 15 };
            return listData;
        }

        public virtual void ButtonReset()
        {
            OnSpinStart.Invoke();
        }

        public virtual void ButtonStop()
        {
            OnStopSpin.Invoke();
            StopStep();
        }

        public virtual void Stop()
        {
           
        }


        public virtual void LoadSpinnerData()
        {
            var listRandom = GetSpinnerDataFromFirebase();
            for (int i = 0; i < transform.childCount; i++)
            {
                var piece = transform.GetChild(i).GetComponent<Piece>();
                // A value of -1 marks a lost-turn segment, which gets no sprite.
                if (listRandom[i] == -1)
                    piece.SetValue(listRandom[i], null, true);
                else
                    piece.SetValue(listRandom[i], GetSpriteStar(listRandom[i]));
            }
        }


        /// <summary>
        /// Values 1 to 10 give one star and 11 to 34 give two; everything else gets three,
        /// including 35 and above and anything of 0 or less. For example, 25 yields two stars.
        /// </summary>
        private Sprite GetSpriteStar(int value)
        {
            if (value > 0 && value <= 10)
                return sprite1Star;
            else
                if (value > 10 && value < 35)
                return sprite2Stars;
            else
                return sprite3Stars;
        }
    }
}
