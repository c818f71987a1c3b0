// Stand-in for Playful Systems' Progress Bar Pro (ProgressBarPro, BarViewColor) and the
// AnimatorProgression namespace the scripts name: only what they call, written for this project.
// The bar moves to a new value over a short time.
using UnityEngine;

namespace PlayfulSystems.AnimatorProgression
{
}

namespace PlayfulSystems.ProgressBar
{
    public class BarViewColor : MonoBehaviour
    {
        public bool flashOnGain;
        public bool flashOnLoss;
    }
}

public class ProgressBarPro : MonoBehaviour
{
    const float SecondsForWholeBar = 0.5f;

    float from = 1;
    float target = 1;
    float startedAt;
    public bool animateBar = true;

    public void SetValue(float value, bool skipAnimation = false)
    {
        from = !animateBar || skipAnimation ? value : Value;
        target = value;
        startedAt = Time.time;
    }

    // The value shown: it moves to the new value at a whole bar each SecondsForWholeBar.
    public float Value
    {
        get
        {
            float moved = (Time.time - startedAt) / SecondsForWholeBar;
            return Mathf.Abs(target - from) <= moved ? target : from + (target > from ? moved : -moved);
        }
    }

    public bool IsAnimating()
    {
        return Value != target;
    }
}
