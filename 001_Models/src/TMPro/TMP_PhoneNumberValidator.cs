/*
 * TextMeshPro input validator that accepts only digits and builds a formatted phone number as they
 * are typed. Instead of only approving the character, it appends the digit to text itself, inserts
 * the bracket, space and dash at fixed lengths, and moves the caret to the end. Typing 1234567890
 * into an empty field yields (123) 456-7890.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace TMPro
{
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            // Any non-digit returns the null character and leaves text and pos untouched.
            if (ch < '0' || ch > '9') return '\0';

            int length = text.Length;

            // Only the case equal to the current length appends. Every earlier case merely
            // overwrites pos, so pos ends with the value of the last matched case.
            for (int i = 0; i < (length + 1); i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == length) text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length) text = text + ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length) text = text + ch;
                        pos = 3;
                        break;
                    case 3:
                        // Third digit: "(12" plus 3 becomes "(123) " and the caret goes to 6.
                        if (i == length) text = text + ch + ") ";
                        pos = 6;
                        break;
                    case 4:
                        // Handles text of length 4, such as "(123", by adding the closing bracket
                        // before the digit.
                        if (i == length) text = text + ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length) text = text + " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length) text = text + ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length) text = text + ch;
                        pos = 8;
                        break;
                    case 8:
                        // "(123) 45" plus 6 becomes "(123) 456-", with the caret at 10.
                        if (i == length) text = text + ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length) text = text + "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length) text = text + ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length) text = text + ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length) text = text + ch;
                        pos = 13;
                        break;
                    case 13:
                        // At length 14 no case appends, so text stays as it is and pos is left at
                        // 14.
                        if (i == length) text = text + ch;
                        pos = 14;
                        break;
                }
            }

            return ch;
        }
    }
}
