using System.Windows;

namespace MotionStudio.OscilloScope
{
    /// <summary>
    /// The cursor window: cursor switches and positions, and the readings of each visible channel
    /// between the cursors. Its DataContext is a CursorStatisticsViewModel.
    /// </summary>
    public partial class CursorView : Window
    {
        public CursorView()
        {
            this.InitializeComponent();
        }
    }
}
