using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Privevex.Noah.Modules;
using log4net;
using System.Text;
using System.Windows.Forms;
using Action = Privevex.Noah.Modules.Action;

namespace Privevex.Noah.JournalModule.Logic
{
	/// <summary>
	/// This class wraps the Noah Action object to give easier access
	/// to the data we are storing
	/// </summary>
	public class JournalEntry
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(JournalEntry));

		private List<AttachedFile> _AttachedFiles;

		private AttachedReferences _AttachedReferences;

		/// <summary>
		/// Creates a new, empty JournalEntry object
		/// </summary>
		public JournalEntry()
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("[Enter] {0}", MethodBase.GetCurrentMethod().Name);
			}

			try
			{
				Body = string.Empty;
				Subject = string.Empty;
				AttachedFiles = new List<AttachedFile>();

				IsArchived = false;
				_AttachedReferences = new AttachedReferences();
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("[Exit] {0}", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Creates a new JournalEntry, populating it with the Action provided
		/// </summary>
		/// <param name="action">Action containing the Journal entry to populate the class</param>
		public JournalEntry(int moduleId, Action action)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("[Enter] {0}", MethodBase.GetCurrentMethod().Name);
			}

			try
			{
				Subject = action.Description;

				//We have to read the contents of the public data, we cannot read it as a string directly,
				//so we have to convert it using the default encoding
				Body = Encoding.Default.GetString((byte[])action.GetPublicData(), 0, ((byte[])action.GetPublicData()).Length);
				Date = action.CreateDate;
				IsArchived = false;

				this._Action = action;

				if (action.ModuleId == moduleId)
				{
					try
					{
						byte[] byteArray = (byte[])action.GetPrivateData();
						if (byteArray != null)
						{
							using (MemoryStream ms = new MemoryStream(byteArray))
							{
								//Now deserialize it
								BinaryFormatter bf = new BinaryFormatter();
								bf.Binder = new AttachedReferencesBinder();

								object o = bf.Deserialize(ms);

								_AttachedReferences = (AttachedReferences)o;

								ms.Close();
							}
						}
					}
					catch (Exception ex)
					{
						log.ErrorFormat("[{0}] Error loading references: {1}", MethodBase.GetCurrentMethod().Name, ex);
						throw new Exception("Error loading references." + Environment.NewLine + "Please try again or contact support.", ex);
					}
				}
				LoadAttachedFiles();
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("[Exit] {0}", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		#region Properties

		/// <summary>
		/// Gets and sets the current note date and time
		/// </summary>
		private DateTime _Date;
		public DateTime Date
		{
			get { return this._Date; }
			set { this._Date = value; }
		}

		/// <summary>
		/// Gets a value indicating if the current instance is a new note
		/// </summary>
		private bool _IsNew = false;
		public bool IsNew
		{
			get { return this._IsNew; }
			set { this._IsNew = value; }
		}

		/// <summary>
		/// Gets and sets the current note body
		/// </summary>
		private string _Body;
		public string Body
		{
			get { return this._Body; }
			set { this._Body = value; }
		}

		/// <summary>
		/// Gets the Body prepared for printing
		/// </summary>
		public string PrintBody
		{
			get { return $" {_Body}"; }
		}

		/// <summary>
		/// Stores the previous body. Body and OldBody are used to know if the body has changed.
		/// </summary>
		private string _OldBody = string.Empty;
		public string OldBody
		{
			get { return this._OldBody; }
			set { this._OldBody = value; }
		}

		/// <summary>
		/// Gets and sets the current note subject
		/// </summary>
		private string _Subject;
		public string Subject
		{
			get { return _Subject; }
			set { this._Subject = value; }
		}

		/// <summary>
		/// Stores the previous subject. Subject and OldSubject are used to know if the subject has changed.
		/// </summary>
		private string _OldSubject = string.Empty;
		public string OldSubject
		{
			get { return _OldSubject; }
			set { this._OldSubject = value; }
		}

		/// <summary>
		/// Gets and sets whether the note is archived
		/// </summary>
		public bool IsArchived { get; set; }

		/// <summary>
		/// Gets and sets the initials of the user who wrote the note
		/// </summary>
		public string UserInitials { get; set; } = string.Empty;

		/// <summary>
		/// Gets and sets whether the note's chart is approved
		/// </summary>
		public bool IsChartApproved { get; set; }

		/// <summary>
		/// Gets and sets whether the note shows its first attached file (a video) when selected
		/// </summary>
		public bool InsertVideo { get; set; }

		/// <summary>
		/// Gets and sets data of the window that shows the note
		/// </summary>
		public object Tag { get; set; }

		/// <summary>
		/// List of attached files for this note
		/// </summary>
		public IEnumerable<AttachedFile> AttachedFiles
		{
			get
			{
				return _AttachedFiles;
			}
			set
			{
				this._AttachedFiles = value.ToList();
			}
		}

		/// <summary>
		/// Gets and sets the Action holding this note
		/// </summary>
		private Action _Action;
		public Action Action 
		{
			get { return _Action; } 
			set 
			{ 
				_Action = value; 
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns the variables to their original state after discarding the changes made to the note
		/// </summary>
		public void ResetText()
		{
			Body = _OldBody;
			Subject = _OldSubject;
		}

		/// <summary>
		/// Method to set the Old data after the save operation
		/// </summary>
		public void SetOldBody()
		{
			_OldBody = Body;
			_OldSubject = Subject;
		}

		/// <summary>
		/// Attaches a file to this note
		/// </summary>
		/// <param name="fileName">details of the file to be attached</param>
		public void AttachFile(string fileName)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("[Enter] {0}", MethodBase.GetCurrentMethod().Name);
			}

			try
			{
				AttachedFile attachFile = new AttachedFile(fileName);
				if (_AttachedFiles == null)
					_AttachedFiles = new List<AttachedFile>();
				_AttachedFiles.Add(attachFile);
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("[Exit] {0}", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Does the search term match on this note
		/// </summary>
		public bool Contains(string stringToCompare)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("[Enter] {0}", MethodBase.GetCurrentMethod().Name);
			}

			try
			{
				//Try to find it in the subject
				if (Subject.IndexOf(stringToCompare, StringComparison.CurrentCultureIgnoreCase) >= 0)
					return true;

				//Extra to avoid null exceptions.
				//Attempt to find it in the body, but stripping it from its RTF components
				var tbBody = _RemoveRTF(Body);

				if (!string.IsNullOrEmpty(tbBody) && tbBody.IndexOf(stringToCompare, StringComparison.CurrentCultureIgnoreCase) >= 0)
					return true;

				//If we didn't find the string there, try to find it on the attached files
				if (_AttachedFiles != null)
					return _AttachedFiles.Any(attachedFile => attachedFile.FileName.IndexOf(stringToCompare, StringComparison.CurrentCultureIgnoreCase) >= 0);

				return false;
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("[Exit] {0}", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Saves the JournalEntry data, subject and AttachedReferences
		/// </summary>
		internal void SaveEntry()
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("[Enter] {0}", MethodBase.GetCurrentMethod().Name);
			}

			try
			{
				var moduleAPI = JournalModuleLogic.ModuleAPI ?? throw new NullReferenceException("ModuleAPI in SaveEntry() is null");
				var currentPatient = moduleAPI.CurrentPatient ?? throw new NullReferenceException("CurrentPatient in SaveEntry() is null");

				//Check to see if the JournalEntry has any AttachedReferences, if it doesn't, create one, or if the Date or Action of the attached reference
				//are different from the JournalEntry (because of a postdated note), update the Reference ID.
				var refID = (Date.Date != DateTime.Today || (Action != null &&
					Action.ModuleId != JournalModuleLogic.ModuleID) || _AttachedReferences == null || _AttachedReferences.JournalEntryID == Guid.Empty) ?
						Guid.NewGuid() :
						_AttachedReferences.JournalEntryID;

				_AttachedReferences = GetAttachedReferences(refID);

				//Check to see if we have any AttachedReferences, if we don't, then don't try to save it, if we do
				//then serialize it
				byte[] byteArray = null;
				if (_AttachedReferences != null)
				{
					using (MemoryStream ms = new MemoryStream())
					{
						//Now serialize it
						BinaryFormatter bf = new BinaryFormatter();
						bf.Serialize(ms, _AttachedReferences);

						byteArray = ms.GetBuffer();
						ms.Close();
					}
				}

				//A new action is created if it's new or it doesn't belong to our module
				if (Action == null || Action.ModuleId != JournalModuleLogic.ModuleID)
				{
					//Create the new empty action.
					Action action = new Action
					{
						DataType = new DataType
						{
							Code = JournalModuleLogic.JournalEntryCode,
							Format = JournalModuleLogic.JournalEntryFormat,
							FormatExt = 0
						},
						Description = Subject,
						Hidden = false,
					};
					//Save the body of the note in the Action Public Data.
					action.SetPublicData(Encoding.Default.GetBytes(Body));
					if (byteArray != null) action.SetPrivateData(byteArray);

					//If the Date is today, we add it to the current session
					//Otherwise we add it to postDate it.
					if (Date.Date == DateTime.Today)
					{
						moduleAPI.CurrentSession.Actions.Add(action);
						//Set the Action to be this Journal Action.
						Action = moduleAPI.CurrentSession.Actions.Last();
					}
					else
					{
						currentPatient.AddNonCurrentAction(Date, action);
						Action = null;
						//Traverse backwards the sessions to find the action we just added
						Sessions sessions = currentPatient.Sessions;
						for (var i = sessions.Count; i > 0; i--)
						{
							Session session = sessions[i - 1];
							Actions actions = session.Actions;

							//In the session get the action we've been working on.
							for (var j = 0; j < actions.Count; j++)
							{
								Action act = session.Actions[j];

								//find the Action we just added
								if (act.ModuleId != JournalModuleLogic.ModuleID ||
									act.DataType.Code != JournalModuleLogic.JournalEntryCode || act.DataType.Format != JournalModuleLogic.JournalEntryFormat || act.CreateDate != Date)
									continue;

								//Set the Action to be this Journal Action.
								Action = act;
								break;
							}
							if (Action != null && Action.Id > 0)
								break;
						}
					}
				}
				else if (moduleAPI.EditOldActionsAllowed)
				{
					//Create the new empty action.
					Action action = new Action
					{
						DataType = new DataType
						{
							Code = JournalModuleLogic.JournalEntryCode,
							Format = JournalModuleLogic.JournalEntryFormat,
							FormatExt = 0
						},
						Description = Subject,
						Hidden = false,
					};
					//Save the body of the note in the Action Public Data.
					action.SetPublicData(Encoding.Default.GetBytes(Body));
					action.SetPrivateData(byteArray);

					//Save the contents of the Journal Entry to the Action.
					Action.Update(action);
				}
				else
				{
					log.Error("The text cannot be updated because old Actions cannot be edited.");
				}

			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("[Exit] {0}", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Get the full list of files attached for this session for that patient
		/// </summary>
		private List<AttachedFile> GetAttachedFiles(Action Action)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("[Enter] {0}", MethodBase.GetCurrentMethod().Name);
			}

			try
			{
				List<AttachedFile> fileList = new List<AttachedFile>();

				Sessions sessions = JournalModuleLogic.ModuleAPI.CurrentPatient.Sessions;

				//Traverse the sessions backwards
				for (int x = sessions.Count; x > 0; x--)
				{
					// Get session and for each get the included actions
					Session session = sessions[x - 1];
					Actions actions = session.Actions;

					//There are no actions, go to the next session
					if (actions == null) continue;

					//There are actions
					for (int i = 0; i < actions.Count; i++)
					{
						//For each action check if it is from this module and of the attached file type,
						//if it is then check if it is referenced by this note
						Action act = session.Actions[i];

						//checks if its belongs to the module
						if (act.ModuleId == JournalModuleLogic.ModuleID && act.DataType != null && act.DataType.Code == AttachedFile.AttachedFileCode)
						{
							Guid fileAction = new Guid();
							var byteArray = act.GetPrivateData();

							if (byteArray != null)
							{
								fileAction = new Guid(byteArray);

								if (_AttachedReferences != null && _AttachedReferences.AttachedFilesIDs != null)
								{
									foreach (Guid attachedFileID in _AttachedReferences.AttachedFilesIDs)
									{
										if (attachedFileID != fileAction)
											continue;

										AttachedFile attachFile = new AttachedFile(act);
										fileList.Add(attachFile);
									}
								}
							}
						}
					}
				}

				return fileList;
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("[Exit] {0}", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Loads the files attached to this note, sorted by file name
		/// </summary>
		private void LoadAttachedFiles()
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("[Enter] {0}", MethodBase.GetCurrentMethod().Name);
			}

			try
			{
				if (_Action != null && JournalModuleLogic.IsNoah4Action(_Action.ModuleId))
				{
					_AttachedFiles = GetAttachedFiles(_Action);
					_AttachedFiles = _AttachedFiles.OrderBy(attachedFile => attachedFile.FileName).ToList();
				}
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("[Exit] {0}", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Get the AttachedReferences used when saving the journals
		/// </summary>
		private AttachedReferences GetAttachedReferences(Guid refID)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("[Enter] {0}", MethodBase.GetCurrentMethod().Name);
			}

			try
			{
				AttachedReferences ret = new AttachedReferences();
				ret.JournalEntryID = refID;

				ret.AttachedFilesIDs = new List<Guid>();

				if (AttachedFiles == null)
					return null;

				//Check how many files we've attached to this JournalEntry
				foreach (AttachedFile attachedFile in AttachedFiles)
				{
					//If it's a new reference, save it
					if (attachedFile.FileAction == null)
					{
						attachedFile.ID = Guid.NewGuid();
						SaveAttachedFile(attachedFile);
					}

					ret.AttachedFilesIDs.Add(attachedFile.ID);
				}

				return ret;
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("[Exit] {0}", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Saves a new attached file
		/// </summary>
		private void SaveAttachedFile(AttachedFile attachedFile)
		{
			if (log.IsDebugEnabled)
			{
				log.DebugFormat("[Enter] {0}", MethodBase.GetCurrentMethod().Name);
			}

			try
			{
				Action action = new Action
				{
					DataType = new DataType
					{
						Code = AttachedFile.AttachedFileCode
					},
					Description = Path.GetFileName(attachedFile.FileName),
					Hidden = false,
				};
				action.SetPublicData(attachedFile.Data);
				action.SetPrivateData(attachedFile.ID.ToByteArray());

				if (Date.Date == DateTime.Today)
				{
					//If the date is today then add it to the current session
					JournalModuleLogic.ModuleAPI.CurrentSession.Actions.Add(action);
				}
				else
				{
					//If it's postdated then add it there.
					JournalModuleLogic.ModuleAPI.CurrentPatient.AddNonCurrentAction(Date, action);
				}
				attachedFile.FileAction = action;
			}
			catch (Exception ex)
			{
				log.Fatal(ex);
				throw;
			}
			finally
			{
				if (log.IsDebugEnabled)
				{
					log.DebugFormat("[Exit] {0}", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Removes the RTF parts of the passed string and returns the result.
		/// </summary>
		private string _RemoveRTF(string myRTF)
		{
			string RetVal;
			using (RichTextBox RTB = new RichTextBox())
			{
				if (myRTF.Contains(@"{\rt"))
				{
					RTB.Rtf = myRTF;
					RetVal = RTB.Text;
				}
				else
				{
					RetVal = myRTF;
				}
			}
			return RetVal;
		}

		#endregion

		/// <summary>
		/// Restricts the types read from stored references to the expected ones
		/// </summary>
		private sealed class AttachedReferencesBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Assembly ownAssembly = typeof(AttachedReferences).Assembly;
				if (new AssemblyName(assemblyName).Name == ownAssembly.GetName().Name)
				{
					Type ownType = ownAssembly.GetType(typeName);
					if (ownType != null)
						return ownType;
				}
				else if (typeName == typeof(Guid).FullName)
					return typeof(Guid);
				else if (typeName == typeof(Guid[]).FullName)
					return typeof(Guid[]);
				else if (typeName.StartsWith("System.Collections.Generic.List`1[[System.Guid,", StringComparison.Ordinal))
					return typeof(List<Guid>);

				throw new SerializationException("Unexpected type in stored references: " + typeName);
			}
		}
	}
}
