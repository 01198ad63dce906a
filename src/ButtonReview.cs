/*
 * While the button is held, it turns transparent and moves onto the game-over canvas, and the main
 * panel is hidden; releasing it restores the panel and moves the button back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonReview : EventTrigger
{
    private Button button;

    // Start is called before the first frame update
    void Start()
    {
        button = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void OnPointerDown(PointerEventData data)
    {
        Utilities.Log("OnPointerDown called.");
        button.image.color = Color.clear;
        // Reparenting comes before hiding the panel, since a child of an inactive panel would
        // vanish with it.
        this.transform.SetParent(CanvasGameOver.instance.transform);
        CanvasGameOver.instance.panelMain.SetActive(false);
    }

    public override void OnPointerUp(PointerEventData data)
    {
        Utilities.Log("OnPointerUp called.");
        button.image.color = Color.white;
        CanvasGameOver.instance.panelMain.SetActive(true);
        this.transform.SetParent(CanvasGameOver.instance.panelMain.transform);
    }
}
