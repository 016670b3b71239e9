/*
 * Shows a news page in a browser inside a user control, and sets the control's width from a
 * bindable integer property. When a StartPageControlViewModel becomes the data context, the
 * control subscribes to its change notifications. Each change of NewsPathOrUrl loads either a
 * stream or an existing file into the browser.
 */
namespace BusinessSystemControlsLibrary.Controls
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using BusinessSystemControlsLibrary.ViewModel;
    using BusinessSystemExternalControlsLibrary;

    public partial class StartPageControl : UserControl
    {

        #region Construction and destruction

        /// <summary>
        /// The default is 0, and the callback runs only when the value changes, so Width stays as
        /// the XAML left it until a nonzero value arrives.
        /// </summary>
        public static readonly DependencyProperty StartPageWidthProperty =
            DependencyProperty.Register( "StartPageWidth", typeof( int ),
            typeof( StartPageControl ),
            new PropertyMetadata(0, OnStartPageControlChanged));

        private static void OnStartPageControlChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StartPageControl startPageControl = d as StartPageControl;
            
            if ( startPageControl != null )
            {
                startPageControl.ParseStartPageWidth();
            }
        }

        public int StartPageWidth
        {
            get
            {
                return (int)GetValue( StartPageWidthProperty );
            }
            set
            {
                SetValue( StartPageWidthProperty, value );
            }
        }

        private void ParseStartPageWidth()
        {
            this.Width = StartPageWidth;
        }

        public StartPageControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StartPageControlViewModel viewModel = e.NewValue as StartPageControlViewModel;
            if (viewModel != null)
            {
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
        }

        // The news page comes as the path of the installed file offline, or as the fetched page online.
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this exact property name is handled; any other change is ignored.
            if (e.PropertyName != "NewsPathOrUrl")
                return;

            object news = ((StartPageControlViewModel)sender).NewsPathOrUrl;
            // A stream is tried first. A string is used only when it names an existing file;
            // anything else leaves the browser on its current page.
            Stream stream = news as Stream;
            if (stream != null)
            {
                newsBrowser.NavigateToStream(stream);
            }
            else if (news is string && File.Exists((string)news))
            {
                newsBrowser.Navigate(new Uri((string)news));
            }
        }

        #endregion Construction and destruction

    }
}
