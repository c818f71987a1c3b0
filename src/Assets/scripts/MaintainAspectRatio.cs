/*
 * Keeps the window at a 5:4 width-to-height ratio. When width changes, height follows, so 1000
 * becomes 1000 by 800; a height-only change sets width instead.
 */
using UnityEngine;

public class MaintainAspectRatio : MonoBehaviour
{

    private int lastWidth;
    private int lastHeight;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        int width = Screen.width;
        int height = Screen.height;

        if (lastWidth != width)
        {
            int newHeight = width * 4 / 5;
            Screen.SetResolution(width, newHeight, false);
            height = newHeight;
            lastHeight = newHeight;
        }
        else if (lastHeight != height)
        {
            int newWidth = height * 5 / 4;
            Screen.SetResolution(newWidth, height, false);
            width = newWidth;
            lastWidth = newWidth;
        }
        lastWidth = width;
        lastHeight = height;
    }


}
