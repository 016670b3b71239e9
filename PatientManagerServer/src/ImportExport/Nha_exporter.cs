/*
 * Turns one patient record from the business API into an XML document on a caller's stream, and
 * writes the user initials seen across those exports as a second XML document. All data is fetched
 * by passing system commands through DatabaseCommandHandler: first the patient, then its sessions,
 * the actions of each session and the linked action IDs of each action. Mapped patient attributes
 * come from PutField, which looks up a field map by CountryCode. Each export creates the shared
 * output writer, closes it on success and clears it in a finally block, while UsedUsers grows
 * across calls until ExportUsedUsers reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;

namespace PatientManagerServer.ImportExport
{
	public class Nha_exporter : IDisposable
	{
		private readonly BusinessAPI _businessserver;

		/// <summary>
		/// The command object is passed by reference and replaced with the reply; callers cast the
		/// reply with as, so a reply of another type, or having no server, yields null.
		/// </summary>
		private object DatabaseCommandHandler(object cmd)
		{
			if (_businessserver != null)
			{
				object cmdobj = cmd;
				_businessserver.HandleNoahDataWrapper(ref cmdobj);
				return cmdobj;
			}

			return null;
		}

		/// <summary>
		/// Both default to 1033 until the owner sets them; CountryCode also selects the field map
		/// in PutField.
		/// </summary>
		internal int CountryCode = 1033;
		internal int LanguageCode = 1033;
		/// <summary>
		/// Holds distinct initials in first-seen order, filled by AddUser during each patient
		/// export.
		/// </summary>
		internal List<string> UsedUsers = new List<string>();
		private readonly ClientFields clientfieldmap = new ClientFields();
		private NoahXmlWriter output;

		public Nha_exporter(BusinessAPI _businessserver)
		{
			this._businessserver = _businessserver;
		}

		public void Dispose()
		{
			if (output != null)
			{
				output.Close();
				output = null;
			}

			UsedUsers = null;
		}

		private void AddUser(string user)
		{
			if (!UsedUsers.Contains(user)) UsedUsers.Add(user);
		}

		private string GetUserInitials(int userid)
		{
			Noah4SystemCommand cmd = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetUser, Data = userid };

			Noah4User u = DatabaseCommandHandler(cmd) as Noah4User;

			if (u != null && u.Initials != null)
			{
				return u.Initials;
			}

			// Used when the user is not found or has no initials; it is recorded in UsedUsers like
			// any other value.
			return "ABC";		
		}

		/// <summary>
		/// Resolves a mapping's destination name to a patient property; both spellings of the
		/// referral name give Referral, the empty name gives an empty string, and any unknown name
		/// gives null, which PutField also writes as an empty string.
		/// </summary>
		private object GetNoah4PatientFieldData(Noah4Patient p, string FieldName)
		{
			switch (FieldName)
			{
				case "ID": return p.ID;
				case "PatientGUID": return p.PatientGUID;
				case "ActivePatient": return p.ActivePatient;
				case "PatientNo": return p.PatientNo;
				case "FirstName": return p.FirstName;
				case "LastName": return p.LastName;
				case "MiddleName": return p.MiddleName;
				case "Gender": return p.Gender;
				case "BirthDate": return p.BirthDate;
				case "Address1": return p.Address1;
				case "Address2": return p.Address2;
				case "Address3": return p.Address3;
				case "CreateDate": return p.CreateDate;
				case "UserID": return p.UserID;
				case "Salutation": return p.Salutation;
				case "Zip": return p.Zip;
				case "City": return p.City;
				case "Country": return p.Country;
				case "CreatedBy": return p.CreatedBy;
				case "Title": return p.Title;
				case "Province": return p.Province;
				case "HomePhone": return p.HomePhone;
				case "WorkPhone": return p.WorkPhone;
				case "SSNumber": return p.SSNumber;
				case "EMail": return p.EMail;
				case "Insurance1": return p.Insurance1;
				case "Insurance2": return p.Insurance2;
				case "Refferal":
				case "Referral": return p.Referral;
				case "Physician": return p.Physician;
				case "MobilePhone": return p.MobilePhone;
				case "Other1": return p.Other1;
				case "Other2": return p.Other2;
				case "":
					return "";
			}

			return null;
		}

		private void PutField(NoahXmlWriter op, int lcid, Noah4Patient p, string nhafieldname)
		{
			ClientFieldMappingConvertersConverterField[] fields = clientfieldmap.GetStrings(lcid);

			// When no map exists for lcid, table 0 is used instead.
			if (fields == null)
				fields = clientfieldmap.GetStrings(0);

			// Writes the attribute once per entry whose Source matches and nothing if none does;
			// for example, an entry with Source PhoneHome and Destination HomePhone writes
			// p.HomePhone under the name PhoneHome.
			foreach (var m in fields)
				if (m.Source == nhafieldname)
				{
					object val = GetNoah4PatientFieldData(p, m.Destination);
					String valstr = val != null ? val.ToString() : "";
					op.WriteAttributeString(nhafieldname, valstr);
				}
		}

		public void ExportPatient(int patientid, Stream stream)
		{
			try
			{
				output = new NoahXmlWriter(stream);

				Noah4SystemCommand cmdpat = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatient, Data = patientid };
				Noah4Patient p = DatabaseCommandHandler(cmdpat) as Noah4Patient;
				// A missing patient returns before any element is written.
				if (p == null) return;

				output.WriteStartDocument();

				output.WriteStartElement("CLIENTS");

				output.WriteStartElement("CLIENT");
				output.WriteAttributeString("ClientNo", p.PatientNo);
				output.WriteAttributeString("CreateDate", p.CreateDate, true);
				// The owner's initials are recorded so that the user list covers patients as well
				// as actions.
				string userinit = GetUserInitials(p.UserID);
				output.WriteAttributeString("UserID", userinit);
				AddUser(userinit);
				PutField(output, CountryCode, p, "FirstName");
				PutField(output, CountryCode, p, "LastName");
				PutField(output, CountryCode, p, "MiddleName");
				// Sex and BirthDate bypass the field map and are always written.
				output.WriteAttributeString("Sex", p.Gender.ToString());
				output.WriteAttributeString("BirthDate", p.BirthDate, false, true);
				PutField(output, CountryCode, p, "Salutation");
				PutField(output, CountryCode, p, "Title");
				PutField(output, CountryCode, p, "Address1");
				PutField(output, CountryCode, p, "Address2");
				PutField(output, CountryCode, p, "Address3");
				PutField(output, CountryCode, p, "State");
				PutField(output, CountryCode, p, "Zip");
				PutField(output, CountryCode, p, "City");
				PutField(output, CountryCode, p, "PhoneHome");
				PutField(output, CountryCode, p, "PhoneWork");
				PutField(output, CountryCode, p, "SSNumber");
				PutField(output, CountryCode, p, "EMail");
				output.WriteAttributeString("CountryCode", CountryCode.ToString());
				output.WriteAttributeString("LanguageCode", LanguageCode.ToString());
				PutField(output, CountryCode, p, "Alpha1");
				PutField(output, CountryCode, p, "Alpha2");
				PutField(output, CountryCode, p, "Alpha3");
				PutField(output, CountryCode, p, "Alpha4");
				PutField(output, CountryCode, p, "Alpha5");
				PutField(output, CountryCode, p, "Alpha6");
				PutField(output, CountryCode, p, "Alpha7");
				PutField(output, CountryCode, p, "Alpha8");
				PutField(output, CountryCode, p, "Alpha9");
				PutField(output, CountryCode, p, "Alpha10");
				PutField(output, CountryCode, p, "Alpha11");
				PutField(output, CountryCode, p, "Alpha12");
				PutField(output, CountryCode, p, "Alpha13");
				PutField(output, CountryCode, p, "Alpha14");
				PutField(output, CountryCode, p, "Alpha15");

				Noah4SystemCommand cmd = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetNoah4SessionsForPatient, Data = patientid };
				Noah4Session[] sessions = DatabaseCommandHandler(cmd) as Noah4Session[];

				// Without a session reply no SESSIONS element is written; an empty array gives an
				// empty one.
				if (sessions != null)
				{
					output.WriteStartElement("SESSIONS");

					foreach (Noah4Session s in sessions)
					{
						output.WriteStartElement("SESSION");

						output.WriteAttributeString("CreateDate", s.CreateDate, false, true);

						Noah4SystemCommand cmdactionlist = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetNoah4ActionsForSession, Data = s.ID };
						Noah4Action[] actions = DatabaseCommandHandler(cmdactionlist) as Noah4Action[];

						if (actions != null)
						{
							foreach (Noah4Action a in actions)
							{
								// All ACTION attributes come before its PublicData, PrivateData
								// and ID children, the order in which an XML writer accepts them.
								output.WriteStartElement("ACTION");

								userinit = GetUserInitials(a.UserID);
								output.WriteAttributeString("UserID", userinit);
								AddUser(userinit);

								output.WriteAttributeString("CreateDate", a.CreateDate, true);
								output.WriteAttributeString("ModuleID", a.ModuleID.ToString());
								output.WriteAttributeString("Description", a.Description);
								output.WriteAttributeString("LastModifiedDate", a.LastModifiedDate, true);

								output.WriteAttributeString("DataTypeCode", a.DataTypeCode.ToString());

								output.WriteAttributeString("DataFmtCodeStd", a.DataFmtStd.ToString());
								output.WriteAttributeString("DataFmtCodePriv", a.DataFmtExt.ToString());

								output.WriteAttributeString("DevTypeCode", a.DeviceType.ToString());

								output.WriteAttributeString("ActionGroup", a.ActionGroup, true);

								output.WriteAttributeString("Hidden", a.Hidden.ToString());
								output.WriteAttributeString("Removed", a.Removed.ToString());
								output.WriteAttributeString("IsArchived", a.IsArchived.ToString());

								// Blobs go out as BinHex text, and empty or missing blobs add no
								// element.
								if (a.PublicBlob != null && a.PublicBlob.Length > 0)
								{
									output.WriteStartElement("PublicData");
									output.WriteBinHex(a.PublicBlob, 0, a.PublicBlob.Length);
									output.WriteEndElement();
								}

								if (a.PrivateBlob != null && a.PrivateBlob.Length > 0)
								{
									output.WriteStartElement("PrivateData");
									output.WriteBinHex(a.PrivateBlob, 0, a.PrivateBlob.Length);
									output.WriteEndElement();
								}


								Noah4SystemCommand cmdactioninit = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetActionRefsForAction, Data = a.ID };
								int[] linkactions = DatabaseCommandHandler(cmdactioninit) as int[];

								// UNIQUEID is written for every action, followed by one
								// UNIQUEIDREF per linked action ID from the reference lookup.
								output.WriteElementString("UNIQUEID", a.ID.ToString());

								if (linkactions != null)
								{
									if (linkactions.Length > 0)
									{
										foreach (int i in linkactions)
										{
											output.WriteElementString("UNIQUEIDREF", i.ToString());
										}
									}
								}

								// Closes ACTION; the end calls below close SESSION, SESSIONS,
								// CLIENT and CLIENTS in that order.
								output.WriteEndElement();
							}
						}

						output.WriteEndElement();
					}
					output.WriteEndElement();
				}

				output.WriteEndElement();

				output.WriteEndElement();

				output.WriteEndDocument();

				output.Close();
			}
			finally
			{
				// Cleared even on failure so that Dispose does not later close a writer left over
				// from this export.
				output = null;
			}
		}

		public void ExportUsedUsers(Stream stream)
		{
			try
			{
				output = new NoahXmlWriter(stream);
				output.WriteStartDocument();
				output.WriteStartElement("Users");
				// Written in the order users were first seen; the list is not cleared, so it
				// covers every patient exported by this instance.
				foreach (string s in UsedUsers)
				{
					output.WriteElementString("UserID", s);
				}
				output.WriteEndElement();
				output.WriteEndDocument();
				output.Close();
			}
			finally
			{
				output = null;
			}
		}
	}
}
