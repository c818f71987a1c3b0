/*
 * Makes a line of TextMeshPro text act as a hoverable option. Pointer enter and exit events set a
 * rough inside-the-rect flag. Each frame, Update also requires the mouse to be over an actual
 * character, then publishes this option's number through the static SelectedOption that every
 * instance shares. Update also restyles disabled text and sets face and underlay dilation for
 * hover, press and selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;


public class MouseHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    bool isOver;
    bool isOverText;
    float DilateAmount = .2f;
    Bounds b;
    Vector3 v;
    TMP_Text    tm;
    public bool DilateText;
    public bool isSelected;



    /// <summary>
    /// Fetches the component here as well, so SetText works even before Start has run.
    /// </summary>
    public void SetText(string str)
    {
        if (tm == null)
        {
            tm = GetComponent<TMP_Text>();
        }

        tm.text = str;
    }


    public bool IsOver()
    {
        if(isOver && isOverText)
        {
            return true;
        }
        return false;
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        isOver = true;
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        isOver = false;
    }


    // Use this for initialization
    void Start() {
        if (tm == null)
        {
            tm = GetComponent<TMP_Text>();
        }

    }

    /// <summary>
    /// Shared by all instances; while it is false, Update clears every hover and SelectedOption
    /// each frame.
    /// </summary>
    public static bool acceptingUserInput = true;
	

    public double ThisOptionNumber;
    public bool IsDisabled;
    /// <summary>
    /// Zero means no option is hovered.
    /// </summary>
    public static double SelectedOption;

	// Update is called once per frame
	void Update () {
        if (tm == null)
        {
            return;
        }

        // FindIntersectingCharacter returns -1 when no glyph is under the mouse, so blank space
        // inside the rect does not count as hovering.
        if (TMP_TextUtilities.FindIntersectingCharacter(tm, Input.mousePosition, null, false) < 0 || !isOver || IsDisabled)
        {
            isOverText = false;
            // Clears the shared value only if this instance set it, so leaving one option does not
            // wipe another option's hover.
            if(SelectedOption == ThisOptionNumber)
            {
                SelectedOption = 0;
            }
        }
        else
        {
            isOverText = true;
            SelectedOption = ThisOptionNumber;
        }
        
        if(IsDisabled && tm.fontStyle != (FontStyles.Italic | FontStyles.SmallCaps))
        {
            tm.fontStyle = FontStyles.Italic | FontStyles.SmallCaps;            
        }
        else if(!IsDisabled && tm.fontStyle != FontStyles.SmallCaps)
        {
            tm.fontStyle = FontStyles.SmallCaps;
        }

        if (acceptingUserInput == false)
        {
            isOverText = false;
            SelectedOption = 0;
        }

		// Pressed look while the left button is held over the text: underlay 0 and face -0.1. The
		// check that underlay is above 0 makes this apply only once.
		if(isOverText && DilateText && Input.GetMouseButton(0) && GetComponent<TextMeshProUGUI>().fontMaterial.GetFloat("_UnderlayDilate") > 0)
        {
            GetComponent<TextMeshProUGUI>().fontMaterial.SetFloat("_UnderlayDilate", 0);
            GetComponent<TextMeshProUGUI>().fontMaterial.SetFloat("_FaceDilate", -.1f);
        }
		else if(isOverText || isSelected)
        {
            // On release, or while selected, restores underlay 1 and face DilateAmount (0.2).
            if (DilateText == true && !Input.GetMouseButton(0))
            {
                if (GetComponent<TextMeshProUGUI>().fontMaterial.GetFloat("_UnderlayDilate") < 1 || GetComponent<TextMeshProUGUI>().fontMaterial.GetFloat("_FaceDilate") < DilateAmount)
                {
                    GetComponent<TextMeshProUGUI>().fontMaterial.SetFloat("_UnderlayDilate", 1);
                    GetComponent<TextMeshProUGUI>().fontMaterial.SetFloat("_FaceDilate", DilateAmount);
                }
            }
        }
        if(!isOverText && !isSelected)
        {
            if(DilateText)
            {
                if(GetComponent<TextMeshProUGUI>().fontMaterial.GetFloat("_UnderlayDilate") < 1 || GetComponent<TextMeshProUGUI>().fontMaterial.GetFloat("_FaceDilate")>0)
                {
                    GetComponent<TextMeshProUGUI>().fontMaterial.SetFloat("_UnderlayDilate", 1); 
                    GetComponent<TextMeshProUGUI>().fontMaterial.SetFloat("_FaceDilate", 0);
                }
            }
        }
    }
}
