/*
 * Flattens a journal entry and the current patient's details into plain string and date properties
 * for a report. The constructor reads the patient from the module API when the object is built, so
 * the patient fields describe whichever patient is current at that moment, and later changes are
 * not picked up. Attached file names are joined into one string.
 */
using System;
using System.Linq;
using Privevex.Noah.Modules;

namespace Privevex.Noah.JournalModule.Logic
{
	public class JournalEntryReportObject
	{
		private String _patientName;
		private String _patientAddress;
		private String _patientNo;
		private String _patientDOB;
		private DateTime _date;
		private String _body;
		private String _subject;
		private String _attachedFiles = String.Empty;
		
		public JournalEntryReportObject(JournalEntry journalEntry)
		{
			// Name parts and address lines are joined with a single space, so a missing part
			// leaves a stray space, e.g. FirstName "Ann" with an empty LastName gives "Ann ".
			this._patientName = String.Format("{0} {1}", JournalModuleLogic.ModuleAPI.CurrentPatient.FirstName, JournalModuleLogic.ModuleAPI.CurrentPatient.LastName);
			this._patientAddress = String.Format("{0} {1}", JournalModuleLogic.ModuleAPI.CurrentPatient.Address1, JournalModuleLogic.ModuleAPI.CurrentPatient.Address2);
			this._patientNo = System.Convert.ToString(JournalModuleLogic.ModuleAPI.CurrentPatient.Number);
			this._patientDOB = JournalModuleLogic.ModuleAPI.CurrentPatient.BirthDate.ToShortDateString();
			this._date = journalEntry.Date;
			this._body = journalEntry.Body;
			this._subject = journalEntry.Subject;
			// Archived entries get no file list, so AttachedFiles stays empty for them.
			if (!journalEntry.IsArchived)
			{
				if (journalEntry.AttachedFiles != null)
				{
					String[] fileNames = new String[journalEntry.AttachedFiles.Count()];
					int i = 0;
					foreach (AttachedFile file in journalEntry.AttachedFiles)
					{
						fileNames[i] = file.FileName;
						i++;
					}
					// Two files a.pdf and b.jpg give "a.pdf;b.jpg".
					this._attachedFiles = String.Join(";", fileNames);
				}
			}
			if (String.IsNullOrEmpty(this._attachedFiles))
			{
				this._attachedFiles = String.Empty;
			}
		}
		
		public String PatientName
		{
			get { return _patientName; }
			set { _patientName = value; }
		}
		
		public String PatientAddress
		{
			get { return _patientAddress; }
			set { _patientAddress = value; }
		}
		
		public String PatientNo
		{
			get { return _patientNo; }
			set { _patientNo = value; }
		}
		
		public String PatientDOB
		{
			get { return _patientDOB; }
			set { _patientDOB = value; }
		}
		
		public DateTime Date
		{
			get { return _date; }
			set { _date = value; }
		}
		
		public String Body
		{
			get { return _body; }
			set { _body = value; }
		}
		
		public String Subject
		{
			get { return _subject; }
			set { _subject = value; }
		}
		
		public String AttachedFiles
		{
			get { return _attachedFiles; }
			set { _attachedFiles = value; }
		}
	}
}
