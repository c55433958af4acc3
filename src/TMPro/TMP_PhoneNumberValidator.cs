/*
 * Accepts digits only and builds a "(xxx) xxx-xxxx" phone number as the user types. Punctuation is
 * added according to the current text length, and the caret position is set to match. Non-digits
 * are rejected by returning char 0.
 */
using UnityEngine;


namespace TMPro
{
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Logs on every keystroke, including rejected ones.
            Debug.Log("Trying to validate...");

            // Check for valid character
            if (ch < '0' || ch > '9') return (char)0;

            // Format text to include "(xxx) xxx-xxxx"
            int length = text.Length;
            // Only the iteration where i equals the current length appends anything; earlier cases
            // just reassign pos, so the last case reached sets the caret. For example, "(12" has
            // length 3, case 3 appends the digit plus ") " to give "(123) ", and pos becomes 6.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    // Empty text starts the pattern, so typing 5 yields "(5" with the caret at 2.
                    case 0:
                        { if (i == length) text = "(" + ch; pos = 2; break; };
                    case 1:
                        { if (i == length) text += ch; pos = 2; break; };
                    case 2:
                        { if (i == length) text += ch; pos = 3; break; };
                    case 3:
                        { if (i == length) text += ch + ") "; pos = 6; break; };
                    // Cases 4, 5 and 9 cover lengths where the closing bracket, space or dash is
                    // still absent, adding it before the digit.
                    case 4:
                        { if (i == length) text += ") " + ch; pos = 7; break; };
                    case 5:
                        { if (i == length) text += " " + ch; pos = 7; break; };
                    case 6:
                        { if (i == length) text += ch; pos = 7; break; };
                    case 7:
                        { if (i == length) text += ch; pos = 8; break; };
                    case 8:
                        { if (i == length) text += ch + "-"; pos = 10; break; };
                    case 9:
                        { if (i == length) text += "-" + ch; pos = 11; break; };
                    case 10:
                        { if (i == length) text += ch; pos = 11; break; };
                    case 11:
                        { if (i == length) text += ch; pos = 12; break; };
                    case 12:
                        { if (i == length) text += ch; pos = 13; break; };
                    case 13:
                        { if (i == length) text += ch; pos = 14; break; };
                }
            }

            // At length 14 or more no case appends, so the text stays unchanged while pos ends at
            // 14 and the digit is still returned.
            return ch;
        }
    }
}
