/*
 * Replaces the text of a Text component, or failing that a TextMesh, on the same object with its
 * translation, using the text set in the scene as the key. It runs once in Awake, so text set
 * later is not translated.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateText : MonoBehaviour
{

    void Awake()
    {
        Text txt = GetComponent<Text>();
        if (txt)
        {
            txt.text = NorvaDex.Translate.String(txt.text);
        }
        else
        {
            TextMesh tm = GetComponent<TextMesh>();
            if (tm)
            {
                tm.text = NorvaDex.Translate.String(tm.text);
            }
        }
    }
}
