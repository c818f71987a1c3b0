/*
 * Loads the dialogue XML from an assigned TextAsset at Start and exposes it through a static
 * Instance for lookups by speech index.
 */
using UnityEngine;

using System.Xml.Serialization;


public class ReadInDialogues : MonoBehaviour {

	private DialogueCollection allText;
	public static ReadInDialogues Instance;
	public TextAsset DialogueXML;


	// Use this for initialization
	void Start () {
		Instance = this;

        if (DialogueXML != null)
        {
            allText = DialogueCollection.Load(DialogueXML);
        }
	}

	/// <summary>
	/// Searches by each speech's index attribute, not by list position. Both -1 and an index that
	/// is not found yield a blank DialogueSpeech.
	/// </summary>
	public DialogueSpeech atIndex(int where)
	{
        if (where == -1)
        {
            return new DialogueSpeech();
        }
		for (int i=0; i<allText.Count; i++)
		{
            if (allText[i].index == where)
            {
                return allText[i];
            }
		}

		return new DialogueSpeech();
	}

	// Update is called once per frame
	void Update () {
		
	}


}
