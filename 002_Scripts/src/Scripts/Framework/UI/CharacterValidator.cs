/*
 * Filters each character typed into the sibling InputField. The character is classed as a letter,
 * number, punctuation, symbol or whitespace. It is rejected if its class is switched off in the
 * inspector, then readmitted if it appears in the exemption string. A rejected character is
 * returned as '\0', which InputField's onValidateInput treats as refusing the input.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JalraNix.UI
{
    [RequireComponent(typeof(InputField))]
    public class CharacterValidator : MonoActorBase
    {
        [SerializeField]
        private bool _ExcludeUppercaseCharacters = false;
        [SerializeField]
        private bool _ExcludeLowercaseCharacters = false;
        [SerializeField]
        private bool _ExcludeNumericCharacters = false;
        [SerializeField]
        private bool _ExcludePunctuations = false;
        [SerializeField]
        private bool _ExcludeSymbols = false;
        [SerializeField]
        private bool _ExcludeWhitespaces = false;
        [SerializeField]
        private string _ExemptedCharacters = string.Empty;

        private InputField _inputField;

        void OnEnable()
        {
            // The handler is hooked only while the field is still uncached, so repeated enables
            // never add it twice.
            if (_inputField == null)
            {
                _inputField = GetComponent<InputField>();
                if (_inputField)
                {
                    _inputField.onValidateInput += delegate (string input, int charIndex, char addedChar) {
                        return ValidateCharacter(addedChar);
                    };
                }
            }
        }

        private char ValidateCharacter(char character)
        {
            bool isInvalid = false;

            // The classes are tested in this order and only the first match counts, so a letter is
            // judged solely by the case flags. A letter that is neither upper nor lower case
            // always passes.
            if (char.IsLetter(character))
            {
                if ((_ExcludeLowercaseCharacters && char.IsLower(character)) ||
                    (_ExcludeUppercaseCharacters && char.IsUpper(character)))
                {
                    isInvalid = true;
                }
            }
            else if (char.IsNumber(character))
            {
                if (_ExcludeNumericCharacters)
                {
                    isInvalid = true;
                }
            }
            else if (char.IsPunctuation(character))
            {
                if (_ExcludePunctuations)
                {
                    isInvalid = true;
                }
            }
            else if (char.IsSymbol(character))
            {
                if (_ExcludeSymbols)
                {
                    isInvalid = true;
                }
            }
            else if (char.IsWhiteSpace(character))
            {
                if (_ExcludeWhitespaces)
                {
                    isInvalid = true;
                }
            }

            // Exemptions are checked only after a rejection. For example, with numbers excluded
            // and "7" in the exemption string, typing 7 is first rejected, then found in the
            // string and let through.
            if (isInvalid && !string.IsNullOrEmpty(_ExemptedCharacters))
            {
                //-- Re-validate for exemptions
                if (_ExemptedCharacters.IndexOf(character) >= 0)
                {
                    isInvalid = false;
                }
            }

            if (isInvalid)
            {
                character = '\0';
            }

            return character;
        }
    }
}
