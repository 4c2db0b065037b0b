// Stand-in for Android.Text.InputTypes (Mono.Android): the keyboard/input kind of a text field, with the XML
// android:inputType names the inflater reads.
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, ClassDatetime = 4, MaskClass = 15,
        MaskVariation = 4080, MaskFlags = 16773120,
        TextVariationNormal = 0, TextVariationUri = 16, TextVariationEmailAddress = 32, TextVariationEmailSubject = 48,
        TextVariationShortMessage = 64, TextVariationLongMessage = 80, TextVariationPersonName = 96,
        TextVariationPostalAddress = 112, TextVariationPassword = 128, TextVariationVisiblePassword = 144,
        TextVariationWebEditText = 160, TextVariationFilter = 176, TextVariationPhonetic = 192,
        TextFlagCapCharacters = 4096, TextFlagCapWords = 8192, TextFlagCapSentences = 16384, TextFlagAutoCorrect = 32768,
        TextFlagAutoComplete = 65536, TextFlagMultiLine = 131072, TextFlagImeMultiLine = 262144, TextFlagNoSuggestions = 524288,
        NumberVariationNormal = 0, NumberVariationPassword = 16, NumberFlagSigned = 4096, NumberFlagDecimal = 8192,
        DatetimeVariationNormal = 0, DatetimeVariationDate = 16, DatetimeVariationTime = 32
    }

    public static class InputTypesXml
    {
        /// <summary>"number|numberDecimal" -> ClassNumber | NumberFlagDecimal (the android:inputType flag names).</summary>
        public static InputTypes DeXml(string valor)
        {
            InputTypes r = InputTypes.Null;
            foreach (var parte in valor.Split('|'))
            {
                // Names not listed here, valid ones such as textShortMessage or textAutoComplete
                // included, add nothing and raise no error; Android's build tools map every
                // inputType name and reject unknown ones.
                switch (parte.Trim())
                {
                    case "text": r |= InputTypes.ClassText; break;
                    case "textCapCharacters": r |= InputTypes.ClassText | InputTypes.TextFlagCapCharacters; break;
                    case "textCapWords": r |= InputTypes.ClassText | InputTypes.TextFlagCapWords; break;
                    case "textCapSentences": r |= InputTypes.ClassText | InputTypes.TextFlagCapSentences; break;
                    case "textAutoCorrect": r |= InputTypes.ClassText | InputTypes.TextFlagAutoCorrect; break;
                    case "textMultiLine": r |= InputTypes.ClassText | InputTypes.TextFlagMultiLine; break;
                    case "textNoSuggestions": r |= InputTypes.ClassText | InputTypes.TextFlagNoSuggestions; break;
                    case "textUri": r |= InputTypes.ClassText | InputTypes.TextVariationUri; break;
                    case "textEmailAddress": r |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
                    case "textPersonName": r |= InputTypes.ClassText | InputTypes.TextVariationPersonName; break;
                    case "textPostalAddress": r |= InputTypes.ClassText | InputTypes.TextVariationPostalAddress; break;
                    case "textPassword": r |= InputTypes.ClassText | InputTypes.TextVariationPassword; break;
                    case "textVisiblePassword": r |= InputTypes.ClassText | InputTypes.TextVariationVisiblePassword; break;
                    case "number": r |= InputTypes.ClassNumber; break;
                    case "numberSigned": r |= InputTypes.ClassNumber | InputTypes.NumberFlagSigned; break;
                    case "numberDecimal": r |= InputTypes.ClassNumber | InputTypes.NumberFlagDecimal; break;
                    case "numberPassword": r |= InputTypes.ClassNumber | InputTypes.NumberVariationPassword; break;
                    case "phone": r |= InputTypes.ClassPhone; break;
                    case "datetime": r |= InputTypes.ClassDatetime; break;
                    case "date": r |= InputTypes.ClassDatetime | InputTypes.DatetimeVariationDate; break;
                    case "time": r |= InputTypes.ClassDatetime | InputTypes.DatetimeVariationTime; break;
                }
            }
            return r;
        }
    }
}
