/*
 * Shows the most recent hearing-test action, builds a decoded session object from its public data,
 * and offers context-menu commands that copy or save a white-backed image of the chart and launch
 * the module that recorded the test. The chart image comes from the element passed as the command
 * parameter, which GetCroppedToneChartImage renders and crops for both the copy and save handlers.
 * Launching is gated by isFirstTime, isReadyToLanuch and the Clock timer: a launch happens only on
 * a click that comes at least two seconds after the previous click. Every settable property raises
 * OnPropertyChanged only when its value actually changes.
 */
using System;
using System.Linq;
using BusinessSystemExternalControlsLibrary;
using System.Windows.Input;
using Action = Privevex.Noah.BusinessAPI.Action;
using Module = Privevex.Noah.BusinessAPI.Module;
using System.Windows.Media;
using System.Windows;
using System.IO;
using Privevex.Noah;
using System.Windows.Media.Imaging;
using BusinessSystemExternalControlsLibrary.Controls;
using System.Windows.Threading;
using System.Reflection;
using BusinessSystemExternalControlsLibrary.Properties;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Drawing;
using System.Windows.Controls;
 
namespace BusinessSystemControlsLibrary.ViewModel
{
    /// <summary>
    /// Signature of RegionChangedEvent; the argument is the view model whose CountryCode changed.
    /// </summary>
    public delegate void NoahRegionChanged(Object obj);

    /// <summary>
    /// Binds the latest hearing chart and its menu actions; the business API is used only for the
    /// language ID of an error message.
    /// </summary>
    public class LatestAudiogramControlViewModel : ViewModelBase
    {
        #region Events

        public event NoahRegionChanged RegionChangedEvent;

        #endregion

        #region Declarations

        /// <summary>
        /// Command objects are created on first read of their properties and reused after that, so
        /// bindings always get the same instance.
        /// </summary>
        ICommand _launchModuleWithActionCommand;
        ICommand _menuSaveAsImageCommand;
        ICommand _menuCopyImageToClipboardCommand;
        ICommand _menuCommand;


        Privevex.Noah.BusinessAPI.BusinessAPI _businessApi;

        Action _latestAudiogramAction = null;

        bool _canShowTop;
        bool _canLaunchAudiogramAction;
        bool _isCopiedToClipboardVisible;

        private int _countryCode;

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        #endregion

        #region Properties

        #region MenuCopyImageToClipboardCommand

        public ICommand MenuCopyImageToClipboardCommand
        {
            get
            {
                if (_menuCopyImageToClipboardCommand == null)
                {
                    _menuCopyImageToClipboardCommand = new DelegateCommand<Object>(OnMenuCopyImageToClipboardCommand);
                }

                return _menuCopyImageToClipboardCommand;
            }
        }

        #endregion

        #region MenuSaveAsImageCommand

        public ICommand MenuSaveAsImageCommand
        {
            get
            {
                if (_menuSaveAsImageCommand == null)
                {
                    _menuSaveAsImageCommand = new DelegateCommand<Object>(OnMenuSaveAsImageCommand);
                }

                return _menuSaveAsImageCommand;
            }
        }

        #endregion

        #region LaunchModuleWithAction

        /// <summary>
        /// Restart timer for the launch gate; it is replaced on every launch click, so it measures
        /// two seconds from the most recent click.
        /// </summary>
        System.Timers.Timer Clock;

        /// <summary>
        /// True only between the first click of a burst and the launch attempt in the same handler
        /// call.
        /// </summary>
        bool isReadyToLanuch = false;

        private readonly object _clockLock = new object();

        public ICommand LaunchModuleWithActionCommand
        {
            get
            {
                if (_launchModuleWithActionCommand == null)
                {
                    _launchModuleWithActionCommand =
                        new DelegateCommand<Object>(OnLaunchModuleWithActionClick);
                }

                return _launchModuleWithActionCommand;
            }
        }

        #endregion

        #region ContextMenuCommand

        public ICommand ContextMenuCommand
        {
            get
            {
                if (_menuCommand == null)
                {
                    _menuCommand = new DelegateCommand<Object>(OnContextMenuCommand);
                }

                return _menuCommand;
            }
        }

        #endregion

        #region IsContextMenuOpen

        /// <summary>
        /// This property indicates whether the context menu is open
        /// </summary>
        private bool _isContextMenuOpen = false;
        public bool IsContextMenuOpen
        {
            get { return _isContextMenuOpen; }
            set
            {
                if (_isContextMenuOpen != value)
                {
                    _isContextMenuOpen = value;
                    OnPropertyChanged("IsContextMenuOpen");
                }
            }
        }

        #endregion

        #region _CountryCode

