/*
 * Spins an arc defined in the control's XAML, started and stopped by the IsAnimationEnabled
 * dependency property. The constructor loads the Spin storyboard from the control's resources.
 * After that, each value given to the property passes through OnCoerceIsAnimationEnabled. That
 * callback uses coercion as a change hook to call DoAnimation, then returns the value unchanged.
 * The storyboard is begun controllable against this instance, so a later Stop on the same instance
 * can halt it.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using BusinessSystemExternalControlsLibrary;
namespace CommonControlsLibrary.Controls
{
    /// <summary>
    /// This class implmentes a control that can display a "waiting" animation while
    /// the main code is processing data.
    /// </summary>
    /// <remarks> 
    /// This control takes the place of the "presented" content.
    /// This differs to the ProcessingContentControl, that does not destry the content
    /// Use WaitingControle when you want to replace the content only.
    /// Use ProcessingContentControl when you want to overlay while the content is present
    /// </remarks>
    public partial class WaitingControl : UserControl
    {
        #region Declarations...
        /// <summary>
        /// The determines what is to be animated. It is the definition of the aimation
        /// </summary>
        private Storyboard _storyBoard;

        /// <summary>
        /// Identifies the IsAnimationEnabled dependency property
        /// that is used to signal whether to start or stop the animation
        /// </summary>
        /// <remarks> 
        /// Setting this property to TRUE starts the animation. Setting this property to FALSE 
        /// stops the aimation. This property can be used in binding operations.
        /// We've created it,( rather than use an existing UIElement.IsEnable property) to 
        /// make its meaning more semantic than reusing IsEnable.
        /// NOTE: We could have calledthis property WaitControl.IsWaiting. 
        /// </remarks>
        public static readonly DependencyProperty IsAnimationEnabledProperty =
            DependencyProperty.Register(
                                            "IsAnimationEnabled", 
                                            typeof(bool), 
                                            typeof(WaitingControl),
                                            new UIPropertyMetadata(false, null,new CoerceValueCallback(OnCoerceIsAnimationEnabled))                                            
                                       );
        #endregion // Declarations...

        #region Constructor...
        public WaitingControl()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the resources. FindResource throws
            // if no Spin resource is found, and the as cast leaves the field null if the resource
            // is not a Storyboard.
            _storyBoard = FindResource("Spin") as Storyboard;
        }
        #endregion // Constructor...

        #region Methods...
        /// <summary>
        /// This is the underlying property used to determine whether to start / stop animation in start animation.
        /// We've wrapped this property to make it behave as a DependencyProperty
        /// that we can bind to.
        /// </summary>
        /// <remarks> 
        /// For this to work the property must be set using the Dependency version of the property and not the
        /// wrapper property (as is the case here)
        /// </remarks>
        public bool IsAnimationEnabled
        {
            get { return (bool)GetValue(IsAnimationEnabledProperty); }
            set { SetValue(IsAnimationEnabledProperty, value); }
        }        
        
        /// <summary>
        /// Coerce value callback enables (Start / STOP) the animation
        /// </summary>
        public static object OnCoerceIsAnimationEnabled(DependencyObject source, object value)
        {
            WaitingControl waitingCtrl = source as WaitingControl; // the one calling me              
            if (waitingCtrl != null) //started IsEnabled="True"  
            { 
                // Coercion runs whenever the value is set, not only when it changes, so setting
                // true twice calls Begin twice and restarts the spin from zero degrees. The
                // default false is not coerced at construction, so the arc stays still until the
                // property is first set.
                waitingCtrl.DoAnimation(Convert.ToBoolean(value)); 
            }
            // The value is returned as given, so coercion never alters what the property holds.
            return value;
        }

        /// <summary>
        /// Starts / Stops the animation depending of IsAnimationEnabled
        /// </summary>
        /// <remarks> 
        /// The easiset way to start a storyboard is to call /Stop Begin()/Stop() methods on the storyboard
        /// NOTE 1: If IsAnimationEnabled is false then the timer is not running!
        /// NOTE 2: MUST pass in the FrameworkElement - ie the UserControl 
        /// NOTE 3: This is a very "streamlined" way to do this. In reality we would probably need to 
        /// be able to "configure" things like storyboard speed, storyboard idles etc.
        /// NOTE 4: Since we've passed true into the .Begin() method, 
        /// the storyboard is also applied to the actual control (and not 
        /// just an in-memory representation of the control). This means that it can only be applied 
        /// to one control - and not shared between a "collection" of controls.
        /// </remarks>

        private void DoAnimation(bool isAnimate)
        {
            // Begin with isControllable true is what lets Stop(this) act on the storyboard later.
            // Stop removes the animated angle, returning the arc to its base rotation of zero.
            if (isAnimate)// isAnimate == true
            {   _storyBoard.Begin(this, true); }             
            else // isAnimate == false
            {   _storyBoard.Stop(this);}                
        }
        #endregion // Methods...        
    }
}
