namespace BusinessSystemControlsLibrary.Controls
{
    using System.Windows.Controls;

    /// <summary>The latest audiogram of the active patient (view of LatestAudiogramControlViewModel).</summary>
    public partial class LatestAudiogramControl : UserControl
    {
        public LatestAudiogramControl()
        {
            InitializeComponent();
        }
    }
}
