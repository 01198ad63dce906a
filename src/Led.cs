/*
 * Shows an on or off sprite and records the state in isOn; Awake caches the SpriteRenderer that
 * TurnOn and TurnOff use.
 */
using UnityEngine;

public class Led : MonoBehaviour
{
    [HideInInspector] public SpriteRenderer spriteRenderer;
    public Sprite spriteOn;
    public Sprite spriteOff;
    public bool isOn;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }


    public void TurnOn()
    {
        isOn = true;
        spriteRenderer.sprite = spriteOn;
    }

    public void TurnOff()
    {
        isOn = false;
        spriteRenderer.sprite = spriteOff;
    }
}
