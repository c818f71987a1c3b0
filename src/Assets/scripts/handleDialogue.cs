/*
 * Runs the dialogue box as a singleton that other scripts reach through Instance. setDialogue
 * takes a DialogueSpeech, sets the face, spreads up to three option slots evenly and starts the
 * Typewriter. Update keeps the UI objects active to match Visible and fills in option text only
 * once typing ends. A click either finishes typing, picks a hovered option (running its event and,
 * when gotoIndex is above 0, loading the next speech) or closes an option-less speech and runs its
 * endEvent. Other scripts read Visible to block walking and object clicks while the dialogue is
 * open.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class handleDialogue : MonoBehaviour
{
    public bool Visible = false;
    bool showFace = true;

    GameObject dText;
    GameObject dFace;
    GameObject dBG;
    float optionsTop;
    float optionsBottom;
    float optionsLeft;
    float faceLeft;
    GameObject option1;
    GameObject option2;
    GameObject option3;

    bool showFirstTime = false;


    public static handleDialogue Instance;

    // Use this for initialization
    void Start()
    {
        // GameObject.Find only returns active objects, so these UI parts must be active when the
        // scene starts.
        Instance = this;
        dText = GameObject.Find("dText");
        dFace = GameObject.Find("dia_face");
        dBG = GameObject.Find("dia_bg");
        option1 = GameObject.Find("rText_opt1");
        option2 = GameObject.Find("rText_opt2");
        option3 = GameObject.Find("rText_opt3");
        // The option area runs from the first slot's y down to the third slot's y as placed in the
        // scene; these positions drive the layout in setDialogue.
        optionsTop = option1.GetComponent<RectTransform>().anchoredPosition.y;
        optionsLeft = option1.GetComponent<RectTransform>().anchoredPosition.x;
        faceLeft = dFace.GetComponent<RectTransform>().anchoredPosition.x;
        optionsBottom = option3.GetComponent<RectTransform>().anchoredPosition.y;

        dText.GetComponent<TMP_Text>().text = "";
        option1.GetComponent<TMP_Text>().text = "";
        option2.GetComponent<TMP_Text>().text = "";
        option3.GetComponent<TMP_Text>().text = "";

    }

    public void setDialogue(DialogueSpeech d) {
        float left = optionsLeft;
        showFirstTime = true;
        dToSet = d;

        // With no face ("none" or empty), text and options shift left to where the face sits.
        if(d.Sprite == "none" || d.Sprite == "") {            
            showFace = false;
            left = faceLeft;
        } else {
            showFace = true;
            dFace.GetComponent<Image>().sprite = Resources.Load("Sprites/Faces/" + d.Sprite, typeof(Sprite)) as Sprite;
        }

        int numOptions = d.NumOptions;

        option1.GetComponent<TMP_Text>().text = "";
        option2.GetComponent<TMP_Text>().text = "";
        option3.GetComponent<TMP_Text>().text = "";

        // n options sit at k/(n+1) of the way from top to bottom. With top 0, bottom -120 and 2
        // options, they land at -40 and -80. Counts outside 1 to 3 leave the slots where they
        // were.
        if(numOptions == 1) {
            option1.GetComponent<RectTransform>().anchoredPosition = new Vector2(left, (optionsTop + optionsBottom)/ 2);
        } else if (numOptions == 2) {
            option1.GetComponent<RectTransform>().anchoredPosition = new Vector2(left, optionsTop + ((optionsBottom - optionsTop) * 1 / 3));
            option2.GetComponent<RectTransform>().anchoredPosition = new Vector2(left, optionsTop + ((optionsBottom - optionsTop) *2 / 3));
        } else if (numOptions == 3) {
            option1.GetComponent<RectTransform>().anchoredPosition = new Vector2(left, optionsTop + ((optionsBottom - optionsTop) * 1 / 4));
            option2.GetComponent<RectTransform>().anchoredPosition = new Vector2(left, optionsTop + ((optionsBottom - optionsTop) * 2 / 4));
            option3.GetComponent<RectTransform>().anchoredPosition = new Vector2(left, optionsTop + ((optionsBottom - optionsTop) * 3 / 4));
        }

        dText.GetComponent<RectTransform>().anchoredPosition = new Vector2(left, dText.GetComponent<RectTransform>().anchoredPosition.y);
        dText.GetComponent<Typewriter>().setText(d.Text);

        // Option text stays empty until the Typewriter finishes; Update then fills it.
        currentlyTyping = true;
        Visible = true;

    }

    bool currentlyTyping;

    DialogueSpeech dToSet;

    bool clicked;
    int selectedOption = 0;
    // Update is called once per frame
    void Update()
    {
        // showFirstTime forces the show branch after every setDialogue, even while already active,
        // so face visibility is applied to the new speech.
        if(dText.activeInHierarchy && !Visible) {
            dText.SetActive(false);
            dFace.SetActive(false);
            option1.SetActive(false);
            option2.SetActive(false);
            option3.SetActive(false);
            dBG.SetActive(false);
        } else if(!dText.activeInHierarchy && Visible || showFirstTime) {            
            dText.SetActive(true);
            dFace.SetActive(showFace);
            option1.SetActive(true);
            option2.SetActive(true);
            option3.SetActive(true);
            dBG.SetActive(true);
            showFirstTime = false;
        }

        if(Visible && currentlyTyping) {
            if(dText.GetComponent<Typewriter>().isFinished()) {
                 // Each filled slot is prefixed "> ", and only as many slots are filled as the
                 // speech has options.
                 if(dToSet.NumOptions > 0) {
                     option1.GetComponent<TMP_Text>().text = "> " + dToSet.DialogueOption1.Text;
                 }
                 if(dToSet.NumOptions > 1) {
                     option2.GetComponent<TMP_Text>().text = "> " + dToSet.DialogueOption2.Text;
                 }
                 if(dToSet.NumOptions > 2) {
                     option3.GetComponent<TMP_Text>().text = "> " + dToSet.DialogueOption3.Text;
                 }
                 currentlyTyping = false;

             }
        }

        if (Input.GetMouseButtonDown(0))
        {
            clicked = true;
        }

        if(Input.GetMouseButtonUp(0) && clicked) {
            clicked = false;
            // A click during typing only completes the text and never selects an option.
            if(Visible && currentlyTyping) {
                dText.GetComponent<Typewriter>().FinishNow();
            } else if(option1.GetComponent<MouseHover>().IsOver() && dToSet.NumOptions > 0) {
                 SceneEvents.Instance.RunEvents(dToSet.DialogueOption1.runEvent);
                 if(dToSet.DialogueOption1.gotoIndex > 0) {
                     setDialogue(ReadInDialogues.Instance.atIndex(dToSet.DialogueOption1.gotoIndex));
                 }
            } else if(option2.GetComponent<MouseHover>().IsOver() && dToSet.NumOptions > 1) {
                 SceneEvents.Instance.RunEvents(dToSet.DialogueOption2.runEvent);
                 if(dToSet.DialogueOption2.gotoIndex > 0) {
                     setDialogue(ReadInDialogues.Instance.atIndex(dToSet.DialogueOption2.gotoIndex));
                 }
             } else if(option3.GetComponent<MouseHover>().IsOver() && dToSet.NumOptions > 2) {
                 SceneEvents.Instance.RunEvents(dToSet.DialogueOption3.runEvent);
                 if(dToSet.DialogueOption3.gotoIndex > 0) {
                     setDialogue(ReadInDialogues.Instance.atIndex(dToSet.DialogueOption3.gotoIndex));
                 }
             } else if (Visible && !currentlyTyping && dToSet.NumOptions == 0) {
                 Visible = false;
                 SceneEvents.Instance.RunEvents(dToSet.endEvent);
             }
        }

        // Records which option is hovered (1 to 3, or 0 for none), checked only while options are
        // shown.
        if (Visible && !currentlyTyping) {
            if(option1.GetComponent<MouseHover>().IsOver() && option1.activeInHierarchy && selectedOption != 1) {
                selectedOption = 1;
            } else if(option2.GetComponent<MouseHover>().IsOver() && option2.activeInHierarchy && selectedOption != 2) {
                selectedOption = 2;
            } else if(option3.GetComponent<MouseHover>().IsOver() && option3.activeInHierarchy && selectedOption != 3) {
                selectedOption = 3;
            } else if(!option1.GetComponent<MouseHover>().IsOver() && !option2.GetComponent<MouseHover>().IsOver() && !option3.GetComponent<MouseHover>().IsOver() && selectedOption != 0) {
                selectedOption = 0;
            }
        }
            
               
    }


}
