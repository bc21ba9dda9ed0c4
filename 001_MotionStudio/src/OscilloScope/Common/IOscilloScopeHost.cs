/*
 * Declares what an oscilloscope host provides: a parent window handle, driver info, warnings,
 * sample start and stop, and adding analog or digital points singly or in batches.
 */
using MotionStudio.OscilloScope.Model;
using System;
using System.Collections.Generic;

namespace MotionStudio.OscilloScope.Common
{
    public interface IOscilloScopeHost
    {
        IntPtr ParentWindow { get; set; }
        DriverInfo DriverInfo { get; set; }
        void AddPoint(int index, int value, bool isAnalog);
        /// <summary>
        /// Batch form of AddPoint: analog and digital values come in separate dictionaries, each
        /// mapping an int index to a list of values.
        /// </summary>
        void AddPoints(System.Collections.Generic.Dictionary<int, List<int>> analogDatas, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> digitalDatas);
        void ShowWarning(string message);

        void StartSample();
        void StopSample();
    }
}
