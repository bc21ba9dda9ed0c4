/*
 * Defines the routed UI commands that the oscilloscope views share as static singletons. Each
 * command pairs a display text with a command name and names this class as its owner. A command
 * binding and the control that raises the command must both reference the same property to match.
 */
using System.Windows.Input;

namespace MotionStudio.OscilloScope
{
    public class Command
    {
        public Command()
        { }

        public static RoutedUICommand Sample { get; } = new RoutedUICommand("采样", "Sample", typeof(Command));

        public static RoutedUICommand Cursor { get; } = new RoutedUICommand("游标", "Cursor", typeof(Command));
        
        public static RoutedUICommand Adapt { get; } = new RoutedUICommand("自适应", "Adapt", typeof(Command));

        public static RoutedUICommand Reset { get; } = new RoutedUICommand("重置", "Reset", typeof(Command));

        public static RoutedUICommand Enter { get; } = new RoutedUICommand("Enter", "Enter", typeof(Command));

        public static RoutedUICommand PickColor { get; } = new RoutedUICommand("PickColor", "PickColor", typeof(Command));

        public static RoutedUICommand Clear { get; } = new RoutedUICommand("Clear", "Clear", typeof(Command));     
    }
}
