namespace Privevex.Noah.WPF.Util
{
    using System.Windows.Controls;
    using System.Windows.Input;

    public static class TextBoxExtensions
    {
        /// <summary>
        /// Gives the text box a context menu with cut, copy and paste.
        /// </summary>
        public static void ApplyCustomContextMenu(this TextBox textBox)
        {
            ContextMenu menu = new ContextMenu();
            foreach (RoutedUICommand command in new[] { ApplicationCommands.Cut, ApplicationCommands.Copy, ApplicationCommands.Paste })
            {
                menu.Items.Add(new MenuItem { Command = command, CommandTarget = textBox });
            }
            textBox.ContextMenu = menu;
        }
    }
}
