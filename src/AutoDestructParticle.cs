/*
 * Each time the object is enabled, waits until its particle system has finished, then either
 * destroys the object or just deactivates it so it can be enabled and played again.
 */
using System.Collections;
using UnityEngine;

public class AutoDestructParticle : MonoBehaviour
{
    private ParticleSystem particle;
    public bool canDestroy = false;

    void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }

    public void OnEnable()
    {
        StartCoroutine(WaitForParticleEnded());
    }

    private IEnumerator WaitForParticleEnded()
    {
        yield return new WaitUntil(() => { return !particle.IsAlive(); });
        if (canDestroy)
        {
            Destroy(gameObject);
        }
        else
        {
            particle.gameObject.SetActive(false);
        }
    }
}
