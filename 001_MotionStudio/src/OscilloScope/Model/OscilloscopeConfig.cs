/*
 * Groups sample configurations with a timestamp; a new instance takes the current local time and
 * an empty, non-null SampleConfigs list.
 */
using System;
using System.Collections.Generic;

namespace MotionStudio.OscilloScope.Model
{
    public class OscilloscopeConfig
    {
        public OscilloscopeConfig()
        {
            Time = DateTime.Now;
            SampleConfigs = new List<SampleConfig>();
        }

        public DateTime Time
        {
            get;
            set;
        }

        public List<SampleConfig> SampleConfigs
        {
            get;
            set;
        }
    }
}