        public int CountryCode
        {
            get
            {
                return _countryCode;
            }
            set
            {
                if (_countryCode != value)
                {
                    _countryCode = value;

                    // RegionChangedEvent is raised before the CountryCode property-change
                    // notification, so its handlers already see the new value.
                    if (RegionChangedEvent != null)
                    {
                        RegionChangedEvent(this);
                    }

                    OnPropertyChanged("CountryCode");
                }
            }
        }

        #endregion

        #region LanguageCode

        private int _LanguageCode;

        public int LanguageCode
        {
            get
            {
                return _LanguageCode;
            }

            set
            {
                if (_LanguageCode != value)
                {
                    _LanguageCode = value;
                    OnPropertyChanged("LanguageCode");
                }
            }
        }

        #endregion

        #region LatestAudiogramAction

        /// <summary>
        /// The latest audiogram action
        /// </summary>
        public Action LatestAudiogramAction
        {
            get
            {
                return _latestAudiogramAction;
            }
            set
            {
                if (_latestAudiogramAction != value)
                {
                    _latestAudiogramAction = value;

                    // CanShowTop follows whether an action exists, even when no session can be
                    // built from it.
                    if (value != null)
                    {
                        CanShowTop = true;
                    }
                    else
                    {
                        CanShowTop = false;
                    }
                    OnPropertyChanged("LatestAudiogramAction");

                    // A session is built only for data type code 1 with non-null public data; any
                    // other action clears the previous session, so a stale chart is never left
                    // bound.
                    if (_latestAudiogramAction != null && _latestAudiogramAction.DataType.Code == 1 && _latestAudiogramAction.PublicData != null)
                    {
                        try
                        {
                            LatestAudiogramActionTAudioSession200 = Privevex.Noah.ExternalComponents.TAudioSession200.Create(_latestAudiogramAction.DataType.Code,
                                                                   _latestAudiogramAction.DataType.Format, _latestAudiogramAction.PublicData);    
                        }
                        catch (Exception ex)
                        {
                            // A failed parse is logged and treated like a missing session, so a
                            // bad record hides the decoded data instead of breaking the setter.
                            log4net.Log.Error("LatestAudiogramControlViewModel.LatestAudiogramAction: TAudioSession.Create Exception", ex);
                            LatestAudiogramActionTAudioSession200 = null;
                        }
                    }
                    else
                    {
                        LatestAudiogramActionTAudioSession200 = null;
                    }

                    
                }
            }
        }

        #region _latestTAudioSession200

        private Privevex.Noah.ExternalComponents.TAudioSession200 _latestTAudioSession200;

        public Privevex.Noah.ExternalComponents.TAudioSession200 LatestAudiogramActionTAudioSession200
        {
            get
            {
                return _latestTAudioSession200;
            }
            set
            {
                if (_latestTAudioSession200 != value)
                {
                    _latestTAudioSession200 = value;
                    OnPropertyChanged("LatestAudiogramActionTAudioSession200");
                }
            }
        }


        #endregion

        #endregion

        #region CanShowTop

        /// <summary>
        /// Indicates that audio summary should be shown
        /// </summary>
        public bool CanShowTop
        {
            get
            {
                return _canShowTop;
            }
            set
            {
                if (_canShowTop != value)
                {
                    _canShowTop = value;
                    OnPropertyChanged("CanShowTop");
                }
            }
        }

        #endregion

        #region CanLaunchAudiogramAction

        /// <summary>
        /// Indicates whether module initialized with audiogram can be launched
        /// </summary>

        public bool CanLaunchAudiogramAction
        {
            get
            {
                return _canLaunchAudiogramAction;
            }
            set
            {
                if (_canLaunchAudiogramAction != value)
                {
                    _canLaunchAudiogramAction = value;
                    OnPropertyChanged("CanLaunchAudiogramAction");
                }
            }
        }

        #endregion

        #region IsCopiedToClipboardVisible

        /// <summary>
        /// Is fade in/out animation of "Copied to clipboard" message visible
        /// </summary>
        public bool IsCopiedToClipboardVisible
        {
            get
            {
                return _isCopiedToClipboardVisible;
            }

            set
            {
                if (_isCopiedToClipboardVisible != value)
                {
                    _isCopiedToClipboardVisible = value;
                    OnPropertyChanged("IsCopiedToClipboardVisible");
                }
            }
        }

        #endregion

        #endregion

        #region Constructors

        public LatestAudiogramControlViewModel(Privevex.Noah.BusinessAPI.BusinessAPI businessApi)
        {
            _businessApi = businessApi;

            // The field already defaults to false, so neither assignment raises a change
            // notification here.
            CanShowTop = false;

            IsCopiedToClipboardVisible = false;
        }

