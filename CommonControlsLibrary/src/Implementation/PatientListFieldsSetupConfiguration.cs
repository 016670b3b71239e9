/*
 * Loads the patient list field layout as XML, turns each Field element into a bindable
 * PatientField, and writes edits back into the same XML before saving it. The constructor fetches
 * the stored bytes through the base class and builds the collection. Customizable fields then take
 * their display names from a configuration query sent through the business API. The XmlDocument
 * and its Field node list are kept as shared state: the update methods copy PatientField values
 * into the matching nodes by ID, then serialize the whole document and save it. Reads such as
 * GetActiveFields use only the in-memory collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.Model;
using CommonControlsLibrary.Model;
using Privevex.Noah.BusinessAPI;
using NoahSystemCS_SharedLib;

namespace CommonControlsLibrary.Implementation
{
	public class PatientListFieldsSetupConfiguration : ConfigurationBase
	{
		/// <summary>
		/// Passed to the base constructor as the data type, together with the current user's ID and
		/// 0.
		/// </summary>
		private const string DATA_TYPE = "PLFS";
		/// <summary>
		/// Live list of the Field elements in _doc. Nodes are edited in place, so changes appear in
		/// the serialized document.
		/// </summary>
		private XmlNodeList _fieldNodes;
		private XmlDocument _doc;
		private ObservableCollection<PatientField> _patientFields;
		private BusinessAPI _businessApi;

		public ObservableCollection<PatientField> PatientFields
		{
			get { return _patientFields; }
		}

		/// <summary>
		/// When GetConfigData returns null the collections are never built, so PatientFields, _doc
		/// and _fieldNodes stay null. Any failure is logged and rethrown.
		/// </summary>
		public PatientListFieldsSetupConfiguration(BusinessAPI businessServer)
			: base(businessServer, DATA_TYPE, (businessServer).CurrentUser.UserID, 0)
		{
			try
			{
				_businessApi = businessServer;
				var byteArray = GetConfigData(DefaultConfigurationData.PatientListFieldsSetupConfigurationDefault);
				if (byteArray == null) return;

				this.InitCollections(byteArray);
			}
			catch (Exception ex)
			{
				log4net.log.Error("CommonControlsLibrary.Implementation.PatientListFieldsSetupConfiguration.ctor() " + ex);
				throw;
			}
		}

		private void InitCollections(byte[] byteArray)
		{
			_patientFields = new ObservableCollection<PatientField>();
			_doc = ObjectConverter.GetXmlDocument(byteArray);
			if (_doc == null) return;

			// Matches Field elements at any depth in the document.
			_fieldNodes = _doc.GetElementsByTagName("Field");
			if (_fieldNodes.Count == 0) return;

			foreach (XmlNode node in _fieldNodes)
			{
				var patientField = new PatientField();

				foreach (XmlAttribute attribute in node.Attributes)
				{
					switch (attribute.Name)
					{
						case "ID":
							patientField.ID = attribute.Value; break;
						// ID must come before TranslatedName among the element's attributes,
						// because the resource key is built from the ID read so far. The
						// TranslatedName attribute's own value is not used. Example: ID="5" gives
						// the key "PatientDataRes:field5".
						case "TranslatedName":
							patientField.TranslatedName = DefaultConfigurationData.GetResourceByName("PatientDataRes:field" + patientField.ID);
							break;
						// Convert.ToBoolean accepts "True" or "False" in any case. It throws
						// FormatException on other text, which aborts the constructor.
						case "Active":
							patientField.IsActive = Convert.ToBoolean(attribute.Value); break;
						case "Visible":
							patientField.IsVisble = Convert.ToBoolean(attribute.Value); break;
						case "IsSorted":
							patientField.IsSorted = Convert.ToBoolean(attribute.Value); break;
						case "SortValue":
							patientField.SortValue = attribute.Value; break;
						case "Index":
							patientField.Index = Convert.ToInt32(attribute.Value); break;
						case "Customizable":
							patientField.IsCustomizable = Convert.ToBoolean(attribute.Value);
							break;
					}
				}

				_patientFields.Add(patientField);
			}

			// Now get the translated names of the Customizable fields
			foreach (var customizableField in _patientFields)
			{
				if (!customizableField.IsCustomizable) continue;

				var command = new Noah4SystemCommand();
				command.Command = Noah4SystemCommandEnum.GetConfigurationDataObjects;
				var data = new Noah4ConfigurationDataByPropertyValue();
				// The scope names this field's custom label set, e.g. ID "7" queries
				// "CustomLabels_7". When several returned labels have Property equal to the ID,
				// the last one wins.
				data.Scope = "CustomLabels_" + customizableField.ID;
				command.Data = data;

				object outData = DatabaseCommandHandler(command);
				if (outData == null) continue;

				var customizableLabels = (Noah4ConfigurationDataByPropertyValue[])(outData);
				if (customizableLabels == null) continue;

				foreach (var fieldLabel in customizableLabels)
				{
					if (customizableField.ID == fieldLabel.Property)
						customizableField.TranslatedName = fieldLabel.Value;
				}

			}
		}

		/// <summary>
		/// Passes the command to the business API by reference and returns whatever the call leaves
		/// in that variable, which starts out as the command itself. Returns null when no API is
		/// set.
		/// </summary>
		private object DatabaseCommandHandler(Noah4SystemCommand noah4SystemCommand)
		{
			object outData = null;

			if (_businessApi != null)
			{
				outData = noah4SystemCommand;
				_businessApi.HandleNoahDataWrapper(ref outData);
			}

			return outData;
		}

		/// <summary>
		/// Linear search that returns the first node whose ID attribute equals the field's ID, or
		/// null.
		/// </summary>
		private XmlNode GetNode(PatientField field)
		{
			foreach (XmlNode node in _fieldNodes)
			{
				if (node.Attributes["ID"].Value.Equals(field.ID))
				{
					return node;
				}
			}

			return null;
		}
		/// <summary>
		/// Copies back only the five editable settings. ID, TranslatedName and Customizable are not
		/// written, so custom labels never reach the XML. bool.ToString writes "True"/"False",
		/// which Convert.ToBoolean reads back on the next load.
		/// </summary>
		private void UpdateNode(PatientField field)
		{
			var node = this.GetNode(field);
			if (node == null) return;

			node.Attributes["Active"].Value = field.IsActive.ToString();
			node.Attributes["Visible"].Value = field.IsVisble.ToString();
			node.Attributes["IsSorted"].Value = field.IsSorted.ToString();
			node.Attributes["SortValue"].Value = field.SortValue;
			node.Attributes["Index"].Value = field.Index.ToString();
		}

		public String GetDocAsXmlString()
		{
			return _doc.OuterXml;
		}

		/// <summary>
		/// Syncs every field into the XML, then saves the whole document once and returns the save
		/// result.
		/// </summary>
		public object AddEditConfigData()
		{
			try
			{
				foreach (var item in _patientFields)
				{
					this.UpdateNode(item);
				}
				return this.SaveConfigData(this.GetDocAsXmlString());
			}
			catch (Exception ex)
			{
				log4net.log.Error("CommonControlsLibrary.Implementation.PatientListFieldsSetupConfiguration.AddEditConfigData() " + ex);
				throw;
			}
		}

		public List<PatientField> GetActiveFields()
		{
			try
			{
				// OrderBy is stable, so fields with equal Index keep their document order.
				// Example: Index values 3, 1, 1 yield the two 1s first, in their original order,
				// then 3.
				return _patientFields.Where(field => field.IsActive).OrderBy(f => f.Index).ToList();
			}
			catch (Exception exception)
			{
				log4net.log.Error("CommonControlsLibrary.Implementation.PatientListFieldsSetupConfiguration.GetActiveFields() " + exception);
				throw;
			}
		}

		public PatientField GetSortedField()
		{
			try
			{
				// Only active fields count. If several are sorted, the one with the lowest Index
				// wins; if none is sorted, the result is null.
				var list = this.GetActiveFields().Where(f => f.IsSorted).ToList();
				return list.Count > 0 ? list.First() : null;
			}
			catch (Exception exception)
			{
				log4net.log.Error("CommonControlsLibrary.Implementation.PatientListFieldsSetupConfiguration.GetSortedField() " + exception);
				throw;
			}
		}

		public void ClearSortValues()
		{
			try
			{
				// Resets sorting in both the XML and the objects so the two stay in step. The save
				// result is discarded.
				foreach (XmlNode node in _fieldNodes)
				{
					if (node.Attributes == null) continue;
					
					node.Attributes["IsSorted"].Value = "False";
					node.Attributes["SortValue"].Value = "";
				}

				foreach (var item in _patientFields)
				{
					item.IsSorted = false;
					item.SortValue = "";
				}

				SaveConfigData(GetDocAsXmlString());
			}
			catch (Exception ex)
			{
				log4net.log.Error("CommonControlsLibrary.Implementation.PatientListFieldsSetupConfiguration.ClearSortedValue() " + ex);
				throw;
			}
		}

		public Object UpdateField(PatientField field)
		{
			try
			{
				// The node is found by ID, so the argument need not be the instance held in
				// PatientFields. If no node matches, the unchanged document is still saved.
				this.UpdateNode(field);
				return this.SaveConfigData(this.GetDocAsXmlString());
			}
			catch (Exception ex)
			{
				log4net.log.Error("CommonControlsLibrary.Implementation.PatientListFieldsSetupConfiguration.UpdateField() " + ex);
				throw;
			}
		}
	}
}
