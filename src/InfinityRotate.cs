/*
 * Spins the object endlessly with DOTween, choosing once at Start between a steady spin and random
 * turns in random directions; each tween's OnComplete restarts the same method.
 */
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class InfinityRotate : MonoBehaviour
{
    public bool canRotateReverse = false;
    static Vector3 rotateDirection = Vector3.back;
    private int direction = 1;
    // Start is called before the first frame update
    void Start()
    {
        if (canRotateReverse)
        {
            RotateWithReverse();
        }
        else
        {
            RotateInfinity();  
        }
    }

    public void RotateInfinity()
    {
        // Targets 1440 degrees around the back axis over 6 seconds.
        transform.transform.DORotate(rotateDirection * 360 * 4, 6, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutQuad)
            .SetDelay(0f)
            .OnComplete(RotateInfinity);
    }
    
    public void RotateWithReverse()
    {
        direction = RandomSign();
        // Integer Range excludes its max, so this adds 90–419 degrees times 1–4; e.g. 200 and 3
        // add 600 degrees.
        transform.transform.DORotate(direction * rotateDirection * UnityEngine.Random.Range(90, 420)*UnityEngine.Random.Range(1,5), 1.5f, RotateMode.WorldAxisAdd)
            .SetEase(Ease.InOutQuad)
            .SetDelay(0f)
            .OnComplete(RotateWithReverse);
    }

    public int RandomSign()
    {
        int randomNumber = UnityEngine.Random.Range(0, 2);
        return randomNumber == 0 ? -1 : 1;
    }
}
