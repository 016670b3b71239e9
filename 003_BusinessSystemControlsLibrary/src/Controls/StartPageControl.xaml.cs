namespace BusinessSystemControlsLibrary.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using BusinessSystemExternalControlsLibrary;

    public partial class StartPageControl : UserControl
    {

        #region Construction and destruction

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
        }

        #endregion Construction and destruction

    }
}