        #endregion
      
        #region ContextMenuCommand implementation

        #region OnContextMenuCommand

        private void OnContextMenuCommand(Object obj)
        {
            IsContextMenuOpen = true;
        }

        #endregion

        #endregion

        #region MenuCopyImageToClipboardCommand implementation

        #region RenderImageBackground

        /// <summary>
        /// Fills the whole bitmap with white before the element is drawn on top, so transparent
        /// parts of the chart come out white rather than transparent.
        /// </summary>
        void RenderImageBackground(RenderTargetBitmap bmp, int backgroundWidth, int backgroundHeight)
        {
            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();

            // Draw background.
            dc.DrawRectangle(System.Windows.Media.Brushes.White, null, new Rect(0, 0, backgroundWidth, backgroundHeight));
            dc.Close();
            bmp.Render(dv);
        }

        /// <summary>
        /// Returns null on any failure, including a parameter that is not a FrameworkElement or one
        /// without a FrameworkElement parent, because the resulting null reference is caught and
        /// logged.
        /// </summary>
        CroppedBitmap GetCroppedToneChartImage(Object obj)
        {
            try
            {
                FrameworkElement element = obj as FrameworkElement;

                FrameworkElement wholeElement = element.Parent as FrameworkElement;

                // offset for left margin
                int leftMargin = (int)Math.Ceiling((wholeElement.ActualWidth - element.ActualWidth) / 2);

                // Actual sizes are truncated to whole pixels at 96 DPI, so the image matches the
                // on-screen layout size.
                int width = (int)element.ActualWidth;
                int height = (int)element.ActualHeight;

                RenderTargetBitmap bmp = new RenderTargetBitmap(width + leftMargin, height, 96, 96, PixelFormats.Default);

                // Render Background
                RenderImageBackground(bmp, width + leftMargin, height);

                // The element is drawn after the white fill; drawing it first would let the
                // rectangle cover it.
                bmp.Render(element);

                return new CroppedBitmap(bmp, new Int32Rect(leftMargin, 0, width, height));
            }
            catch (Exception ex)
            {
                log4net.Log.Error("BusinessSystemControlsLibrary.ViewModel.LatestAudiogramControlViewModel.GetCroppedToneChartImage()" + ex);
            }

            return null;
        }

        #endregion

        #region OnMenuCopyImageToClipboardCommand

        private void OnMenuCopyImageToClipboardCommand(Object obj)
        {
            try
            {
                CroppedBitmap croppedBitmap = GetCroppedToneChartImage(obj);

                if (croppedBitmap == null) // something went wrong while creating the image
                {
                    // On failure the clipboard is emptied, so an older image is not pasted by
                    // mistake.
                    Clipboard.Clear();
                    return;
                }

                //copying onto clipboard
                using (var stream = new MemoryStream())
                {
                    // The PNG bytes written to this stream are read back by the System.Drawing
                    // Bitmap below.
                    BitmapEncoder encoder = new PngBitmapEncoder();

                    encoder.Frames.Add(BitmapFrame.Create(croppedBitmap));

                    encoder.Save(stream);

                    // Creating Bitmap from cropped image to solve transparent image copying issue of Images  
                    //Bitmap is white and image is transparent 
                    //we will have to save the cropped image in png format and convert it to bitmap escaping from transparency

                    //converting cropped image to bitmap 

                    stream.Position = 0;
                    using (Bitmap bit = new Bitmap(stream))
                    {
                        // The Bitmap is converted through a GDI bitmap handle into a WPF BitmapSource,
                        // which is what Clipboard.SetImage takes.
                        IntPtr hBitmap = bit.GetHbitmap();
                        try
                        {
                            BitmapSource img = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap,
                                IntPtr.Zero,
                                Int32Rect.Empty,
                                BitmapSizeOptions.FromEmptyOptions());

                            Clipboard.SetImage(img);     //setting clipboard with the tone image 
                        }
                        finally
                        {
                            DeleteObject(hBitmap);
                        }
                    }

                }
                // The message and its timer are reached only after a successful clipboard write;
                // any exception skips them and closing the menu.
                IsCopiedToClipboardVisible = true;

                // Show 'Copied to clipboard' message for 5 seconds
                var timer = new DispatcherTimer();
                // Each copy starts its own timer. If two copies fall within five seconds, the
                // first timer hides the message five seconds after the first copy.
                timer.Interval = new TimeSpan(0, 0, 5);

                // DispatcherTimer ticks on the dispatcher thread that created it, so the property
                // can be changed here directly.
                timer.Tick += (snd, ea) =>
                    {
                        IsCopiedToClipboardVisible = false;
                        (snd as DispatcherTimer).Stop();
                    };

                timer.Start();


                // Close the context menu
                IsContextMenuOpen = false;

            }
            catch (Exception ex)
            {
                log4net.Log.Error("BusinessSystemControlsLibrary.ViewModel.LatestAudiogramControlViewModel.OnMenuCopyImageToClipboardCommand()" + ex);
            }
        }
        #endregion

