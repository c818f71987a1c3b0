/*
 * Makes a scene object clickable during exploration. Hovering swaps in a hand cursor scaled to the
 * screen and turns off click-to-walk, so the click isn't also taken as a walk. Releasing the click
 * runs the click event and can send the player, through click_to_move, to a stand point. On
 * arrival, click_to_move calls Interact, which runs the arrival event and opens the configured
 * dialogue.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Interactable : MonoBehaviour
{
    /// <summary>
    /// Index into ReadInDialogues; -1 opens no dialogue.
    /// </summary>
    public int DialogueIndex = -1;
    public bool addInventory;

    /// <summary>
    /// Scene event ids; only values above 0 are run.
    /// </summary>
    public int EventOnClick;
    public int EventOnReachLocation;
    public bool WalkToLocation = true;
    /// <summary>
    /// When true, StandLocation is an offset from this object's position; otherwise it is a world
    /// position.
    /// </summary>
    public bool RelativeStandLocation = true;
    public Vector2 StandLocation;

    
    Texture2D handCursor;
    Texture2D originalHandCursorTex;

    // Use this for initialization
    void Start()
    {
        originalHandCursorTex = (Texture2D)Resources.Load("Sprites/Icons/hand");
        handCursor = originalHandCursorTex;
    }
    
    bool walkInProgress = false;

    private void OnMouseEnter() {
        // No hover effect over UI or while walking is already disabled.
        if (EventSystem.current.IsPointerOverGameObject() ||  !click_to_move.Instance.GetEnableWalk())
        {
            return;
        } else {
            // Hotspot at the texture centre.
            Cursor.SetCursor(handCursor, new Vector2(handCursor.width/2, handCursor.height/2), CursorMode.ForceSoftware);
            click_to_move.Instance.SetEnableWalk(false);
         }
    }

    private void OnMouseExit()
    { 
        
        // Always restores the default cursor and walking, even if OnMouseEnter returned early.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        click_to_move.Instance.SetEnableWalk(true);
    }

    private void OnMouseUp()
    {
        // Clicks are ignored over UI or while a dialogue is open.
        if (EventSystem.current.IsPointerOverGameObject() || handleDialogue.Instance.Visible)
        {
            return;
        }
        
        if(EventOnClick > 0) {
            SceneEvents.Instance.RunEvents(EventOnClick);
        }

        if (WalkToLocation)
        {
            if (RelativeStandLocation)
            {
                click_to_move.Instance.setNewDestination(StandLocation + (Vector2)transform.position, this);
            } else
            {
                click_to_move.Instance.setNewDestination(StandLocation, this);
            } 
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps the cursor at 6.3 % of screen width; at 1280 px that is 80.64, rounded to 81. Only
        // resized copies are destroyed, never the loaded original.
        if(handCursor.width != Mathf.Round(Screen.width * 0.063f)) {
            int cursorSize = (int)Mathf.Round(Screen.width * 0.063f);
            if (handCursor != originalHandCursorTex) { Destroy(handCursor); }
            handCursor = new Texture2D(cursorSize, cursorSize, TextureFormat.RGBA32, false);
            VacuumShaders.TextureExtensions.TextureResizePro.ResizePro(originalHandCursorTex, cursorSize, cursorSize, ref handCursor);
        }
    }

    /// <summary>
    /// Called by click_to_move when the player reaches the stand point.
    /// </summary>
    public void Interact()
    {
        if(EventOnReachLocation > 0) {
            SceneEvents.Instance.RunEvents(EventOnReachLocation);
        }

        if(DialogueIndex > -1) {
        DialogueSpeech d = ReadInDialogues.Instance.atIndex(DialogueIndex);
        handleDialogue.Instance.setDialogue(d);
        }
    }
}
