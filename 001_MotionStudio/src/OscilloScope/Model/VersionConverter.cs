/*
 * Static helpers that turn integer version codes into display strings by splitting their decimal
 * digits.
 */
namespace MotionStudio.OscilloScope.Model
{
    public static class VersionConverter
    {
        public static string GetSoftwareVersionString(int version)
        {
            // Below 1000 the code is read as hundredths, so 123 gives "1.23". From 1000 up, the
            // digits split into groups, so 10203 gives "1.02.03".
            if (version < 1000)
            {

                return string.Format("{0:F2}", version / (100d));
            }
            else
            {
                var MainVersion = version / 10000;

                var midVersion = version % 10000;

                var midVersion1 = midVersion / 100;
                var midVersion2 = midVersion % 100;
                return string.Format("{0}.{1:D2}.{2:D2}", MainVersion, midVersion1, midVersion2);
            }
        }

        public static string GetHardwareVersionString(int version)
        {
            return string.Format("{0}", version);
        }


        public static string GetProtocolVersionString(int version)
        {
            // Reads the code as tenths, so 25 gives "2.5".
            return string.Format("{0:F1}", version / (10d));
        }

        public static string GetCpldVersionString(int version)
        {
            // From 100 up, hundreds, tens and units become three parts, so 123 gives "1.2.3".
            // Below 100 the code is read as tenths, so 12 gives "1.2".
            if (version >= 100)
            {
                var MainVersion = version / 100;

                var midVersion = version % 100;

                var midVersion1 = midVersion / 10;
                var midVersion2 = midVersion % 10;
                return string.Format("{0}.{1}.{2}", MainVersion, midVersion1, midVersion2);
            }
            else
            {
                return string.Format("{0:F1}", version / (10d));
            }
        }
    }
}