        #endregion

        #region MenuSaveAsImageCommand implementation

        #region OnMenuSaveAsImageCommand

        private void OnMenuSaveAsImageCommand(Object obj)
        {
            try
            {
                CroppedBitmap croppedBitmap = GetCroppedToneChartImage(obj);

                if (croppedBitmap == null) // something went wrong while creating the image
                {
                    return;
                }

                // Create SaveFileDialog
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.FileName = "image1.png";
                dlg.DefaultExt = ".png";
                // The filter allows the three extensions that the encoder choice below handles.
                dlg.Filter = "Image files ( *.png, *.jpg, *.gif )| *.png; *.jpg; *.gif";

                // Display SaveFileDialog
                if (dlg.ShowDialog() == false)
                {
                    return;
                }

                // Saving the image.       
                string fileName = dlg.FileName;
                // Extensions are compared in lower case, so "Chart.PNG" picks the PNG encoder; any
                // other extension returns without writing a file.
                string ext = System.IO.Path.GetExtension(fileName).ToLower();

                BitmapEncoder encoder;

                if (ext == ".gif")
                {
                    encoder = new GifBitmapEncoder();
                }
                else if (ext == ".png")
                {
                    encoder = new PngBitmapEncoder();
                }
                else if (ext == ".jpg")
                {
                    encoder = new JpegBitmapEncoder();
                }
                else
                {
                    return; // Unsupported image file format
                }

                encoder.Frames.Add(BitmapFrame.Create(croppedBitmap));

                // File.Create overwrites an existing file of the same name.
                using (Stream stream = File.Create(fileName))
                {
                    encoder.Save(stream);
                }
            }
            catch (Exception ex)
            {
                log4net.Log.Error("BusinessSystemControlsLibrary.ViewModel.LatestAudiogramControlViewModel.OnMenuSaveAsImageCommand()" + ex);
            }
        }
        #endregion

        #endregion

        #region LaunchModuleWithAction implementation

        private bool isFirstTime = true;


        private void OnLaunchModuleWithActionClick(Object obj)
        {
            try
            {
                // The first click in a burst arms the launch. Later clicks leave isFirstTime false
                // until Clock_Elapsed resets it, so they do not launch.
                lock (_clockLock)
                {
                if (isFirstTime)
                {
                    this.isReadyToLanuch = true;
                    isFirstTime = false;
                }

                // Disposing the old timer and starting a new one pushes the two-second window out
                // from this click. For example, clicks at 0 s, 1.5 s and 3 s launch only once, and
                // a click at 5.1 s launches again.
                if (Clock != null)
                    Clock.Dispose();
                Clock = new System.Timers.Timer();
                Clock.Interval = 2000;
                Clock.Start();
                Clock.Elapsed += new System.Timers.ElapsedEventHandler(Clock_Elapsed);
                }
                if (isReadyToLanuch)
                {
                    Action action = LatestAudiogramAction;
                    if (action != null && action.Module != null)
                    {
                        Module module = action.Module;

                        // If LaunchWithAction throws, the next line is skipped and isReadyToLanuch
                        // stays true, so the next click tries to launch again even inside the
                        // window.
                        module.LaunchWithAction(action);
                    }

                    isReadyToLanuch = false;
                }
            }
            catch (Privevex.Noah.Exceptions.Noah_E_Module_Already_LaunchedException ex)
            {
                int error_code;
                string error_title;
                string error_message;

                BusinessSystemExternalControlsLibrary.Implementation.DefaultConfigurationData.GetEmbeddedError(
                "Noah_E_Module_Already_LaunchedException", out error_code, out error_title, out error_message, (ushort) this._businessApi.LanguageID);

                BusinessSystemExternalControlsLibrary.Controls.CustomMessageBox.Show(error_message,
                error_title,
                MessageBoxButton.OK,
                MessageBoxImage.Hand
                );
            }
        }


        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. The sender check ignores
        /// events from timers already replaced by a later click, so only the newest timer re-arms
        /// the launch gate.
        /// </summary>
        void Clock_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                lock (_clockLock)
                {
                    if (sender == this.Clock)
                    {
                        this.isFirstTime = true;
                        this.Clock.Stop();

                    }
                }
            }
            catch
            { }
        }
        

        #endregion
    }
}
