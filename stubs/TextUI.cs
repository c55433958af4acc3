// Stand-in for the text UI package (TMPro): a text label, a dropdown's selected index and the input
// validator's base class. Only the members that src/ and the console player call.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        /// <summary>
        /// The selected option's index; -1 means no selection.
        /// </summary>
        public int value;
    }

    /// <summary>
    /// Handed each typed character with the field's text and caret position; returns the character
    /// taken, or 0 when it is refused.
    /// </summary>
    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
