/*
 * Subscribes event handlers to WPF window and control events, and fills in patient objects,
 * through small static helpers that take both the target and the value as untyped object
 * parameters. Each helper casts its first argument to the concrete type, then does one
 * subscription, property assignment or Init call. A target of the wrong type throws
 * InvalidCastException at the cast, and a null target throws NullReferenceException at the member
 * access. The helpers keep no fields and can be called in any order.
 */
namespace Privevex.Noah.JournalModule.UI {
    /// <summary>
    /// JournalWindow
    /// </summary>
    public partial class JournalWindow : System.Windows.Window, Privevex.Noah.Modules.ICallbackHandler, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// NoInlining stops the JIT from folding this call into its caller, so every helper here
        /// stays a separate call. Closed is raised once, after the window has closed, so a handler
        /// added after that point never runs.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddClosedHandler(object l, object o) {
            ((System.Windows.Window)(l)).Closed += ((System.EventHandler)(o));
        }

        /// <summary>
        /// Loaded is declared on FrameworkElement, so any framework element is accepted as the
        /// target, not only a window.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddLoadedHandler(object l, object o) {
            ((System.Windows.FrameworkElement)(l)).Loaded += ((System.Windows.RoutedEventHandler)(o));
        }

        /// <summary>
        /// Closing passes CancelEventArgs, so a handler attached here can set Cancel to keep the
        /// window open.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddClosingHandler(object l, object o) {
            ((System.Windows.Window)(l)).Closing += ((System.ComponentModel.CancelEventHandler)(o));
        }

        /// <summary>
        /// KeyDown bubbles upward, so a child that marks the key handled keeps it from reaching a
        /// handler attached to an ancestor.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddKeyDownHandler(object l, object o) {
            ((System.Windows.UIElement)(l)).KeyDown += ((System.Windows.Input.KeyEventHandler)(o));
        }

        /// <summary>
        /// Checked and Unchecked are separate events, so the unchecked helper below must also be
        /// called to see a toggle in both directions.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddToggleCheckedHandler(object l, object o) {
            ((System.Windows.Controls.Primitives.ToggleButton)(l)).Checked += ((System.Windows.RoutedEventHandler)(o));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddToggleUncheckedHandler(object l, object o) {
            ((System.Windows.Controls.Primitives.ToggleButton)(l)).Unchecked += ((System.Windows.RoutedEventHandler)(o));
        }

        /// <summary>
        /// ButtonBase covers Button, RepeatButton and ToggleButton, so any of them can be the
        /// target.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddClickHandler(object l, object o) {
            ((System.Windows.Controls.Primitives.ButtonBase)(l)).Click += ((System.Windows.RoutedEventHandler)(o));
        }

        /// <summary>
        /// ToolTipOpening is raised before the tooltip shows, and a handler that sets Handled keeps
        /// it from opening.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddToolTipOpeningHandler(object l, object o) {
            ((System.Windows.FrameworkElement)(l)).ToolTipOpening += ((System.Windows.Controls.ToolTipEventHandler)(o));
        }

        /// <summary>
        /// MenuItem declares its own Checked and Unchecked events, separate from ToggleButton's, so
        /// it cannot go through the toggle helpers above.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddMenuItemCheckedHandler(object l, object o) {
            ((System.Windows.Controls.MenuItem)(l)).Checked += ((System.Windows.RoutedEventHandler)(o));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddMenuItemUncheckedHandler(object l, object o) {
            ((System.Windows.Controls.MenuItem)(l)).Unchecked += ((System.Windows.RoutedEventHandler)(o));
        }

        /// <summary>
        /// TextBoxBase covers TextBox and RichTextBox, and TextChanged is raised for every change,
        /// including ones made from code.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddTextChangedHandler(object l, object o) {
            ((System.Windows.Controls.Primitives.TextBoxBase)(l)).TextChanged += ((System.Windows.Controls.TextChangedEventHandler)(o));
        }

        /// <summary>
        /// Selector covers ListBox, ComboBox and TabControl. The event args carry both the added
        /// and the removed items.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddSelectionChangedHandler(object l, object o) {
            ((System.Windows.Controls.Primitives.Selector)(l)).SelectionChanged += ((System.Windows.Controls.SelectionChangedEventHandler)(o));
        }

        /// <summary>
        /// The Preview event tunnels down from the root, so a handler on a container sees the press
        /// before the child under the mouse handles it.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddPreviewMouseLeftButtonDownHandler(object l, object o) {
            ((System.Windows.UIElement)(l)).PreviewMouseLeftButtonDown += ((System.Windows.Input.MouseButtonEventHandler)(o));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddGotFocusHandler(object l, object o) {
            ((System.Windows.UIElement)(l)).GotFocus += ((System.Windows.RoutedEventHandler)(o));
        }

        /// <summary>
        /// The (string) cast passes null through as null. A value of any other type throws
        /// InvalidCastException before the property is written. The last name, title and SSNumber
        /// setters behave the same way.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPatientFirstName(object l, object o) {
            ((BusinessSystemExternalControlsLibrary.Patient)(l)).FirstName = ((string)(o));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPatientLastName(object l, object o) {
            ((BusinessSystemExternalControlsLibrary.Patient)(l)).LastName = ((string)(o));
        }

        /// <summary>
        /// BirthDate and Gender take value-type parameters, DateTime and short, so only the target
        /// is cast and the value cannot be null.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPatientBirthDate(object l, global::System.DateTime o) {
            ((BusinessSystemExternalControlsLibrary.Patient)(l)).BirthDate = o;
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPatientGender(object l, short o) {
            ((BusinessSystemExternalControlsLibrary.Patient)(l)).Gender = o;
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPatientTitle(object l, object o) {
            ((BusinessSystemExternalControlsLibrary.Patient)(l)).Title = ((string)(o));
        }

        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPatientSSNumber(object l, object o) {
            ((BusinessSystemExternalControlsLibrary.Patient)(l)).SSNumber = ((string)(o));
        }

        /// <summary>
        /// Both arguments are cast before Init is called. A null patient reaches Init as null,
        /// while an object of another type throws before Init runs.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitPatientBanner(object l, object o) {
            ((BusinessSystemExternalControlsLibrary.ViewModel.PatientBannerControlViewModel)(l)).Init(((BusinessSystemExternalControlsLibrary.Patient)(o)));
        }
    }
}
