/*
 * Runs one drag-and-drop tutorial step. A looping hand animation moves from the block to the
 * hand's local origin, and a single touch picks an object by raycast and drags it over a
 * TutorialBoard. Each move re-checks the placement against the board. On release, a valid drop
 * commits the tiles and hides the hand. If that fills the middle line, it shows praise, clears the
 * board and advances the TutorialController after 0.75 seconds; an invalid drop snaps the object
 * back.
 */
using UnityEngine;

public class TutorialStepController : MonoBehaviour {

    GameObject gameObjectToDrag;
    Vector3 offset;
    Vector3 v3Target;
    Vector3 touchWorldPos;
    Vector3 dragObjectOriginal;
    Vector3 dragOriginalPos;
    Vector3 v3touch;

    public TutorialBoard board;
    public TutorialBlock block1;
    public GameObject handPoint;

    public UnityEngine.UI.Text textMessage;

    // Use this for initialization
    void Start () {
        handPoint.transform.position = block1.transform.position;
        // The start is set in world space at the block, while the target is the hand's local zero,
        // repeated on a 1.8 second loop.
        iTween.MoveTo(handPoint, iTween.Hash("position", Vector3.zero,
            "isLocal", true, "time", 1.8f, "loopType", iTween.LoopType.loop));
    }
	
	// Update is called once per frame
	void Update () {
        // Frames with more than one touch are ignored, so at most one touch is handled per frame.
        if (Input.touches.Length > 1)
        {
            return;
        }
        foreach (Touch touch in Input.touches)
        {
            v3touch = touch.position;
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    TouchBegan();
                    break;

                case TouchPhase.Moved:
                    TouchMoved();
                    break;

                case TouchPhase.Ended:
                    TouchEnded();
                    break;
            }
        }
    }

    void TouchBegan()
    {
        touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y));
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(v3touch);

        if (Physics.Raycast(ray, out hit))
        {
            gameObjectToDrag = hit.collider.gameObject;
            dragOriginalPos = gameObjectToDrag.transform.position;
            BoxCollider boxCollider = gameObjectToDrag.GetComponent<BoxCollider>();
            // Lifts the dragged object by its collider height, for example 1.2 units for a height
            // of 1.2. The hit object needs a BoxCollider.
            deltaVector = new Vector3(0, boxCollider.size.y);
            dragObjectOriginal = gameObjectToDrag.transform.position;
            // Keeping the grab offset stops the object jumping so that its pivot sits under the
            // finger.
            offset = touchWorldPos - dragObjectOriginal;
        }
    }

    Vector3 deltaVector = new Vector3(0, 1f, 0);

    void TouchMoved()
    {
        if (gameObjectToDrag)
        {
            touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y));
            v3Target = (touchWorldPos - offset);
            gameObjectToDrag.transform.position = new Vector3(v3Target.x, v3Target.y) + deltaVector;
            // isValid keeps the result of the last move. A touch released without moving leaves it
            // false and snaps the object back.
            isValid = board.CheckBlockIsValid(gameObjectToDrag, false);
        }
    }
    bool isValid = false;
    void TouchEnded()
    {
        if (gameObjectToDrag)
        {
            if (isValid)
            {
                AudioManager.PlaySound(AudioManager.Instance().drop, 1f);
                board.SetSelectedBlock(gameObjectToDrag);
                handPoint.SetActive(false);
                bool isCleared = board.IsCleared();
                if(isCleared)
                {
                    textMessage.text = "Good job!";
                    board.ClearBoard();
                    // Invoke calls the method by name after 0.75 seconds, giving ClearBoard's
                    // half-second shrink time to play first.
                    Invoke("GoToNextStep", 0.75f);
                }
            }
            else
            {
                gameObjectToDrag.transform.position = dragOriginalPos;
            }
        }
        isValid = false;
        gameObjectToDrag = null;
    }

    public void GoToNextStep()
    {
        // Needs a scene object named Controller that carries a TutorialController.
        GameObject controllerObj = GameObject.Find("Controller");
        TutorialController controller = controllerObj.GetComponent<TutorialController>();
        controller.GoToNextStep();
    }
}
