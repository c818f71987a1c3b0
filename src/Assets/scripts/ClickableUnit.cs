/*
 * Builds and maintains a floating info box on the Canvas for one combat unit and keeps it in step
 * with the unit's CharacterClass. Start spawns the box from a prefab and caches its labels. Each
 * frame, Update moves the box to the unit's screen position and decides whether to show it, based
 * on hover, forced display, targeting, a running effect and the health bar animation. Update also
 * refreshes health and status when body points change, pulses the selection flash, and fades the
 * child "glow" sprite through each effect animation. The static fields publish which unit is under
 * the mouse, and the one-time setup in Update waits until character is assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class ClickableUnit : MonoBehaviour
{
    Texture2D handCursor;
    public bool isSelected = false;
    public bool isHighlighted = false;
    public Material spriteMaterial;
    public cakeslice.Outline outline;
    public CharacterClass character;
    public Animator EffectAnim;

    /// <summary>
    /// Peak value written to the shader's _FlashAmount; the flash ramps between 0 and this value.
    /// </summary>
    public float maxFlash = 0.5f;
    /// <summary>
    /// Seconds for one ramp, 0 to maxFlash or back; a full pulse therefore takes twice this.
    /// </summary>
    public float blinkCycle = 0.65f;

    /// <summary>
    /// Static, so one value gates the target outline for every unit at once.
    /// </summary>
    public static bool acceptingUserInput = false;
    /// <summary>
    /// True while the flash is rising toward maxFlash, false while it falls toward 0.
    /// </summary>
    private bool lightToDark = true;

    /// <summary>
    /// When set, Update keeps the box open even with no hover, targeting or effect.
    /// </summary>
    public bool ForceShowUnitBox;
    /// <summary>
    /// Body points last shown; Update refreshes health and status only when character.BodyPoints
    /// differs from this.
    /// </summary>
    int oldBP = 0;

    bool initDone = false;
    /// <summary>
    /// Set while WaitToEndAnimation is pending, so the end-of-effect branch in Update starts only
    /// one wait.
    /// </summary>
    bool currentlyWaiting = false;

    /// <summary>
    /// Goes false while the health bar animates and stays false for 0.75 s after it stops.
    /// Meanwhile Update won't hide the box, so the change stays visible.
    /// </summary>
    public bool FinishedAnimatingHealthBar = true;
    /// <summary>
    /// Whether the glow animator was last seen in state base.effect_none; Update uses it to detect
    /// an effect starting and ending.
    /// </summary>
    bool previouslyNoAnimation = true;
    /// <summary>
    /// Copied into CurrentlyHighlightedIndex on hover; -1 means no slot.
    /// </summary>
    public int IndexInParty = -1;

    // Use this for initialization
    void Start()
    {
        handCursor = (Texture2D)Resources.Load("Sprites/Icons/hand");
        outline = gameObject.GetComponent<cakeslice.Outline>();


        // World position goes to viewport space (0..1 on each axis), then is scaled by canvas size
        // and scale. For example, x 0.5 on an 800-wide canvas at scale 1 gives 400.
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(gameObject.transform.position);
        RectTransform CanvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();
        Vector2 proportionalPosition = new Vector2(viewportPosition.x * CanvasRect.rect.width * CanvasRect.localScale.x, viewportPosition.y * CanvasRect.rect.height * CanvasRect.localScale.y);

        var unitBoxPrefab = Resources.Load("combat_UnitBox") as GameObject;
        // Parented to the Canvas rather than the unit, so Update must reposition it every frame.
        this.unitBox = Instantiate(unitBoxPrefab, proportionalPosition, Quaternion.identity, GameObject.Find("Canvas").transform);
        this.unitBox.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        this.unitBox.SetActive(false);

        lbl_health = this.unitBox.transform.Find("lbl_health").GetComponent<ProgressBarPro>();
        // Off so the first SetValue in Update snaps the bar to the starting health; it is turned
        // back on once setup is done.
        lbl_health.animateBar = false;
        lbl_name = this.unitBox.transform.Find("lbl_name").GetComponent<TMP_Text>();
        lbl_results = this.unitBox.transform.Find("lbl_results").GetComponent<TMP_Text>();
        box_status = this.unitBox.transform.Find("box_status").gameObject;
        lbl_status = box_status.transform.Find("lbl_status").gameObject.GetComponent<TMP_Text>();

        lbl_results.text = "";
        box_status.SetActive(true);

    }

    /// <summary>
    /// Started by Update once the bar stops animating; after the delay it lets the box hide again.
    /// </summary>
    IEnumerator WaitToFinishHealthBar(float w) {
        yield return new WaitForSeconds(w);
        FinishedAnimatingHealthBar = true;
    }

    /// <summary>
    /// After the delay, clears the character's effect and the waiting flag, which lets Update hide
    /// the box and detect the next effect.
    /// </summary>
    IEnumerator WaitToEndAnimation(float w)
    {
        yield return new WaitForSeconds(w);
        character.AnimatingEffect = SpecialEffect.None;
        currentlyWaiting = false;
    }

    /// <summary>
    /// Shared by all units: the GameObject name and party index of the unit under the mouse, or ""
    /// and -1 when none.
    /// </summary>
    public static string CurrentlyHighlightedUID = "";
    public static int CurrentlyHighlightedIndex = -1;

    GameObject unitBox;

    /// <summary>
    /// Unity mouse callback, which needs a collider on this object; hovering always opens the box.
    /// </summary>
    private void OnMouseEnter()
    {
        isHighlighted = true;
        CurrentlyHighlightedUID = this.gameObject.name;
        CurrentlyHighlightedIndex = IndexInParty;
        unitBox.SetActive(true);

    }
    private void OnMouseExit()
    {
        isHighlighted = false;
        CurrentlyHighlightedUID = "";
        CurrentlyHighlightedIndex = -1;
        // A forced box stays open after the mouse leaves.
        if (!ForceShowUnitBox)
        {
            unitBox.SetActive(false);
        }
    }

    private void OnMouseUp()
    {
        
    }



    public ProgressBarPro lbl_health;
    TMP_Text lbl_name;
    TMP_Text lbl_results;

    GameObject box_status;
    TMP_Text lbl_status;

    public void setResultText(string t) {
        lbl_results.text = t;
    }

    /// <summary>
    /// Writes TMP rich text into the status label. Allies always show body points; enemies show
    /// them only when CanBeAnalyzed. The maximum is Might's max plus BodyPointsTemporaryIncrease,
    /// so 7 points with max 10 and a temporary 2 reads "bp: 7/12".
    /// </summary>
    public void UpdateStatusText()
    {
        string output = "";

        if(!character.IsEnemy || character.CanBeAnalyzed) {
            output += "<B>bp: " + character.BodyPoints + "/" + (character.Might.Value.Max() + character.BodyPointsTemporaryIncrease).ToString() + "</b>\n";

            if(character.CanBeAnalyzed) {
                // Average soak combines Might with Soak; average damage adds Might only in melee,
                // while ranged uses the weapon's damage alone.
                var medSoak = character.Might.Value.Add(character.Soak.Value);
                output += "<b>average soak: " + medSoak.Avg() + "</b>\n";
                output += "<b>average dmg: ";
                if(character.CurrentRange == Range.Melee) {
                    var medDmg = character.Might.Value.Add(character.EquippedWeaponMelee.Damage);
                    output += medDmg.Avg() + "</b>\n";
                } else {
                    output += character.EquippedWeaponRange.Damage.Avg() + "</b>\n";
                }
                
            }
            
        }

        output += "<b>status:</b> ";
        // Active specials are listed only while the unit is alive; at 0 or fewer body points the
        // status reads "dead" even if specials remain.
        if(character.AffectedBySpecials.Exists(delegate (SpecialClass sp) { return sp.currentDurationRemaining > 0; }) && character.BodyPoints > 0) {
            foreach(var special in character.AffectedBySpecials) {
                if(special.currentDurationRemaining > 0) {
                    output += "\n    " + special.Name.ToLower() + " <sprite name=wait> " + special.currentDurationRemaining;
                }
            }
        } else if(character.BodyPoints > 0) {
            output += "normal";
        } else {
            output += "dead";
        }

        lbl_status.text = output;

    }

    // Update is called once per frame
    void Update()
    {
        // lbl_results is assigned in Start, so this skips any frame before Start has run.
        if (lbl_results == null) {
            return;
        }

        // Marks the bar busy as soon as it animates; once it stops, the coroutine restores the
        // flag after 0.75 s.
        if (lbl_health.IsAnimating() && FinishedAnimatingHealthBar) {
            FinishedAnimatingHealthBar = false;
        } else if(!lbl_health.IsAnimating() && !FinishedAnimatingHealthBar) {
            StartCoroutine(WaitToFinishHealthBar(0.75f));
        }

        // The outline is drawn only when the unit is targeted, its box is visible and user input
        // is accepted; eraseRenderer true hides it.
        if (character.IsBeingTargeted && unitBox.activeInHierarchy && acceptingUserInput)
        {
            outline.eraseRenderer = false;
        } else
        {
            outline.eraseRenderer = true;
        }

        // Any of forced display, a running effect or targeting shows the box. Hiding requires all
        // of them to be off, plus a finished health bar and no hover; in any other case the box
        // keeps its current state.
        if(ForceShowUnitBox || character.AnimatingEffect != SpecialEffect.None || character.IsBeingTargeted) {
            if(!unitBox.activeInHierarchy) {
                unitBox.SetActive(true);
            }
        } else if (!ForceShowUnitBox && character.AnimatingEffect == SpecialEffect.None && FinishedAnimatingHealthBar && !character.IsBeingTargeted && unitBox.activeInHierarchy && !isHighlighted)
        {
            unitBox.SetActive(false);
            
        }

        // Ping-pong on _FlashAmount, only for materials using Sprites/FlashShader. With maxFlash
        // 0.5 and blinkCycle 0.65, it rises about 0.77 per second, hits 0.5 after 0.65 s, then
        // falls back to 0 over the next 0.65 s.
        if (isSelected && lightToDark && spriteMaterial.shader.name.Equals("Sprites/FlashShader"))
        {

            float current = spriteMaterial.GetFloat("_FlashAmount");

            current += (Time.deltaTime / blinkCycle) * maxFlash;
            if (current >= maxFlash)
            {
                current = maxFlash;
                lightToDark = false;
            }
            spriteMaterial.SetFloat("_FlashAmount", current);

        }
        else if (isSelected && !lightToDark && spriteMaterial.shader.name.Equals("Sprites/FlashShader"))
        {

            float current = spriteMaterial.GetFloat("_FlashAmount");

            current -= (Time.deltaTime / blinkCycle) * maxFlash;
            if (current <= 0)
            {
                current = 0;
                lightToDark = true;
            }
            spriteMaterial.SetFloat("_FlashAmount", current);

        }

        // One-time setup once character is set. Mathf.Min caps the bar at full, so 15 body points
        // against a maximum of 12 shows 1 rather than 1.25.
        if (!initDone && character != null)
        {
            initDone = true;
            oldBP = character.BodyPoints;
            lbl_name.text = character.Name;
            lbl_health.SetValue(Mathf.Min(1, (float)character.BodyPoints / (character.Might.Max() + character.BodyPointsTemporaryIncrease)));
            UpdateStatusText();
            EffectAnim = gameObject.transform.Find("glow").GetComponent<Animator>();

            // Later health changes animate, which drives the FinishedAnimatingHealthBar logic.
            lbl_health.animateBar = true;

        }

        // Runs only on a change in body points, so status text isn't rebuilt every frame.
        if (initDone && character != null &&  oldBP != character.BodyPoints)
        {
            lbl_health.SetValue(Mathf.Min(1, (float)character.BodyPoints / (character.Might.Max() + character.BodyPointsTemporaryIncrease)));
            UpdateStatusText();
            oldBP = character.BodyPoints;
        }

        {
            // Same projection as in Start, repeated so the box follows the unit and the camera.
            Vector2 viewportPosition = Camera.main.WorldToViewportPoint(gameObject.transform.position);
            RectTransform CanvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();
            Vector2 proportionalPosition = new Vector2(viewportPosition.x * CanvasRect.rect.width * CanvasRect.localScale.x, viewportPosition.y * CanvasRect.rect.height * CanvasRect.localScale.y);
            unitBox.transform.position = proportionalPosition;
        }

        // Glow state machine on animator layer 0. Leaving base.effect_none marks an effect as
        // started and skips the rest of this frame. Returning to it hides the glow and starts the
        // 0.75 s wait that clears the effect.
        if(character != null && EffectAnim != null) {
            if(previouslyNoAnimation) {
                if(!EffectAnim.GetCurrentAnimatorStateInfo(0).IsName("base.effect_none")) {
                    previouslyNoAnimation = false;
                    return;
                }
            } 
            
            if(!previouslyNoAnimation) {
                if(EffectAnim.GetCurrentAnimatorStateInfo(0).IsName("base.effect_none") && !currentlyWaiting) {
                    previouslyNoAnimation = true;
                    currentlyWaiting = true;
                    
                    gameObject.transform.Find("glow").GetComponent<SpriteRenderer>().color = new Color(0,0,0,0);

                    StartCoroutine(WaitToEndAnimation(0.75f));

                    return;
                }
            }

            // While an effect plays, the glow takes one tint for Good, one for Bad and white
            // otherwise. Alpha follows normalized time: it fades in over the first 20 %, holds
            // full to 80 %, then fades out, so 0.1 and 0.9 both give 0.5. At 1 or later no branch
            // matches and the last colour stays.
            if(!previouslyNoAnimation) {
                if(!EffectAnim.GetCurrentAnimatorStateInfo(0).IsName("base.effect_none")) {
                    var sprite = gameObject.transform.Find("glow").GetComponent<SpriteRenderer>();
                    float timeAnimated = EffectAnim.GetCurrentAnimatorStateInfo(0).normalizedTime;
                    if(timeAnimated < 0.2) {
                        if(character.AnimatingEffect == SpecialEffect.Good) {
                            sprite.color = new Color(0.48f, 0.85f, 0.95f, Mathf.Min(1, timeAnimated / 0.2f));
                        } else if (character.AnimatingEffect == SpecialEffect.Bad) {
                            sprite.color = new Color(0.93f, 0.31f, 0.47f, Mathf.Min(1, timeAnimated / 0.2f));
                        } else {
                            sprite.color = new Color(1,1,1, Mathf.Min(1, timeAnimated / 0.2f));
                        }
                        
                        
                    } else if(timeAnimated >= 0.2f && timeAnimated <= 0.8f) {
                        if(character.AnimatingEffect == SpecialEffect.Good) {
                            sprite.color = new Color(0.48f, 0.85f, 0.95f, 1f);
                        } else if (character.AnimatingEffect == SpecialEffect.Bad) {
                            sprite.color = new Color(0.93f, 0.31f, 0.47f, 1f);
                        } else {
                            sprite.color = new Color(1,1,1, 1);
                        }
                        
                    } else if(timeAnimated > 0.8f && timeAnimated < 1) {
                        if(character.AnimatingEffect == SpecialEffect.Good) {
                            sprite.color = new Color(0.48f, 0.85f, 0.95f, Mathf.Max(0, (1 - timeAnimated) / 0.2f));
                        } else if (character.AnimatingEffect == SpecialEffect.Bad) {
                            sprite.color = new Color(0.93f, 0.31f, 0.47f, Mathf.Max(0, (1 - timeAnimated) / 0.2f));
                        } else {
                            sprite.color = new Color(1,1,1, Mathf.Max(0, (1 - timeAnimated) / 0.2f));
                        }
                    }
                }
                
            }
        }


    }
}
