/*
 * Serves as a static bridge between the journal UI and the Noah module API, keeping the connected
 * ModuleAPI, the loaded journal entries and the UI's sort, filter, archive and print selection in
 * static fields. The usual order is LoadConfigFile to set up log4net and the configuration, then
 * ConnectNoah to connect under ModuleID and subscribe to host notifications, then
 * LoadJournalForCurrentPatient. That last call scans the current patient's sessions for journal
 * actions and sorts, filters and re-indexes them into JournalEntries. Deleting removes Noah
 * actions through their parent Actions collection, and saving is left to JournalEntry itself.
 * Because all state is static, everything in the process shares one connection, one journal list
 * and one sort order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privevex.Noah.Modules;
using Privevex.Noah.JournalModule.Logic.Enums;
using Privevex.Noah.JournalModule.Logic.Properties;
using System.ComponentModel;
using System.Diagnostics;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using System.ServiceProcess;
using System.Security.Principal;
using System.IO;
using log4net;
using System.Collections;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Resources;
using log4net.Core;
using log4net.Repository;
using System.Windows.Forms;
using WPFLocalizeExtension.Engine;
using Action = Privevex.Noah.Modules.Action;

namespace Privevex.Noah.JournalModule.Logic
{
	/// <summary>
	/// Logic of Journal module
	/// </summary>
	public static class JournalModuleLogic
	{
		/// <summary>
		/// Runs once, before the class is first used, and stores the process id in the log4net
		/// global context so log layouts can print it as the PID property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static JournalModuleLogic()
		{
			GlobalContext.Properties["PID"] = Process.GetCurrentProcess().Id.ToString();
		}

		#region Properties

		/// <summary>
		/// Specifies which Sort Column should be used for sorting
		/// </summary>
		public static SortField? SortingColumn
		{
            // Null means no column was chosen, and LoadJournalForCurrentPatient then sorts by
            // date, newest first.
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return mvarSortField; }
            [MethodImpl(MethodImplOptions.NoInlining)]

            set { mvarSortField = value; }
		}

		/// <summary>
		/// Specifies in which direction the list sorted (asc or desc)
		/// </summary>
		public static ListSortDirection SortingDirection
		{
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return mvarListSortDirection; }
            [MethodImpl(MethodImplOptions.NoInlining)]

            set { mvarListSortDirection = value; }
		}

        /// <summary>
        /// Specifies the kind of filtering enabled/disabled
        /// </summary>
        public static String FilterString
        {
            // Any value other than null or empty makes LoadJournalForCurrentPatient keep only the
            // entries whose JournalEntry.Contains returns true for this string.
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return mvarFilterString; }
            [MethodImpl(MethodImplOptions.NoInlining)]

            set { mvarFilterString = value; }
        }

        /// <summary>
        /// Property to set selected Entry for printing
        /// This property set before printing
        /// </summary>
        public static JournalEntry SelectedEntryToPrint
        {
            // Only stored here; nothing in this class reads it, so whoever prints must set it
            // first.
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return mvarSelectedEntryToPrint; }
            [MethodImpl(MethodImplOptions.NoInlining)]

            set { mvarSelectedEntryToPrint = value; }
        }

		#endregion


		#region public methods

        /// <summary>
        /// Load config file for debugging purpose
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadConfigFile()
        {
            // Errors from any step are caught below and only traced, so a failed load never stops
            // the caller.
            try
            {
                TraceEvent(
                    "Journaling Module",
                    "Loading config file",
                    EventLogEntryType.Information);

                /*Allow configuration for unregistered dll
                 https://stackoverflow.com/questions/2712361/does-there-any-way-to-change-the-physical-path-of-app-config-file-in-c-sharp-app
                 */
                var configFile = Assembly.GetEntryAssembly().Location + ".config";
                // Only the file name is kept, so the file is always looked up in the shared
                // folder, wherever the host executable is installed.
                var configPath = Path.GetFileName(configFile);
                // This gives CommonApplicationData\Noah\SRV\App.exe.config, with the platform's
                // own directory separator.
                string fileConfigPath = Path.Combine(
                       Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                       string.Format(@"Noah{0}SRV{0}{1}", Path.DirectorySeparatorChar, configPath));

                TraceEvent(
                    "Journaling Module",
                    "Config file path resolved",
                    EventLogEntryType.Information);

                FileInfo configFileInfo = new FileInfo(fileConfigPath);

                // If the file is missing, logging and configuration are left as they were, and
                // only the final info line below runs.
                if (configFileInfo.Exists)
                {
                    TraceEvent(
                        "Journaling Module",
                        "Config file found",
                        EventLogEntryType.Information);

                    ILoggerRepository repo = LogManager.GetRepository();

                    // ConfigureAndWatch makes log4net re-read the file whenever it changes on
                    // disk, so logging can be changed without a restart.
                    log4net.Config.XmlConfigurator.ConfigureAndWatch(repo, configFileInfo);

                    TraceEvent(
                        "Journaling Module",
                        "Logging configured",
                        EventLogEntryType.Information);

                    // Points the DataDirectory app-domain value at the config file's folder, so
                    // connection strings that use the DataDirectory placeholder resolve there.
                    AppDomain.CurrentDomain.SetData(
                         "DataDirectory",
                         Path.GetDirectoryName(fileConfigPath));

                    // The next steps reach private members of ConfigurationManager by name through
                    // reflection, and each lookup is checked so the reset is skipped if a member
                    // is not found.
                    FieldInfo[] fiArray = null;
                    Type configurationManagerType = typeof(ConfigurationManager);
                    Type initStateType = configurationManagerType.GetNestedType("InitState", BindingFlags.NonPublic);

                    if (initStateType != null)
                    {
                        TraceEvent(
                            "Journaling Module",
                            "Configuration state type found",
                            EventLogEntryType.Information);
                        fiArray = initStateType.GetFields();
                    }

                    FieldInfo initStateInfo = configurationManagerType.
                        GetField("s_initState", BindingFlags.NonPublic | BindingFlags.Static);
                    FieldInfo configSystemInfo = configurationManagerType.
                        GetField("s_configSystem", BindingFlags.NonPublic | BindingFlags.Static);

                    if (initStateInfo != null && configSystemInfo != null && fiArray != null)
                    {
                        TraceEvent(
                            "Journaling Module",
                            "Resetting configuration system",
                            EventLogEntryType.Information);
                        // Writes the value of the second field returned for the nested InitState
                        // type into s_initState and sets s_configSystem to null. This resets the
                        // state ConfigurationManager keeps in those two static fields, and fiArray
                        // must hold at least two fields for this to work.
                        initStateInfo.SetValue(null, fiArray[1].GetValue(null));
                        configSystemInfo.SetValue(null, null);
                    }

                    // These calls run right after the reset so the configuration is read again at
                    // once; their return values are not used.
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    ConfigurationManager.GetSection("appSettings");
                }

                // Goes to log4net and runs whether or not the file was found.
                log.Info("Config file loading finished");
            }
            catch (Exception ex)
            {
                TraceEvent(
                        "Journaling Module",
                       ex.Message,
                        EventLogEntryType.Error);
                // Only one level of inner exception is traced.
                if (ex.InnerException != null)
                {
                    TraceEvent(
                          "Journaling Module",
                         ex.InnerException.Message,
                          EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Writes through System.Diagnostics.Trace rather than log4net, so it works before logging
        /// is configured; for example it prints "[Journaling Module]Loading config file
        /// (Information)".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TraceEvent(String strMyApp, String strEvent, EventLogEntryType eventLogEntryType)
        {
            Trace.WriteLine(string.Format("[{0}]{1} ({2})", strMyApp, strEvent, eventLogEntryType));
        }

          /// <summary>
        /// Id of Journal module
        /// </summary>        
        public static int ModuleID
        {
            // The manufacturer id fills the upper 16 bits and the module id the lower ones: (1 <<
            // 16) + 40 = 65536 + 40 = 65576.
            [MethodImpl(MethodImplOptions.NoInlining)]


            get { return (ManufacturerId << 16) + ManufacturerModuleId; }
        }

        /// <summary>
        /// Connects to the host under ModuleID and, if the host reports a missing App.config,
        /// registers the module and tries once more. The ModuleAPI instance is created only if none
        /// exists yet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConnectNoah(ICallbackHandler callbackHandler)
        {
            try
            {
                if (log.IsDebugEnabled) { log.DebugFormat("Enter ConnectNoah. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }

                if (mvarModuleAPI == null)
                {
                    mvarModuleAPI = new ModuleAPI();
                }
                try
                {
                    ModuleAPI.Connect(ModuleID, callbackHandler);
                }
                catch (Exception ex)
                {
                    // Only an InvalidOperationException whose message mentions App.config leads to
                    // registration and a retry. If the retry throws, the outer catch logs it and
                    // rethrows it.
                    if (ex is System.InvalidOperationException && ex.Message.Contains("App.config"))
                    {
                        JournalModuleUtility.RegisterJournalModule();
                        ModuleAPI.Connect(ModuleID, callbackHandler);

                    }
                    else
                    {
                        log.Fatal(ex);
                        throw;
                    }
                }

                // Subscribes only after Connect succeeds, so host notifications such as exit and
                // language changes reach EventPublisher_Notify.
                ModuleAPI.EventPublisher.Notify += new EventHandler(EventPublisher_Notify);
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                throw;
            }
			finally
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Exit ConnectNoah. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }
			}
		}

		/// <summary>
		/// Checks, if a given module id belongs to Noah 4 Action or a Journal Plugin
		/// </summary>
		/// <param name="moduleId">Module ID</param>
		/// <returns>True, if module id belongs to Noah 4 Action</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNoah4Action(int moduleId)
		{
			// Uses the same formula as ModuleID, so only 65576 returns true.
			return moduleId == ((JournalModuleLogic.ManufacturerId << 16) + JournalModuleLogic.ManufacturerModuleId);
		}

		/// <summary>
		/// Gets the launchinfo structure containing all startup-parameters
		/// </summary>
		/// <returns>LaunchInfo structure</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static LaunchInfo GetLaunchInfo()
		{
			// Creates the API object on demand so the launch info can be read before ConnectNoah.
			if (mvarModuleAPI == null) mvarModuleAPI = new ModuleAPI();
			return mvarModuleAPI.GetLaunchInfo();
		}

		/// <summary>
		/// Disconnect noah, unregister the plugin
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void DisconnectNoah()
		{
			try
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Enter DisconnectNoah. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }

				// Clearing the field means a later ConnectNoah or GetLaunchInfo builds a fresh
				// ModuleAPI; calling this again is a no-op.
				if (mvarModuleAPI != null)
				{
					mvarModuleAPI.Disconnect();
					mvarModuleAPI = null;
				}
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Exit DisconnectNoah. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }
			}
		}

		/// <summary>
		/// Deletes all orphaned "uploaded file" noah actions, being left when an entry
		/// is deleted, that has an attached file.
		/// </summary>
		/// <param name="attachedFile">Attached file of the action to delete</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteUnusedActions(AttachedFile attachedFile)
		{
			try
			{
				// Does nothing when there is no API or no current patient. Removals are collected
				// first and done after the scan, so the Actions collections are not changed while
				// they are being walked.
				if (log.IsDebugEnabled) { log.DebugFormat("Enter DeleteUnusedActions. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }

				//look through the journal entries and find all with attached files with the same name and id.
				if (ModuleAPI != null && ModuleAPI.CurrentPatient != null)
				{
					List<Action> toRemove = new List<Action>();

					// This filter is built but never passed anywhere in this method.
					SessionFilter sessionFilter = new SessionFilter();
					DataType dataType = new DataType();
					dataType.FormatExt = 0;
					dataType.Code = AttachedFile.AttachedFileCode;
					dataType.Format = 0;

					sessionFilter.DataTypes = new DataTypes();
					sessionFilter.DataTypes.Add(dataType);

					Sessions sessions = (Sessions)ModuleAPI.CurrentPatient.Sessions;
					foreach (Session session in sessions)
					{
						Actions actions = (Actions)session.Actions;

						//go through the session and find the file actions.
						for (int k = 0; k < actions.Count; k++)
						{
							Action action = session.Actions[k];

							// Considers only actions written by this module whose data type code
							// is the attached-file code.
							if (action.ModuleId == (ManufacturerId << 16) + ManufacturerModuleId)
							{
								if (action.DataType != null)
								{
									if (action.DataType.Code == AttachedFile.AttachedFileCode)
									{
                                        // The private data is read as the 16 bytes of a Guid and
                                        // is skipped when it is null or empty.
                                        byte[] ba = (byte[]) action.GetPrivateData();

                                        if (ba != null && ba.Length > 0)
                                        {

                                            Guid guid = new Guid(ba);

                                            foreach (KeyValuePair<int, JournalEntry> keyValuePair in JournalEntries)
                                            {
                                                JournalEntry journalEntry = keyValuePair.Value;

                                                //look for this attached file in the journal data
                                                if (journalEntry.AttachedFiles != null)
                                                {
                                                    foreach (AttachedFile journalEntryAttachedFile in journalEntry.AttachedFiles)
                                                    {
                                                        //same file id, visible action with the same file name.
                                                        if (journalEntryAttachedFile.ID == attachedFile.ID && guid == attachedFile.ID &&
                                                            !action.Hidden &&
                                                            action.Description == attachedFile.FileName)
                                                        {
                                                            toRemove.Add(action);
                                                            log.WarnFormat("Found file attached in journal data: ID = {0}", guid);
                                                        }
                                                    }
                                                }
                                            }
                                        }
									}
								}
							}
						}
					}

					foreach (Action action in toRemove)
					{
						// Each action is removed through its parent collection by id.
						DeleteNoahAction(action.Parent, action.Id);
					}
				}
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Exit DeleteUnusedActions. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }
			}
		}

		/// <summary>
		/// Load journal entries for the current selected patient
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadJournalForCurrentPatient()
		{
			try
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Enter LoadJournalForCurrentPatient. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }

				// The dictionary is rebuilt on every call, and references obtained earlier through
				// JournalEntries keep the old one.
				mvarJournalEntries = new Dictionary<int, JournalEntry>();

				//search Noah actions for action data containing journal entries
				if (ModuleAPI != null && ModuleAPI.CurrentPatient != null)
				{
                    Sessions sessions= (Sessions)ModuleAPI.CurrentPatient.Sessions;
                    // Walks the sessions from last to first, and the keys follow the order in
                    // which matching actions are found.
                    for( int i = sessions.Count; i > 0; i--)
                    {                
                        Session session = sessions[i-1]; 
						Actions actions = (Actions)session.Actions;
						if (actions != null)
						{
							for (int k = 0; k < actions.Count; k++)
							{
								Action action = session.Actions[k];
								if (action.DataType != null)
								{
									// Only actions with data type code 256 and format 100 count as
									// journal entries.
									if (
										action.DataType.Code == JournalEntryCode
										&& action.DataType.Format == JournalEntryFormat
										)
									{
										JournalEntry journalEntry = new JournalEntry(ModuleID, action);
										mvarJournalEntries.Add(mvarJournalEntries.Count, journalEntry);
									}
								}
							}
						}
					}
				}
				else
				{
					// With no API or no patient, the message is thrown, then logged as fatal and
					// rethrown by the catch below.
					throw new Exception(Resources.ERR_NO_PATIENT_FOUND);
				}

				var tempJournalEntries = new Dictionary<int, JournalEntry>();

				IOrderedEnumerable<KeyValuePair<int, JournalEntry>> entries = null;
				//sorting
				if (SortingColumn == null
					|| (SortingColumn == SortField.Date && SortingDirection == ListSortDirection.Descending))
				{
					entries = mvarJournalEntries.OrderByDescending(entry => entry.Value.Date);
				}
				else if (SortingColumn == SortField.Date && SortingDirection == ListSortDirection.Ascending)
				{
					entries = mvarJournalEntries.OrderBy(entry => entry.Value.Date);
				}
				else if (SortingColumn == SortField.Subject && SortingDirection == ListSortDirection.Descending)
				{
					entries = mvarJournalEntries.OrderByDescending(entry => entry.Value.Subject).ThenByDescending(entry => entry.Value.Date);
				}
				else if (SortingColumn == SortField.Subject && SortingDirection == ListSortDirection.Ascending)
				{
					entries = mvarJournalEntries.OrderBy(entry => entry.Value.Subject).ThenByDescending(entry => entry.Value.Date);
				}

				//Filter by filter string
				if (entries != null)
				{ 
					//Filter empty
					if (string.IsNullOrEmpty(mvarFilterString))
					{
						foreach (KeyValuePair<int, JournalEntry> keyValuePair in entries)
						{ 
							// The keys are the insertion indexes from the scan and are added in
							// sorted order. The rebuild at the end later replaces them with
							// positions.
							tempJournalEntries.Add(keyValuePair.Key, keyValuePair.Value); 
						} 
					}
					//filter options
					else
					{
						foreach (KeyValuePair<int, JournalEntry> keyValuePair in entries)
						{
							//Apply Filter on the entry
							if (keyValuePair.Value.Contains(mvarFilterString))
							{
								tempJournalEntries.Add(keyValuePair.Key, keyValuePair.Value);
							} 
						} 
					}  
				}

				List<JournalEntry> newList = new List<JournalEntry>();

				foreach (KeyValuePair<int, JournalEntry> keyValuePair in tempJournalEntries)
				{
					// Each kept entry is followed by its archived versions when
					// ShowArchivedEntries is on, so archived entries sit right under the entry
					// they belong to.
					newList.Add(keyValuePair.Value);

					//Add archived entries if needed
					if (ShowArchivedEntries)
					{
						//retrieve archived actions from the loaded entries 
						List<JournalEntry> tmpJournalEntryList = GetListWithArchiveJournalItems(keyValuePair.Value, entries.ToList());

						//add archived ones backwards
						for (int i = tmpJournalEntryList.Count - 1; i >= 0; i--)
						{
							newList.Add(tmpJournalEntryList[i]);
						}
					}
				}

				// Re-keys the final list as 0..n-1, so after this call a key is the entry's
				// position in the displayed order.
				mvarJournalEntries = new Dictionary<int, JournalEntry>();

				if (newList != null)
				{
					for (int k = 0; k < newList.Count; k++)
					{
						mvarJournalEntries.Add(k, newList[k]);
					}
				} 
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Exit LoadJournalForCurrentPatient. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }
			}
		}

		/// <summary>
		/// Wraps each archived action of the entry's Noah action in a new JournalEntry marked
		/// IsArchived. It returns an empty list when the entry has no action or no archived
		/// actions, and the second parameter is not read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static List<JournalEntry> GetListWithArchiveJournalItems(JournalEntry e, IEnumerable<KeyValuePair<int, JournalEntry>> listOfEntries)
		{
			var archivedListOfEntries = new List<JournalEntry>();

			if (e.Action != null && e.Action.GetArchivedActionsCount() > 0)
			{
				List<Action> archivedActions = e.Action.GetArchivedActions();

				foreach (Action action in archivedActions)
				{
					JournalEntry entry = new JournalEntry(ModuleID, action);
					entry.IsArchived = true; 

					archivedListOfEntries.Add(entry);
				}
			}

			return archivedListOfEntries;

		}

		/// <summary>
		/// Gets the noah action with a given id
		/// </summary>
		/// <param name="id">Action id</param>
		/// <returns>Action with given id or null, if action was not found</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static Action GetActionByID(int id)
		{
			if (log.IsDebugEnabled) { log.DebugFormat("Enter GetActionByID: {0}.", MethodBase.GetCurrentMethod().Name); }

			Sessions sessions;
			int iSessionCount;
			Action action;
			Session session;
			Actions actions;
			int j;

			if (ModuleAPI != null && ModuleAPI.CurrentPatient != null)
			{
				// Searches from the last session to the first and returns the first action whose
				// id matches, so if ids repeat, later sessions win.
				sessions = (Sessions)ModuleAPI.CurrentPatient.Sessions;

				iSessionCount = sessions.Count;

				while (iSessionCount > 0)
				{
					session = sessions[iSessionCount - 1];

					actions = (Actions)session.Actions;

					for (j = 0; j < actions.Count; j++)
					{

						action = session.Actions[j];

						if (action.Id == id)
						{
							if (log.IsDebugEnabled)
							{
								log.DebugFormat("Exit GetActionByID: Id should be {0}.", new object[] { id.ToString() });
							}

							return action;
						}
					}

					iSessionCount--;

				}
			}

			// Also reached when there is no API or no current patient, so null means either not
			// found or nothing to search.
			if (log.IsDebugEnabled) { log.DebugFormat("Exit GetActionByID: Found no action.", new object[] { }); }

			return null;
		}

		/// <summary>
		/// Saves a normal journal entry
		/// </summary>
		/// <param name="journalEntry">Entry to save</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveJournalEntry(JournalEntry journalEntry)
		{
			try
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Enter SaveJournalEntry. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }

				// Saving is left entirely to the entry; this wrapper only adds logging.
				journalEntry.SaveEntry();

			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Exit SaveJournalEntry. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }
			}
		}

		/// <summary>
		/// Deletes a normal journal entry
		/// </summary>
		/// <param name="journalEntry">Entry to delete</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteJournalEntry(JournalEntry journalEntry)
		{
			try
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Enter DeleteJournalEntry. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }

				//Get at first the Action
				Action action = journalEntry.Action;

				//Check, if a file was attached to this action -> delete the action
				//which contains the file
				if (journalEntry.AttachedFiles != null)
				{
					// The actions holding attached files are removed before the entry's own
					// action. An attached file with no FileAction or no parent is skipped.
					foreach (AttachedFile a in journalEntry.AttachedFiles)
					{
						if (a.FileAction != null && a.FileAction.Parent != null)
						{
							//Delete action with file in it
							DeleteNoahAction(a.FileAction.Parent, a.FileAction.Id);
						}
					}
				}

				//Now delete the journal Entry itself
				DeleteNoahAction(action.Parent, action.Id);
			}
			catch (InvalidOperationException ex)
			{
				// An InvalidOperationException is logged with the no-patient message before being
				// rethrown, and all other exceptions are logged as fatal.
				log.ErrorFormat(Resources.ERR_NO_PATIENT_FOUND, ex);
				throw;
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Exit DeleteJournalEntry. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }
			}
		}

		/// <summary>
		/// Opens a dialog to choose the patient
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ChoosePatient()
		{
			try
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Enter ChoosePatient. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }

				int piPatientId;
				// Passing null patient info makes the host let the user choose the patient. The
				// chosen patient id is discarded, and only the success flag is returned.
				bool isSuccessful = ModuleAPI.SetPatientByInfo(null, out piPatientId);//pvarPidParams = null - set patient by dialog
				return isSuccessful;
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Exit ChoosePatient. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }
			}
		}

		/// <summary>
		/// Gets the language of Noah
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static int getLanguageOfNoah()
		{
			int result;
			try
			{
				// Returns the host's current language id as a number; failures are logged as fatal
				// and rethrown.
				int noahLang = ModuleAPI.LanguageId;

				result = noahLang;
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			return result;
		}

		#endregion

		#region private methods

		/// <summary>
		/// Handles host notifications subscribed in ConnectNoah: an exit notification disconnects,
		/// and a language change sets the localization culture from the host's language id.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public static void EventPublisher_Notify(object sender, EventArgs e)
		{
			try
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Enter EventPublisher_Notify. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }

				//Check for Noah termination
				NotifyEventArgs args = e as NotifyEventArgs;
				if (args != null)
				{
					if (args.Notification == NotificationType.NOTIFY_NOAH_EXIT)
					{
						DisconnectNoah();
					}

					if (args.Notification == NotificationType.NOTIFY_LANGUAGE_CHANGED)
					{
						LocalizeDictionary.Instance.Culture = new CultureInfo(ModuleAPI.LanguageId);
					}
				}
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled) { log.DebugFormat("Exit EventPublisher_Notify. ThreadID is {0}", MethodBase.GetCurrentMethod().Name); }
			}
		}

		/// <summary>
		/// The parent object is cast to Actions and the action with that id is removed from it;
		/// this is used for both journal entries and attached-file actions.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void DeleteNoahAction(object actions, int actionId)
		{
			((Actions)actions).Remove(actionId);
		}

		#endregion

		#region private properties


		/// <summary>
		/// Set by ConnectNoah or GetLaunchInfo and set to null again by DisconnectNoah. Most
		/// methods check it for null before use.
		/// </summary>
		private static ModuleAPI mvarModuleAPI = null;
		public static ModuleAPI ModuleAPI
		{
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return mvarModuleAPI; }
            [MethodImpl(MethodImplOptions.NoInlining)]

            set { mvarModuleAPI = value; }
		}

		/// <summary>
		/// Returns the Id of Noah Manufacturer
		/// </summary>
		public static int ManufacturerId
		{
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return mvarManufacturerId; }
		}

		/// <summary>
		/// Returns the ModuleId of JournalModule
		/// This is a static value, registered on creation
		/// 04.08.2009
		/// </summary>
		public static int ManufacturerModuleId
		{
            [MethodImpl(MethodImplOptions.NoInlining)]


            get { return mvarManufacturerModuleId; }
		}


		/// <summary>
		/// Returns the name of the Journal module, which is the name of its dll
		/// </summary>
		public static string ModuleName
		{
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return typeof(JournalModuleLogic).Assembly.GetName().Name; }
		}

		/// <summary>
		/// Each Action which is a Journal Entry contains a Data Type
		/// CODE (a Description this Entry belongs to)
		/// FORMAT (the type of this Entry)
		/// 
		/// Data Type CODE 256, FORMAT 100 is defined for Journal Action
		/// </summary>
		public const int JournalEntryCode = 256;
		public const int JournalEntryFormat = 100;

		/// <summary>
		/// Code of the host's callback telling that the journal items are committed
		/// </summary>
		public const int JournalItemCommitted = 1;

		/// <summary>
		/// List of Journal Entries in Dictionary format
		/// </summary>
		public static IEnumerable<KeyValuePair<int, JournalEntry>> JournalEntries
		{
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return mvarJournalEntries.AsEnumerable(); }
		}

        /// <summary>
        /// Stores Journal Entries in in Dictionary
        /// </summary>
        private static Dictionary<int, JournalEntry> mvarJournalEntries = null;

        /// <summary>
        /// Stores current selected entry to print
        /// </summary>
        private static JournalEntry mvarSelectedEntryToPrint = null;

		/// <summary>
		/// Specifies if user may edit older entries
		/// </summary>
		public static bool CanEditOldEntries
		{
            // Read from the host on every access, so it needs a connected ModuleAPI.
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return ModuleAPI.EditOldActionsAllowed; }
		}

		/// <summary>
		/// Specifies if user wants to see archived journal entries
		/// </summary>
		public static bool ShowArchivedEntries
		{
            // Read by LoadJournalForCurrentPatient, so a change shows only after the journal is
            // loaded again.
            [MethodImpl(MethodImplOptions.NoInlining)]

            get { return mvarShowArchivedEntries; }
            [MethodImpl(MethodImplOptions.NoInlining)]

            set { mvarShowArchivedEntries = value; }
		}

        /// <summary>
        /// Specifies if user want to Enabled Search feature based on typed keys
        /// </summary>
        public static bool RealTimeSearchEnabled { get => mvarRealTimeSearchEnabled; set => mvarRealTimeSearchEnabled = value; }
        #endregion

        #region private variables
        /// <summary>
        /// One logger is shared by all methods of this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(JournalModuleLogic));

        /// <summary>
        /// Together with the next constant, this makes up ModuleID 65576 and the action ownership
        /// check used in DeleteUnusedActions.
        /// </summary>
        private const int mvarManufacturerId = 1;
        private const int mvarManufacturerModuleId = 40;

        /// <summary>
        /// Archived entries are hidden until the UI turns this on.
        /// </summary>
        private static bool mvarShowArchivedEntries = false;
        /// <summary>
        /// Defaults to enabled; it is only stored here and is not read by this class.
        /// </summary>
        private static bool mvarRealTimeSearchEnabled = true;

        /// <summary>
        /// Stays null until the UI picks a column, which gives the default newest-first date order.
        /// </summary>
        private static SortField? mvarSortField;
		/// <summary>
		/// Descending by default, which matches the default date sort.
		/// </summary>
		private static ListSortDirection mvarListSortDirection = ListSortDirection.Descending;
		/// <summary>
		/// Empty by default, so no filtering happens until a filter string is set.
		/// </summary>
		private static String mvarFilterString = string.Empty;

		#endregion
	}
}
