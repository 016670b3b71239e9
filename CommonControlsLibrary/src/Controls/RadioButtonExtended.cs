using System.Windows;
using System.Windows.Controls;

namespace CommonControlsLibrary.Controls
{
    /// <summary>
    /// A RadioButton whose checked state is bound two-way through IsCheckedReal: a binding on
    /// IsChecked itself is dropped when another button of the group unchecks this one.
    /// </summary>
    public class RadioButtonExtended : RadioButton
    {
        public static readonly DependencyProperty IsCheckedRealProperty = DependencyProperty.Register("IsCheckedReal",
            typeof(bool?),
            typeof(RadioButtonExtended),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCheckedRealChanged));

        public bool? IsCheckedReal
        {
            get { return (bool?)GetValue(IsCheckedRealProperty); }
            set { SetValue(IsCheckedRealProperty, value); }
        }

        private static void OnIsCheckedRealChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((RadioButtonExtended)obj).IsChecked = (bool?)args.NewValue;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            IsCheckedReal = true;
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            IsCheckedReal = false;
        }
    }
}
