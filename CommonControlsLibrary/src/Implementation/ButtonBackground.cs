/*
 * Holds a bindable brush for an image background, and raises a change notification only when a
 * different brush is assigned.
 */
using System.Windows.Media;
using BusinessSystemExternalControlsLibrary;

namespace CommonControlsLibrary.Implementation
{
	public class ButtonBackground : ViewModelBase
	{
		private Brush _imageBackgroundColorBrush;

		public Brush ImageBackgroundColor
		{
			get { return _imageBackgroundColorBrush; }
			set
			{
				if (_imageBackgroundColorBrush != value)
				{
					_imageBackgroundColorBrush = value;
					OnPropertyChanged("ImageBackgroundColor");
				}
			}
		}
	}
}
