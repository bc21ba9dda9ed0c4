/*
 * Maps a SampleMode value to its localized label for display, and maps a label back to the mode.
 * It reads the StringResource texts at call time, so both directions use whatever
 * InitializeLanguage last loaded.
 */
using MotionStudio.OscilloScope.Model;
using System;
using System.Globalization;
using System.Windows.Data;


namespace MotionStudio.OscilloScope
{
    public class SampleModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string retValue = string.Empty;

            // Anything that is not a SampleMode, including null, yields an empty string rather
            // than an exception. So does a mode without a case below.
            if (value is SampleMode)
            {
                switch ((SampleMode)value)
                {
                    case SampleMode.SingleFrameWithHighPrecision:
                        retValue = StringResource.SingelFrameHighPrecisionText;
                        break;
                    case SampleMode.MultipleFrameWithLowPrecision:
                        retValue = StringResource.MultiFrameLowPrecisionText;
                        break;               
                    case SampleMode.MultipleFrameWithHighPrecision:
                        retValue = StringResource.MultiFrameHighPrecisionText;
                        break;
                    default:
                        retValue = string.Empty;
                        break;
                }
            }

            return retValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string input becomes null and matches nothing. A label produced before a later
            // language reload no longer matches and returns null. If two texts are equal, the
            // first branch wins.
            string inString = value as string;
            if (inString == StringResource.SingelFrameHighPrecisionText)
            {
                return SampleMode.SingleFrameWithHighPrecision;
            }
            else if (inString == StringResource.MultiFrameLowPrecisionText)
            {
                return SampleMode.MultipleFrameWithLowPrecision;
            }
            else if (inString == StringResource.MultiFrameHighPrecisionText)
            {
                return SampleMode.MultipleFrameWithHighPrecision;
            }

            return null;
        }
    }
}
