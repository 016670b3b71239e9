/*
 * Lets a binding's converter parameter carry a live value: when the parameter's Value changes, the
 * binding is re-evaluated. The attached UseParamWrapper property names the dependency property
 * whose binding should react. Each time that element's visibility changes, the callback reads that
 * binding, takes its ConverterParameter as the wrapper and subscribes to it. A change to Value
 * then raises PropertyChanged, and the subscribed handler calls UpdateTarget.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace BusinessSystemExternalControlsLibrary.Implementation
{
    public class ConvParamBindWrapper : Freezable, INotifyPropertyChanged
    {
        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Starts with an empty handler so OnValueChanged can raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (o,e) => { };

        #endregion

        #region Implementation of AttachedProperyt (DP)

        /// <summary>
        /// The stored value is the dependency property to watch. Setting it does nothing unless the
        /// value is not null and the target is a UIElement.
        /// </summary>
        public static readonly DependencyProperty UseParamWrapperProperty = DependencyProperty.RegisterAttached("UseParamWrapper",
                typeof(DependencyProperty),
                typeof(ConvParamBindWrapper), new FrameworkPropertyMetadata(null, OnUseParamWrapperChanged));

        public static DependencyProperty GetUseParamWrapper(DependencyObject d)
        {
            return (DependencyProperty)d.GetValue(UseParamWrapperProperty);
        }

        public static void SetUseParamWrapper(DependencyObject d, DependencyProperty value)
        {
            d.SetValue(UseParamWrapperProperty, value);
        }

        private static void OnUseParamWrapperChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            DependencyProperty dp = e.NewValue as DependencyProperty;

            UIElement elem = d as UIElement;

            if (dp != null && elem != null)
            {
                // Both locals are captured by the visibility handler and outlive each call. The
                // previous subscription is removed before a new one is added, so this callback
                // keeps at most one handler on a wrapper.
                ConvParamBindWrapper prevWrap = null;
                PropertyChangedEventHandler prevHandler = null;

                elem.IsVisibleChanged += (sender, visibleArgs) =>
                {
                    if (prevWrap != null)
                        prevWrap.PropertyChanged -= prevHandler;
                    Binding b = BindingOperations.GetBinding(elem, dp);

                    BindingExpression bindExp = BindingOperations.GetBindingExpression(elem, dp);

                    // The binding's ConverterParameter is expected to hold the wrapper instance
                    // itself.
                    ConvParamBindWrapper wrap = b.ConverterParameter as ConvParamBindWrapper;

                    prevHandler = (wrapper, changedArgs) =>
                    {
                        // Pushes the source value through the converter again, which now sees the
                        // wrapper's current Value.
                        bindExp.UpdateTarget();
                    };
                    wrap.PropertyChanged += prevHandler;
                    prevWrap = wrap;
                };
            }
        }

        #endregion

        #region Implementation of local DP

        /// <summary>
        /// The default value is a boxed integer 0, not null.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(ConvParamBindWrapper), new FrameworkPropertyMetadata(0, OnValueChanged));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ((ConvParamBindWrapper)d).OnValueChanged(e);
        }

        protected virtual void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
            PropertyChanged(this, new PropertyChangedEventArgs("Value"));
        }

        #endregion

        #region Implementation of Freezable

        public ConvParamBindWrapper()
        {
            
        }

        /// <summary>
        /// Freezable calls this factory when it makes copies, such as clones.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ConvParamBindWrapper();
        }

        #endregion
    }
}
