/*
 * Makes every TextBox select all its text on keyboard focus or double-click, and turns the first
 * click into focus instead of a caret move.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Core.Windows.Wpf
{
    /// <summary>
    /// Selects all the text in a textbox when focus is given either by tabbing or by clicking.
    /// </summary>
    public static class TextBoxSelectAllCoordinator
    {
        public static void SetupGlobalAutoSelect()
        {
            // Class handlers cover every TextBox, including ones created later.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewMouseLeftButtonDownEvent,
                new MouseButtonEventHandler(SelectivelyIgnoreMouseButton));
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotKeyboardFocusEvent,
                new RoutedEventHandler(SelectAllText));
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.MouseDoubleClickEvent,
                new RoutedEventHandler(SelectAllText));
        }

        static void SelectivelyIgnoreMouseButton(object sender,
            MouseButtonEventArgs e)
        {

            DependencyObject dependencyObject = e.OriginalSource as UIElement;
            // Clicks land on template parts inside the TextBox, so this climbs the visual tree to
            // the owning TextBox.
            while (dependencyObject != null && !(dependencyObject is TextBox))
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            if (dependencyObject != null && !((TextBox)dependencyObject).IsKeyboardFocusWithin)
            {
                ((TextBox)dependencyObject).Focus();
                // Focus raises GotKeyboardFocus, which selects all; handling the click stops the
                // TextBox from then placing the caret over that selection.
                e.Handled = true;
            }
        }

        static void SelectAllText(object sender, RoutedEventArgs e)
        {
            (e.OriginalSource as TextBox)?.SelectAll();
        }
    }
}
