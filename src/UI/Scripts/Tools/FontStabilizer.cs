/*
 * Scales the font size of every Text under this object once at Start by the screen width divided
 * by 600; for example, size 20 on a screen 900 pixels wide becomes 30. Results are floored, and
 * Text components added later are not adjusted.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontStabilizer : MonoBehaviour
{
    int mHorzRes;
    int mVertRes;
    int mAdjustedFontSize;
    float mDefaultScreenHeight;
    float mDefaultScreenWidth = 600f;

    void Start()
    {
        mHorzRes = Screen.width;

        Text[] textComps = gameObject.GetComponentsInChildren<Text>();

        for (int i = 0; i < textComps.Length; i++)
        {
            SetFontSize(textComps[i]);
        }
    }

    void SetFontSize(Text t)
    {
        int defaultFontSize = t.fontSize;
        float defaultRatio = mHorzRes / mDefaultScreenWidth;
        mAdjustedFontSize = (int)Mathf.Floor(defaultFontSize * defaultRatio);
        t.fontSize = mAdjustedFontSize;
    }

}
