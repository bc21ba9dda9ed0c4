/*
 * Plain data holder for a driver's name, a timestamp and five version strings already formatted as
 * text. It raises no change notifications, so edits made after binding are not pushed to a view.
 */
using System;

namespace MotionStudio.OscilloScope.Model
{
    public class SampleVersionViewModel
    {
        public SampleVersionViewModel()
        {
        }

        public string DriverName
        {
            get;
            set;
        }

        public DateTime Time
        {
            get;
            set;
        }

        public string MainVersionString
        {
            get;
            set;
        }


        public string SoftwareVersionString
        {
            get;
            set;
        }

        public string HardwareVersionString
        {
            get;
            set;
        }

        public string ProtocolVersionString
        {
            get;
            set;
        }

        public string CpldVersionString
        {
            get;
            set;
        }
    }
}
