/*
 * Backs a collapsible panel that shows the devices from the latest left, right and remote-control
 * actions. InitDevices turns each action into a DeviceAction. When an action's data format lies
 * outside 100–199, its data is first converted to format 100. The type name and serial number are
 * then read as text from fixed byte ranges of the public data. The remote control's serial number
 * comes from a different range than the two side selections. The copy command puts a localized
 * summary of whichever devices are present on the clipboard. The collapse and expand actions
 * resize the panel through the shared ViewProperties.
 */
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using Privevex.Noah.BusinessAPI;
using log4net;
using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Action = Privevex.Noah.BusinessAPI.Action;

namespace BusinessSystemControlsLibrary.ViewModel
{
    public class DevicesControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Byte positions in the public data, passed as start and end to Helper.ByteArrayToString.
        /// All three devices share the type-name range; the remote control has its own
        /// serial-number range.
        /// </summary>
        private const int TYPENAME_START_INDEX = 0;
        private const int TYPENAME_END_INDEX = 40;
        private const int SERIAL_NUMBER_START_INDEX = 112;
        private const int SERIAL_NUMBER_END_INDEX = 132;
        private const int SERIAL_NUMBER_REMOTE_START_INDEX = 41;
        private const int SERIAL_NUMBER_REMOTE_END_INDEX = 61;

        /// <summary>
        /// Holds the argument of the last InitDevices call that was not null.
        /// </summary>
        private Implementation.LatestActions _latestActions;
        private Implementation.DeviceAction _leftSelectionAction;
        private Implementation.DeviceAction _rightSelectionAction;
        private Implementation.DeviceAction _remoteControlAction;
        private ViewProperties _viewProperties;
        private ICommand _copyToClipboardCommand;

        public ICommand CopyToClipboardCommand
        {
            get
            {
                if (_copyToClipboardCommand == null)
                {
                    _copyToClipboardCommand = new DelegateCommand<object>(OnCopyToClipboardCommand, false);
                }
                return _copyToClipboardCommand;
            }
        }

        public ViewProperties ViewProperties
        {
            get { return _viewProperties; }
            set
            {
                if (_viewProperties != value)
                {
                    _viewProperties = value;
                    OnPropertyChanged("ViewProperties");
                }
            }
        }

        public Implementation.DeviceAction LeftSelectionAction
        {
            get { return _leftSelectionAction; }
            set
            {
                if (_leftSelectionAction != value)
                {
                    _leftSelectionAction = value;
                    OnPropertyChanged("LeftSelectionAction");
                }
            }
        }

        public Implementation.DeviceAction RightSelectionAction
        {
            get { return _rightSelectionAction; }
            set
            {
                if (_rightSelectionAction != value)
                {
                    _rightSelectionAction = value;
                    OnPropertyChanged("RightSelectionAction");
                }
            }
        }

        public Implementation.DeviceAction RemoteControlAction
        {
            get { return _remoteControlAction; }
            set
            {
                if (_remoteControlAction != value)
                {
                    _remoteControlAction = value;
                    OnPropertyChanged("RemoteControlAction");
                }
            }
        }

        public DevicesControlViewModel(ViewProperties viewProperties)
        {
            ViewProperties = viewProperties;
        }

        public void InitDevices(Implementation.LatestActions latestActions)
        {
            try
            {
                // A null argument leaves the previous devices and _latestActions untouched.
                if (null == latestActions)
                    return;

                _latestActions = latestActions;

                // Each device resolves independently, and a device with no usable action becomes
                // null and is left out of the copied text. An exception escaping one call is
                // logged and skips the remaining assignments.
                LeftSelectionAction = GetDeviceAction(_latestActions.LeftSelection, SERIAL_NUMBER_START_INDEX, SERIAL_NUMBER_END_INDEX);
                RightSelectionAction = GetDeviceAction(_latestActions.RightSelection, SERIAL_NUMBER_START_INDEX, SERIAL_NUMBER_END_INDEX);
                RemoteControlAction = GetDeviceAction(_latestActions.RemoteControl, SERIAL_NUMBER_REMOTE_START_INDEX, SERIAL_NUMBER_REMOTE_END_INDEX);
            }
            catch (Exception e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.DevicesControlViewModel.InitDevices(): " + e);
            }
        }

