/*
 * Holds one sample history entry (index, time, remark) and mirrors its Visible flag onto the
 * parent's chart; the PropertyChanged weaver calls OnVisiableChanged when Visible changes. Without
 * history overlap, showing one entry hides every other entry.
 */
using PropertyChanged;
using System;

namespace MotionStudio.OscilloScope.Model
{
    [AddINotifyPropertyChangedInterface]
    public class SampleHistoryViewModel
    {
        private readonly MainViewModel parent;

        /// <summary>
        /// Leaves parent null, and OnVisiableChanged dereferences it, so Visible must not change on
        /// such an instance.
        /// </summary>
        public SampleHistoryViewModel()
        {
        }

        public SampleHistoryViewModel(MainViewModel parent, bool visible, int index, DateTime time, string remark)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            this.Index = index;
            this.Time = time;
            this.Remark = remark;
            this.parent = parent;
            // Assigned last because a true value runs OnVisiableChanged, which needs parent and
            // Index already set.
            this.Visible = visible;
        }

        [OnChangedMethod(nameof(OnVisiableChanged))]
        public bool Visible { get; set; }

        public int Index { get; set; }

        public DateTime Time { get; set; }

        public string Remark { get; set; }

        private void OnVisiableChanged()
        {
            if (this.parent.HistoryOverlap)
            {
                this.parent.Chart.SetHistoryVisiable(this.Index, this.Visible);
            }
            else
            {
                if (this.Visible)
                {
                    foreach (var item in this.parent.SampleHistory)
                    {
                        if (item == this)
                        {
                            this.parent.Chart.SetHistoryVisiable(this.Index, this.Visible);
                        }
                        else
                        {
                            // Each entry hidden here runs its own handler, which hides its chart
                            // trace and may refresh the chart.
                            item.Visible = false;
                        }
                    }
                }
                else
                {
                    this.parent.Chart.SetHistoryVisiable(this.Index, this.Visible);
                }
            }

            if (!this.parent.EnableRefreshHistory)
            {
                return;
            }

            this.parent.Chart.Refresh();
        }
    }
}
