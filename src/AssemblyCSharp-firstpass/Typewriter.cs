/*
 * Reveals a TextMeshPro label one character at a time: setText loads the text and hides it all,
 * Update then raises the visible count by one each TimeInterval until every character shows, and
 * FinishNow jumps straight to the end.
 */
using UnityEngine;
using System.Xml.Serialization;
using TMPro;
using UnityEngine.UI;


public class Typewriter : MonoBehaviour
{
    TMP_Text tm;
    TMP_TextInfo ti;
    public float TimeInterval;
    float cumulativeTime;
    int visibleCharacters;
    bool finished = true;


    // Use this for initialization
    void Start()
    {
        tm = GetComponent<TMP_Text>();

    }


    // Update is called once per frame
    void Update()
    {
        if (!gameObject.activeInHierarchy || tm == null)
        {
            return;
        }
        if (finished)
        {
            return;
        }
        cumulativeTime+= Time.deltaTime;

        if (cumulativeTime >= TimeInterval)
        {
            // Subtracting keeps the leftover time, so with a 0.05 interval and 0.02 frames the
            // third frame reveals a character and carries 0.01; at most one character appears per
            // frame.
            cumulativeTime-=TimeInterval;
            if (cumulativeTime < 0)
            {
                cumulativeTime = 0;
            }

            if (visibleCharacters <= ti.characterCount)
            {
                tm.maxVisibleCharacters = visibleCharacters;
                visibleCharacters++;
            }
            else
            {
                cumulativeTime = 0;
                finished = true;
            }
        }

    }

    public void FinishNow()
    {
        // Needs setText to have run first, since ti is only assigned there.
        visibleCharacters = ti.characterCount;
        tm.maxVisibleCharacters = visibleCharacters;
        cumulativeTime = 0;
        finished = true;
    }

    public bool isFinished()
    {
        return finished;
    }

    public void setText(string t)
    {
        if (tm == null)
        {
            print("No TextMeshPro object found!");
            return;
        }
        visibleCharacters = 0;
        finished = false;
        // Square brackets become angle brackets so the text can carry TextMeshPro rich text tags.
        t = t.Replace("[", "<");
        t = t.Replace("]", ">");
        tm.SetText(t);
        ti = tm.GetTextInfo(t);
        tm.maxVisibleCharacters = 0;

    }


}
