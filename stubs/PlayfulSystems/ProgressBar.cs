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

    float target = 1;
    public float Value = 1;
    public bool animateBar = true;

    public void SetValue(float value, bool skipAnimation = false)
    {
        target = value;
        if (!animateBar || skipAnimation)
        {
            Value = value;
        }
    }

    public bool IsAnimating()
    {
        return Value != target;
    }

    void Update()
    {
        float step = Time.deltaTime / SecondsForWholeBar;
        Value = Mathf.Abs(target - Value) <= step ? target : Value + (target > Value ? step : -step);
    }
}
