/*
 * Checks that the analog statistics row raises PropertyChanged only on real changes: setting Max
 * to 3 twice notifies once, and then setting Unit notifies once.
 */
using MotionStudio.Blackbox.ViewModel;
using System.Collections.Generic;
using Xunit;

namespace MotionStudio.Tests
{
    public class BlackboxViewModelTests
    {
        [Fact]
        public void StatisticsRowNotifiesOnlyRealChanges()
        {
            var row = new AnalogStatisticsViewModel();
            var changed = new List<string>();
            row.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            row.Max = 3;
            row.Max = 3;
            row.Unit = "rpm";

            Assert.Equal(new[] { "Max", "Unit" }, changed);
        }
    }
}
