/*
 * Defines a ContentControl that carries an IsContentProcessing flag alongside its content. The
 * class holds no logic of its own. The flag is a plain bool dependency property with default false
 * and no change callbacks. The static constructor points the default style key at this type, so
 * the control's look comes from a style keyed by ProcessingContentControl. Anything that reacts to
 * the flag must read it through that style or through a binding.
 */
using System.Windows;
using System.Windows.Controls;
namespace CommonControlsLibrary.Controls
{
    /// <summary>
    /// This class implements ContentContol that can display a "waiting" animation 
    /// and block user input while the main code is processing data. The provided content/data
    /// will still remain visible
    /// </summary>
    /// <remarks> 
    /// This differs to the standard WaitingControl, since this control does not destry the content.
    /// Use WaitingControle when you want to replace the content only.
    /// Use ProcessingContentControl when you want to overlay while the content is present
    /// </remarks>
    public class ProcessingContentControl : ContentControl
    {
        #region Properties...
        /// <summary>
        /// Identifies the IsContentProcessing dependent property
        /// </summary>
        /// <remarks> 
        /// Setting this property to TRUE puts the control into "processing" mode. As LONG as this property
        /// remians TRUE, the animation in the underlying WaitingControl (that is used as a templated part of 
        /// this control) continues. Setting this property to FALSE  takes the control out of "processing" mode 
        /// and stops the aimation.
        /// </remarks>
        public static readonly DependencyProperty IsContentProcessingProperty = DependencyProperty.Register("IsContentProcessing", typeof(bool), typeof(ProcessingContentControl), new UIPropertyMetadata(false));

        /// <summary>
        /// This is the underlying property used to determine whether to start / stop animation 
        /// in start animation. We've wrapped this property to make it behave as a DependencyProperty
        /// that we can bind to.
        /// </summary>
        /// <remarks> 
        /// For this to work the property must be set using the Dependency version of the property and not the
        /// wrapper property (as is the case here, but not shown)
        /// </remarks>
        public bool IsContentProcessing
        {
            get { return (bool)GetValue(IsContentProcessingProperty); }
            // Setting through this wrapper is the same as calling SetValue; bindings skip the
            // wrapper and set the dependency property directly.
            set { SetValue(IsContentProcessingProperty, value); }
        }
        #endregion // Properties...

        #region Constructor...
        static ProcessingContentControl()
        {
            // Runs once for the type before first use; without it, the theme style WPF looks up
            // for this control would be the one for ContentControl.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ProcessingContentControl), new FrameworkPropertyMetadata(typeof(ProcessingContentControl)));
        }        
        #endregion // Constructor...
    }
}
