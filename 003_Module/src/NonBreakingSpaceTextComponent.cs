/*
 * Swaps ordinary spaces in the sibling Text for U+00A0 non-breaking spaces, so line wrapping
 * cannot split at them.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class NonBreakingSpaceTextComponent : MonoBehaviour
{
    public static readonly string no_breaking_space = "\u00A0";
    protected Text mytext;

    // Use this for initialization
    void Start()
    {
        mytext = this.GetComponent<Text>();
        // SetMyText is called whenever the Text marks its vertices dirty, so the text is cleaned
        // after every change.
        mytext.RegisterDirtyVerticesCallback(SetMyText);
    }

    public void SetMyText()
    {
        // Writing the text dirties it again. On that second call no plain spaces remain, so the
        // check stops a loop.
        if (mytext.text.Contains(" "))
        {
            mytext.text = mytext.text.Replace(" ", no_breaking_space);
        }
    }
}
