/*
 * Input validator for TMP fields that accepts only the characters 0 to 9, appending each one
 * itself and advancing the caret.
 */
using UnityEngine;


namespace TMPro
{
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text += ch;
                pos += 1;
                return ch;
            }

            // Returning char 0 rejects the typed character.
            return (char)0;
        }
    }
}