        private void OnCopyToClipboardCommand(object obj)
        {
            try
            {
                StringBuilder content = new StringBuilder();

                // The right ear is written before the left, and each block ends with a blank line.
                // The fitting date uses the current culture's month abbreviations, and its "/" is
                // replaced by that culture's date separator.
                if (RightSelectionAction != null)
                {
                    content.AppendFormat("{0}: {1}\n", DefaultConfigurationData.GetResourceByName("MiscRes:tbDevicesRightEar"), RightSelectionAction.TypeName);
                    content.AppendFormat("{0}: {1}\n", DefaultConfigurationData.GetResourceByName("MiscRes:tbDevicesSN"), RightSelectionAction.SerialNumber);
                    content.AppendFormat("{0}: {1}\n\n", DefaultConfigurationData.GetResourceByName("MiscRes:tbDevicesFitting"), RightSelectionAction.Action.CreateDate.ToString("dd/MMM/yyyy", Thread.CurrentThread.CurrentCulture));
                }

                if (LeftSelectionAction != null)
                {
                    content.AppendFormat("{0}: {1}\n", DefaultConfigurationData.GetResourceByName("MiscRes:tbDevicesLeftEar"), LeftSelectionAction.TypeName);
                    content.AppendFormat("{0}: {1}\n", DefaultConfigurationData.GetResourceByName("MiscRes:tbDevicesSN"), LeftSelectionAction.SerialNumber);
                    content.AppendFormat("{0}: {1}\n\n", DefaultConfigurationData.GetResourceByName("MiscRes:tbDevicesFitting"), LeftSelectionAction.Action.CreateDate.ToString("dd/MMM/yyyy", Thread.CurrentThread.CurrentCulture));
                }

                if (RemoteControlAction != null)
                {
                    // Unlike the ear blocks, the remote lines have no space after the colon and no
                    // date.
                    content.AppendFormat("{0}:{1}\n", DefaultConfigurationData.GetResourceByName("MiscRes:tbDevicesRemote"), RemoteControlAction.TypeName);
                    content.AppendFormat("{0}:{1}\n", DefaultConfigurationData.GetResourceByName("MiscRes:tbDevicesSN"), RemoteControlAction.SerialNumber);
                }

                // Trim removes the trailing newlines of the last block.
                Clipboard.SetText(content.ToString().Trim());
            }
            catch (Exception e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.DevicesControlViewModel.OnCopyToClipboardCommand(): " + e);
            }
        }

        public void OnCollapsedAction(object obj)
        {
            try
            {
                ViewProperties.DevicesControlHeight = new GridLength(35, GridUnitType.Pixel);
            }
            catch (Exception e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.DevicesControlViewModel.OnCollapsedAction(): " + e);
            }
        }

        public void OnExpandedAction(object obj)
        {
            try
            {
                ViewProperties.DevicesControlHeight = new GridLength(1, GridUnitType.Star);
            }
            catch (Exception e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.DevicesControlViewModel.OnExpandedAction(): " + e);
            }
        }

        /// <summary>
        /// Returns null when the action is missing, when its public data is missing, when its
        /// format is 0, or when conversion fails or yields nothing. Otherwise it builds a
        /// DeviceAction from the converted action.
        /// </summary>
        private Implementation.DeviceAction GetDeviceAction(Action action, int serialStartIndex, int serialEndIndex)
        {
            Implementation.DeviceAction deviceAction = null;

            if (null == action)
                return deviceAction;

            if (null == action.PublicData)
                return deviceAction;

            if (action.DataType.Format == 0)
            {
                return null;
            }

            Action convAction;
            // Formats 100 through 199 are used as they are. Any other format, such as 50 or 200,
            // is converted to format 100 before the byte ranges are read.
            if (action.DataType.Format < 100 || action.DataType.Format > 199)
            {
                try
                {
                    // A conversion error is logged and the device is treated as absent, so
                    // InitDevices is not aborted.
                    action.ConvertData(100, out convAction);
                    if (null == convAction)
                        return null;
                }
                catch (Exception e)
                {
                    l.log.Error("BusinessSystemControlsLibrary.ViewModel.DevicesControlViewModel.GetDeviceAction(): " + e);
                    return null;
                }
            }
            else
            {
                convAction = action;
            }

            // Bytes are read from the converted action, and that converted action, not the
            // original, is what gets passed to the new DeviceAction.
            var publicData = convAction.PublicData;
            var typeName = Helper.ByteArrayToString(publicData, TYPENAME_START_INDEX, TYPENAME_END_INDEX);
            var deviceSerialNumber = Helper.ByteArrayToString(publicData, serialStartIndex, serialEndIndex);
            deviceAction = new Implementation.DeviceAction(typeName, deviceSerialNumber, convAction);

            return deviceAction;
        }
    }
}
