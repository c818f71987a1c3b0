/*
 * Drives the player's walking. A mouse release, or a target passed in through setNewDestination,
 * asks the "bg" object's PolyNav2D for a path. The path arrives in the StartNewPath callback, and
 * Update then moves the feet point from waypoint to waypoint, flips the sprite to face the
 * direction of travel and calls the Interactable waiting at the end. Start publishes the singleton
 * Instance that Interactable uses to turn walking off and on and to send the player to stand
 * points.
 */
using UnityEngine;
using PolyNav;
using UnityEngine.EventSystems;

public class click_to_move : MonoBehaviour
{
    private bool clicked;
    public bool ShowDebugPath;
    public Shader DebugLineShader;

    /// <summary>
    /// Movement is measured at the feet point, transform position plus FootOffset, not at the
    /// transform itself.
    /// </summary>
    public float WalkSpeed;       // Speed we'll be moving towards our destination
    public float CloseEnough;     // How close we need to be to be considered "at destination"
    public Vector2 FootOffset;    // So we're moving to the feet of the character we're controlling

    Vector2 destination;          // Internal movement destination
    Vector2 externalDestination;

    Animator anim;

    bool destinationReached = true;
    public bool DestinationReached() {
        return destinationReached;
    }

    bool walkingEnabled;
    public void SetEnableWalk(bool enable) {
        walkingEnabled = enable;
    }
    public bool GetEnableWalk() {
        return walkingEnabled;
    }

    /// <summary>
    /// Set by setNewDestination and cleared only when a non-null path arrives. While it stays set,
    /// Update asks for a path again every frame.
    /// </summary>
    private bool startNewDest = false;
    Interactable interactableAtDestination = null;
    /// <summary>
    /// Starts at 1, so waypoint 0 of a path is never used as a destination.
    /// </summary>
    int vectorIndex;
    Vector2[] vList;

    public void setNewDestination(Vector2 newDest, Interactable what) {
        interactableAtDestination = what;
        startNewDest = true;
        externalDestination = newDest;
    }

    public static click_to_move Instance;

    // Use this for initialization
    void Start()
    {
        Instance = this;
        walkingEnabled = true;

        // Start us in the 'reached destination' state
        destination = (Vector2)transform.position + FootOffset;

        // Get reference to animator
        anim = GetComponent<Animator>();
        destinationReached = true;
        anim.SetBool("moving", false);
        vectorIndex = 1;
    }

    // Update is called once per frame
    void Update()
    {
        // A press counts only off UI, with walking enabled and no dialogue showing; the path is
        // requested on release.
        if(Input.GetMouseButtonDown(0) && 
            !EventSystem.current.IsPointerOverGameObject() && 
            walkingEnabled &&
            !handleDialogue.Instance.Visible)
        {
            clicked = true;
        }
        
        // Evaluates as (release and clicked) or startNewDest, so a queued external target is
        // processed without any mouse input.
        if (Input.GetMouseButtonUp(0) && clicked || startNewDest)
        {
            clicked = false;

            if(!startNewDest) {
                // A plain click drops any pending Interactable, so walking elsewhere doesn't
                // trigger it.
                GameObject.Find("bg").GetComponent<PolyNav2D>().FindPath((Vector2)transform.position + FootOffset, (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition), StartNewPath);
                vectorIndex = 1;
                interactableAtDestination = null;
            } else {
                GameObject.Find("bg").GetComponent<PolyNav2D>().FindPath((Vector2)transform.position + FootOffset, externalDestination, StartNewPath);
                vectorIndex = 1;
            }
        }

        // Facing changes only when the destination differs in x; equal x keeps the last direction.
        if(destination.x < transform.position.x + FootOffset.x) {
            anim.SetBool("walkLeft", true);
        } else if(destination.x > transform.position.x + FootOffset.x) {
            anim.SetBool("walkLeft", false);
        }

        var isFacingLeft = GetComponent<SpriteRenderer>().flipX;
        if(anim.GetBool("walkLeft") && !isFacingLeft) {
            GetComponent<SpriteRenderer>().flipX = true;
        } else if(!anim.GetBool("walkLeft") && isFacingLeft) {
            GetComponent<SpriteRenderer>().flipX = false;
        }

        // Check if we have reached our destination yet
        if (Vector2.Distance((Vector2)transform.position + FootOffset, destination) < CloseEnough && anim.GetBool("moving"))
        {
            // Once the last waypoint is reached, walking stops and the Interactable is called.
            // With 3 points, reaching index 1 moves on to index 2, and reaching 2 (2 >= 3 - 1)
            // finishes the walk.
            if (vectorIndex >= vList.Length - 1)
            {
                // If we have then set our destination to where we are 
                // (so we won't move, or possibly try to align precisely if there are fractional differences )
                destination = (Vector2)transform.position + FootOffset;
                destinationReached = true;

                if (interactableAtDestination != null)
                {
                    interactableAtDestination.Interact();
                }

                anim.SetBool("moving", false);
                vectorIndex = 1;
                vList = null;
            }
            else
            {
                vectorIndex++;
                destination = vList[vectorIndex];
            }
        } else {
            // Move towards our destination
            transform.position = Vector2.MoveTowards((Vector2)transform.position + FootOffset, destination, WalkSpeed * Time.deltaTime) - FootOffset;
        }
        
    }


    /// <summary>
    /// Path callback. A null path stops the walk and leaves startNewDest as it was.
    /// </summary>
    private void StartNewPath(Vector2[] vectorList) {
        vList = vectorList;
        if(vList == null) {
            anim.SetBool("moving", false);
            return;
        }
        startNewDest = false;
        destinationReached = false;
        anim.SetBool("moving", true);
        // A path no longer than vectorIndex leaves the previous destination in place.
        if(vList.Length > vectorIndex) {
            destination = vList[vectorIndex];
        }

        // Debug segments are drawn in red and last 1 second.
        if (ShowDebugPath && DebugLineShader)
        {
            for (int i = 1; i < vList.Length; i++)
            {
                DrawLine(vList[i - 1], vList[i], Color.red, 1);
            }
        }

    }

    /// <summary>
    /// Creates a temporary LineRenderer object with its own material; both are destroyed after
    /// duration seconds.
    /// </summary>
    private void DrawLine(Vector2 start, Vector2 end, Color color, float duration = 0.2f)
    {

        var lineObject = new GameObject()
        {
            transform = { position = start }
        };
        lineObject.AddComponent<LineRenderer>();
        var lineRenderer = lineObject.GetComponent<LineRenderer>();
        var lineMaterial = new Material(DebugLineShader);
        lineRenderer.material = lineMaterial;
        lineRenderer.startColor = color;
        lineRenderer.endColor = color;
        lineRenderer.startWidth = 0.1f;
        lineRenderer.endWidth = 0.1f;
        lineRenderer.SetPosition(0, start);
        lineRenderer.SetPosition(1, end);
        Destroy(lineObject, duration);
        Destroy(lineMaterial, duration);
    }

}
