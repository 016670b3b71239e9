/*
 * Holds the journal window's message codes, its user32 window functions and its state fields. The
 * functions can find a top-level window, show or restore it, and bring it to the front. The fields
 * track the window's mode, patient, layout sizes, sort column, search popup, timer, new-entry
 * state and entry list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Threading;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Controls;
using BusinessSystemExternalControlsLibrary.ViewModel;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Logic.Enums;
using Privevex.Noah.Modules;
using Microsoft.Windows.Controls;
using JournalEntry = Privevex.Noah.JournalModule.Logic.JournalEntry;

namespace Privevex.Noah.JournalModule.UI
{
	public partial class JournalWindow : Window, ICallbackHandler
	{
		#region Constants
		private const int HIWORD_MASK = 0x7FFF;
		private const int USER_MESSAGE_BASE = 1000;
		private const int WM_USER_DETACH_TAB_LIST_VIEW = 0;
		private const int WM_USER_ATTACH_TAB_LIST_VIEW = 1;
		private const int WM_USER_DETACH_TAB_JOURNAL_VIEW = 2;
		private const int WM_USER_ATTACH_TAB_JOURNAL_VIEW = 3;
		private const int WM_USER_WINDOW_CLOSED = 4;
		private const int WM_USER_NEW_ENTRY_ADDED = 5;
		private const int WM_USER_PATIENT_CHANGED_EVENT = 9;
		private const int WM_USER_CLOSE_WINDOW = 10;
		#endregion

		#region Methods

		/// <summary>
		/// The user32 functions below take a native window handle, not a WPF Window object.
		/// </summary>
		[DllImport("user32.dll")]
		static extern bool SetForegroundWindow(IntPtr hWnd);

		/// <summary>
		/// Unlike ShowWindow, ShowWindowAsync posts the show command to the window's own thread and
		/// returns without waiting for it.
		/// </summary>
		[DllImport("user32.dll")]
		static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// IsIconic returns true while the window is minimized.
		/// </summary>
		[DllImport("user32.dll")]
		static extern bool IsIconic(IntPtr hWnd);

		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// FindWindow returns a zero handle when no top-level window matches; a null class name
		/// matches any class.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		#endregion

		#region Fields
		/// <summary>
		/// Nullable, so unlike _mode it can also hold no mode at all.
		/// </summary>
		private JournalWindowMode? _currentMode;
		private JournalWindowMode _mode;
		/// <summary>
		/// Nullable, so it can hold no patient as well as a patient id.
		/// </summary>
		private int? _patID;
		private double _RTBHolderHeight = 0;
		private double _ctrlAttachedFilesWidth = 0;
		private GridViewColumnHeader _mCurSortColumn = null;
		private Popup _srchBarPopup;
		private System.Windows.Threading.DispatcherTimer _ticker = null;
		private bool _inNewMode = false;
		private bool _ignoreModeChangeMesg = false;
		private int? _entryIdInNewMode;
		private int _frozenTopColumnCount = 0;
		private PatientBannerControlViewModel _patientBannerViewModel;
		private bool _isClosing = false;
		private ModuleAPI context;
		private List<JournalEntry> _entryList;
		#endregion

	}
}
