/*
 * Loads a patient-field layout from XML configuration bytes and builds the WPF input form for a
 * patient record from it. The constructor reads stored bytes, or a region default when none are
 * given, then asks the business server whether patient numbering is automatic. InitCollections
 * turns each Field element into a PatientField and applies server-side custom labels.
 * GetNormalViewFieldsUI and GetAdvancedViewFieldsUI lay the active fields out two per row, with
 * every input bound two-way to a BindablePatient. AddEditConfigData writes the edited flags and
 * positions back into the same XmlDocument and saves it through the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Controls;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.Model;
using BusinessSystemExternalControlsLibrary.Validation;
using CommonControlsLibrary.Controls;
using CommonControlsLibrary.Model;
using Privevex.Noah.Common;
using log4net;
using Microsoft.Win32;
using NoahSystemCS_SharedLib;
using Patient = Privevex.Noah.BusinessAPI.Patient;

namespace CommonControlsLibrary.Implementation
{
	public class PatientFieldsSetupConfiguration : ConfigurationBase
	{
		/// <summary>
		/// Data type key handed to the base class, together with configuration ID 0 and the
		/// server's region ID.
		/// </summary>
		private const string DATA_TYPE = "PFS";

		public delegate void CategoryFieldsChanged(object sender);

		/// <summary>
		/// Passed by value into each CategoryControl that FieldToTextBox creates, so only handlers
		/// already subscribed at that moment are seen by that control.
		/// </summary>
		public event CategoryFieldsChanged CategoryFieldsChangedEvent;

		/// <summary>
		/// Passed to CategoryControl together with IsEdit; both must be set before a Category field
		/// is built.
		/// </summary>
		public int? PatientId { get; set; }

		public bool IsEdit { get; set; }

		/// <summary>
		/// Receives the compressed copy of an image the user picks, while _imageToBind shows only a
		/// thumbnail.
		/// </summary>
		public Image ImageToSave { get; set; }

		/// <summary>
		/// Field elements of _doc, kept so AddEditConfigData can edit the same nodes that were
		/// loaded and serialize them again.
		/// </summary>
		private XmlNodeList _fieldNodes;
		private XmlDocument _doc;

		private ObservableCollection<PatientField> _patientFields;
		/// <summary>
		/// Border of the gender radio group last built; rbIsChecked clears its red required-field
		/// brush.
		/// </summary>
		private Border _genderBorder;
		private Border _activePatientBorder;
		private bool _isAutomaticNumbering;
		/// <summary>
		/// One shared Image element, used as the Image button's content and updated by the open and
		/// remove image handlers.
		/// </summary>
		private Image _imageToBind = new Image();
		private Privevex.Noah.BusinessAPI.BusinessAPI _businessApi;
		private BindableUserRights _noahUserRights;

		public ObservableCollection<PatientField> PatientFields
		{
			get { return _patientFields; }
		}

		public bool IsImageChanged { get; set; }

		/// <summary>
		/// Must be assigned before a required Image field is built or an image is picked, because
		/// both set its ImageBackgroundColor.
		/// </summary>
		public ButtonBackground ObjButtonBackground { get; set; }

		/// <summary>
		/// Stored configData takes priority; when it is null the region's default XML is chosen and
		/// handed to the base GetConfigDataByCountry.
		/// </summary>
		public PatientFieldsSetupConfiguration(Privevex.Noah.BusinessAPI.BusinessAPI businessServer, byte[] configData, BindableUserRights noahUserRights)
			: base(businessServer, DATA_TYPE, 0, businessServer.RegionID)
		{
			try
			{
				_noahUserRights = noahUserRights;
				byte[] bytes = (configData != null) ? configData : GetConfigDataByCountry(GetDefaultConfigDataByCountry(businessServer.RegionID));
				_businessApi = businessServer;
				// With no bytes the method returns early, so _patientFields and ImageToSave stay
				// null and the UI builders cannot be used.
				if(bytes == null)
				{
					return;
				}
				// Must run before InitCollections, which reads _isAutomaticNumbering to decide
				// whether PatientNo is forced into the normal view.
				_isAutomaticNumbering = (bool)DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatientNumbering }, businessServer);
				InitCollections(bytes);
				ImageToSave = new Image();
			}
			catch(Exception e)
			{
				LogManager.GetLogger(this.GetType()).Error("CommonControlsLibrary.Implementation.PatientFieldsSetupConfiguration.ctor() " + e);
				throw;
			}
		}

		/// <summary>
		/// Sends a command through HandleNoahDataWrapper by reference and returns whatever object
		/// the server leaves in that reference, which is the reply rather than the command.
		/// </summary>
		private object DatabaseCommandHandler(object cmd, Privevex.Noah.BusinessAPI.BusinessAPI businessServer)
		{
			if(businessServer != null)
			{
				object obj = cmd;

				businessServer.HandleNoahDataWrapper(ref obj);
				return obj;
			}
			throw new ApplicationException("BusinessAPI object not set in PatientManager");
		}

		/// <summary>
		/// Maps the region ID to one of the built-in default layouts, e.g. 3081 selects the
		/// Australia default; any ID not listed falls back to the United States default.
		/// </summary>
		private string GetDefaultConfigDataByCountry(int countryID)
		{
			string xmlResult = "";
			switch(countryID)
			{
				case 3081:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultAustralia;
					break;
				case 1046:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultBrazil;
					break;
				case 4105:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultCanada;
					break;
				case 2052:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultChina;
					break;
				case 1030:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultDenmark;
					break;
				case 1035:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultFinland;
					break;
				case 1036:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultFrance;
					break;
				case 1031:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultGermany;
					break;
				case 1038:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultHungary;
					break;
				case 1040:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultItaly;
					break;
				case 1041:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultJapan;
					break;
				case 1042:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultKorea;
					break;
				case 1063:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultLithuania;
					break;
				case 1043:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultNetherlands;
					break;
				case 5129:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultNewZealand;
					break;
				case 1044:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultNorway;
					break;
				case 1045:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultPoland;
					break;
				case 2070:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultPortugal;
					break;
				case 1049:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultRussia;
					break;
				case 1051:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultSlovakia;
					break;
				case 1034:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultSpain;
					break;
				case 1053:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultSweden;
					break;
				case 4108:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultSwitzerland;
					break;
				case 1028:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultTaiwan;
					break;
				case 1055:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultTurkey;
					break;
				case 2057:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultUnitedKingdom;
					break;
				default:
					xmlResult = DefaultConfigurationData.PatientFieldsSetupDefaultUnitedStates;
					break;
			}
			return xmlResult;
		}

		/// <summary>
		/// Returns active fields with a nonzero NormalView, sorted by that value, so 0 means hidden
		/// from the normal view and other values give the order.
		/// </summary>
		private List<PatientField> GetNormalViewFields()
		{
			try
			{
				IEnumerable<PatientField> fieldsReturn = _patientFields.Where(field => field.NormalView != 0 && field.IsActive);
				return fieldsReturn.OrderBy(field => field.NormalView).Select(m => m).ToList();
			}
			catch(Exception e)
			{
				LogManager.GetLogger(this.GetType()).Error("CommonControlsLibrary.Implementation.PatientFieldsSetupConfiguration.GetNormalViewFields() " + e);
				throw;
			}
		}

		/// <summary>
		/// Same rule as GetNormalViewFields, but keyed on AdvancedView.
		/// </summary>
		private List<PatientField> GetAdvancedViewFields()
		{
			try
			{
				IEnumerable<PatientField> fieldsReturn = _patientFields.Where(field => field.AdvancedView != 0 && field.IsActive);
				return fieldsReturn.OrderBy(field => field.AdvancedView).Select(m => m).ToList();
			}
			catch(Exception e)
			{
				LogManager.GetLogger(this.GetType()).Error("CommonControlsLibrary.Implementation.PatientFieldsSetupConfiguration.GetAdvancedViewFields() " + e);
				throw;
			}
		}

		/// <summary>
		/// Rebuilds _patientFields from scratch, so callers holding the earlier PatientFields
		/// collection keep the old instance.
		/// </summary>
		private void InitCollections(byte[] byteArray)
		{
			_patientFields = new ObservableCollection<PatientField>();
			_doc = ObjectConverter.GetXmlDocument(byteArray);
			_fieldNodes = _doc.GetElementsByTagName("Field");
			// A document with no Field elements leaves an empty collection.
			if(_fieldNodes.Count == 0)
			{
				return;
			}

			foreach(XmlNode fieldNode in _fieldNodes)
			{
				PatientField patientField = new PatientField();

				foreach(XmlAttribute xmlAttribute in fieldNode.Attributes)
				{
					switch(xmlAttribute.Name)
					{
						case "ID":
							patientField.ID = xmlAttribute.Value;
							break;
						// The resource key is built from patientField.ID, so the ID attribute has
						// to come before TranslatedName in the element for the right label to
						// load; the attribute's own value is not used.
						case "TranslatedName":
							patientField.TranslatedName = DefaultConfigurationData.GetResourceByName("PatientDataRes:field" + patientField.ID);
							break;
						case "Active":
							patientField.IsActive = Convert.ToBoolean(xmlAttribute.Value);
							break;
						case "Required":
							patientField.IsRequired = Convert.ToBoolean(xmlAttribute.Value);
							break;
						case "NormalView":
							patientField.NormalView = Convert.ToInt32(xmlAttribute.Value);
							break;
						case "AdvancedView":
							patientField.AdvancedView = Convert.ToInt32(xmlAttribute.Value);
							break;
						case "Customizable":
							patientField.IsCustomizable = Convert.ToBoolean(xmlAttribute.Value);
							break;
					}
				}
				_patientFields.Add(patientField);
			}

			foreach(var field in _patientFields)
			{
				// With manual numbering the patient number must be entered, so a PatientNo hidden
				// from the normal view is made required and appended there; e.g. a highest
				// NormalView of 12 gives it 13, and it is taken out of the advanced view.
				if(field.ID == "PatientNo" && !_isAutomaticNumbering && field.NormalView == 0)
				{
					field.IsRequired = true;
					field.NormalView = _patientFields.Max(f => f.NormalView) + 1;
					field.AdvancedView = 0;
				}

				// Customizable fields get a user label from the server's configuration scope
				// CustomLabels_ plus the field ID; when several entries match the field ID, the
				// last one wins.
				if(field.IsCustomizable)
				{
					Noah4SystemCommand cmd = new Noah4SystemCommand();
					cmd.Command = Noah4SystemCommandEnum.GetConfigurationDataObjects;

					Noah4ConfigurationDataByPropertyValue query = new Noah4ConfigurationDataByPropertyValue();
					query.Scope = "CustomLabels_" + field.ID;
					cmd.Data = query;

					object reply = DatabaseCommandHandler(cmd, _businessApi);

					Noah4ConfigurationDataByPropertyValue[] configurations = (Noah4ConfigurationDataByPropertyValue[])reply;
					if(configurations != null)
					{
						foreach(Noah4ConfigurationDataByPropertyValue configuration in configurations)
						{
							if(field.ID == configuration.Property)
							{
								field.TranslatedName = configuration.Value;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds one four-column Grid per row: label and input of one field in columns 0 and 1, a
		/// second field in columns 2 and 3. Comments and Category span columns 1 to 3 and always
		/// take a row to themselves. Example for A, Comments, B, C: i=0 puts A alone because
		/// Comments is second and i-- makes the next i equal to 1; i=1 puts Comments alone and
		/// again i-- gives 2; i=2 pairs B with C.
		/// </summary>
		private StackPanel GetUI(List<PatientField> listFields, BindablePatient bindablePatient)
		{
			StackPanel panel = new StackPanel();
			bool isCommentsField = false;
			bool isFirstGrid = true;
			for(int i = 0; i < listFields.Count; i = i + 2)
			{
				int j = i + 1;

				Grid myGrid = GetGrid();

				/// 1st. control: TextBlock
				PatientField firstField = listFields[i];
				TextBlock firstFieldTextBlock = FieldToTextBlock(firstField.TranslatedName);
				Grid.SetColumn(firstFieldTextBlock, 0);

				// Only the first row gets the Loaded handler, so focus lands on the first field's
				// input when the form appears.
				if(isFirstGrid)
				{
					myGrid.Loaded += myGrid_Loaded;
					isFirstGrid = false;
				}

				if(firstField.ID == "Gender")
				{
					/// 2nd. control: Border with List of RadioButtonsExtended for Gender
					Border firstFieldRadioButtonGender = FieldToGenderRadioButton(firstField, bindablePatient);
					Grid.SetColumn(firstFieldRadioButtonGender, 1);

					/// Add controls to Grid
					myGrid.Children.Add(firstFieldTextBlock);
					myGrid.Children.Add(firstFieldRadioButtonGender);
				}
				else if(firstField.ID == "ActivePatient")
				{
					/// 2nd. control: Border with List of RadioButtonsExtended for Active Patient
					Border firstFieldRadioButtonActivePatient = FieldToActivePatientRadioButton(firstField, bindablePatient);
					Grid.SetColumn(firstFieldRadioButtonActivePatient, 1);

					/// Add controls to Grid
					myGrid.Children.Add(firstFieldTextBlock);
					myGrid.Children.Add(firstFieldRadioButtonActivePatient);
				}
				else
				{
					/// 2nd. control: TextBox
					Control firstFieldTextBox = FieldToTextBox(firstField, bindablePatient);
					Grid.SetColumn(firstFieldTextBox, 1);

					if(firstField.ID == "Comments" || firstField.ID == "Category")
					{
						Grid.SetColumnSpan(firstFieldTextBox, 3);
						isCommentsField = true;
					}
					if(firstField.ID == "Category")
					{
						// Category keeps its label TextBlock in column 0 but shows no text there.
						firstFieldTextBlock.Text = string.Empty;
					}

					/// Add controls to Grid
					myGrid.Children.Add(firstFieldTextBlock);
					myGrid.Children.Add(firstFieldTextBox);
				}

				if(j < listFields.Count)
				{
					// When the first field already spans the row, the next field is not placed
					// here; i-- makes the loop resume at j so that field starts the next row.
					if(isCommentsField)
					{
						isCommentsField = false;
						if(firstField.ID == "Comments" || firstField.ID == "Category")
						{
							i--;
						}
					}
					else
					{
						PatientField secondField = listFields[j];

						// A wide field met in second position is left for the next row instead of
						// being squeezed into columns 2 and 3.
						if(secondField.ID == "Comments" || secondField.ID == "Category")
						{
							i--;
						}
						else if(secondField.ID == "Gender")
						{
							/// 3rd. control: TextBlock
							TextBlock secondFieldTextBlock = FieldToTextBlock(secondField.TranslatedName);
							Grid.SetColumn(secondFieldTextBlock, 2);

							/// 4th. control: Border with List of RadioButtonsExtended for Gender
							Border secondFieldRadioButtonGender = FieldToGenderRadioButton(secondField, bindablePatient);
							Grid.SetColumn(secondFieldRadioButtonGender, 3);

							/// Add controls to Grid
							myGrid.Children.Add(secondFieldTextBlock);
							myGrid.Children.Add(secondFieldRadioButtonGender);
						}
						else if(secondField.ID == "ActivePatient")
						{
							/// 3rd. control: TextBlock
							TextBlock secondFieldTextBlock = FieldToTextBlock(secondField.TranslatedName);
							Grid.SetColumn(secondFieldTextBlock, 2);

							/// 4th. control: Border with List of RadioButtonsExtended for Active Patient
							Border secondFieldRadioButtonActivePatient = FieldToActivePatientRadioButton(secondField, bindablePatient);
							Grid.SetColumn(secondFieldRadioButtonActivePatient, 3);

							/// Add controls to Grid
							myGrid.Children.Add(secondFieldTextBlock);
							myGrid.Children.Add(secondFieldRadioButtonActivePatient);
						}
						else
						{
							/// 3rd. control: TextBlock
							TextBlock secondFieldTextBlock = FieldToTextBlock(secondField.TranslatedName);
							Grid.SetColumn(secondFieldTextBlock, 2);

							/// 4th. control: TextBox
							Control secondFieldTextBox = FieldToTextBox(secondField, bindablePatient);
							Grid.SetColumn(secondFieldTextBox, 3);

							/// Add controls to Grid
							myGrid.Children.Add(secondFieldTextBlock);
							myGrid.Children.Add(secondFieldTextBox);
						}
					}
				}
				panel.Children.Add(myGrid);
			}
			return panel;
		}

		/// <summary>
		/// Children[1] is the first field's input control, because each row adds its label before
		/// its input.
		/// </summary>
		private void myGrid_Loaded(object sender, RoutedEventArgs e)
		{
			Grid grid = sender as Grid;
			if(grid != null && grid.Children.Count >= 2)
				grid.Children[1].Focus();
		}

		private void rbIsChecked(object sender, RoutedEventArgs e)
		{
			RadioButton rb = sender as RadioButton;
			// Checking either gender option removes the required-field highlight.
			if(rb!= null && rb.GroupName == "PatientGender")
			{
				_genderBorder.BorderBrush = null;
			}
		}

		/// <summary>
		/// Each call replaces _genderBorder, so rbIsChecked acts on the border built most recently.
		/// </summary>
		private Border FieldToGenderRadioButton(PatientField field, BindablePatient bindablePatient)
		{
			_genderBorder = new Border();
			_genderBorder.BorderThickness = new Thickness(1);
			// A required gender starts with the invalid brush, which stays until one option is
			// checked.
			if(field.IsRequired)
			{
				_genderBorder.BorderBrush = Application.Current.Resources["InvalidBorderBrush"] as Brush;
			}

			StackPanel panel = new StackPanel {Orientation = Orientation.Horizontal};

			RadioButtonExtended rbMale = new RadioButtonExtended();
			rbMale.Content = FieldToTextBlock(DefaultConfigurationData.GetResourceByName("PatientDataRes:fieldMale"));
			rbMale.Margin = new Thickness(15, 0, 0, 0);
			rbMale.Style = Application.Current.Resources["NoahRadioButton"] as Style;
			rbMale.GroupName = "PatientGender";
			// Each option binds to its own boolean on BindablePatient through
			// IsCheckedRealProperty, not IsChecked.
			Binding bindMale = GetBinding(bindablePatient, "IsMale");
			rbMale.SetBinding(RadioButtonExtended.IsCheckedRealProperty, bindMale);
			rbMale.Checked += rbIsChecked;

			RadioButtonExtended rbFemale = new RadioButtonExtended();
			rbFemale.Content = FieldToTextBlock(DefaultConfigurationData.GetResourceByName("PatientDataRes:fieldFemale"));
			rbFemale.Margin = new Thickness(15, 0, 0, 0);
			rbFemale.Style = Application.Current.Resources["NoahRadioButton"] as Style;
			rbFemale.GroupName = "PatientGender";
			Binding bindFemale = GetBinding(bindablePatient, "IsFemale");
			rbFemale.SetBinding(RadioButtonExtended.IsCheckedRealProperty, bindFemale);
			rbFemale.Checked += rbIsChecked;

			panel.Children.Add(rbMale);
			panel.Children.Add(rbFemale);
			_genderBorder.Child = panel;
			return _genderBorder;
		}

		/// <summary>
		/// Same layout as the gender group, bound to IsActive and IsNotActive, with no required
		/// highlight and no Checked handler.
		/// </summary>
		private Border FieldToActivePatientRadioButton(PatientField field, BindablePatient bindablePatient)
		{
			_activePatientBorder = new Border();
			_activePatientBorder.BorderThickness = new Thickness(1);

			StackPanel panel = new StackPanel {Orientation = Orientation.Horizontal};

			RadioButtonExtended rbActivePatient = new RadioButtonExtended();
			rbActivePatient.Content = FieldToTextBlock(DefaultConfigurationData.GetResourceByName("PatientDataRes:fieldActive"));
			rbActivePatient.Margin = new Thickness(15, 0, 0, 0);
			rbActivePatient.Style = Application.Current.Resources["NoahRadioButton"] as Style;
			rbActivePatient.GroupName = "ActivePatient";
			Binding bindActivePatient = GetBinding(bindablePatient, "IsActive");
			rbActivePatient.SetBinding(RadioButtonExtended.IsCheckedRealProperty, bindActivePatient);

			RadioButtonExtended rbNotActivePatient = new RadioButtonExtended();
			rbNotActivePatient.Content =
				FieldToTextBlock(DefaultConfigurationData.GetResourceByName("PatientDataRes:fieldNotActive"));
			rbNotActivePatient.Margin = new Thickness(15, 0, 0, 0);
			rbNotActivePatient.Style = Application.Current.Resources["NoahRadioButton"] as Style;
			rbNotActivePatient.GroupName = "ActivePatient";
			Binding bindNotActivePatient = GetBinding(bindablePatient, "IsNotActive");
			rbNotActivePatient.SetBinding(RadioButtonExtended.IsCheckedRealProperty, bindNotActivePatient);

			panel.Children.Add(rbActivePatient);
			panel.Children.Add(rbNotActivePatient);
			_activePatientBorder.Child = panel;
			return _activePatientBorder;
		}

		/// <summary>
		/// Columns share width equally as star sizes, with minimums of 190 for label columns and
		/// 210 for input columns.
		/// </summary>
		private Grid GetGrid()
		{
			Grid grid = new Grid();
			grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			grid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
			grid.Margin = new Thickness(4, 0, 4, 10);

			ColumnDefinition columnOne = new ColumnDefinition
				{
					MinWidth = 190,
					Width = new GridLength(1, GridUnitType.Star)
				};
			ColumnDefinition columnTwo = new ColumnDefinition
				{
					MinWidth = 210,
					Width = new GridLength(1, GridUnitType.Star)
				};
			ColumnDefinition columnThree = new ColumnDefinition
				{
					MinWidth = 190,
					Width = new GridLength(1, GridUnitType.Star)
				};
			ColumnDefinition columnFour = new ColumnDefinition
				{
					MinWidth = 210,
					Width = new GridLength(1, GridUnitType.Star)
				};
			grid.ColumnDefinitions.Add(columnOne);
			grid.ColumnDefinitions.Add(columnTwo);
			grid.ColumnDefinitions.Add(columnThree);
			grid.ColumnDefinitions.Add(columnFour);
			return grid;
		}

		/// <summary>
		/// Opens the calendar popup at decade level, looked up by its template part name, so
		/// distant birth years are quicker to reach.
		/// </summary>
		private void DatePicker_CalendarOpened(object sender, RoutedEventArgs e)
		{
			DatePicker datePicker = sender as DatePicker;

			if(datePicker != null)
			{
				Popup popup = datePicker.Template.FindName("PART_Popup", datePicker) as Popup;

				if(popup != null && popup.Child is Calendar)
				{
					((Calendar)popup.Child).DisplayMode = CalendarMode.Decade;
				}
			}
		}

		/// <summary>
		/// Chooses an input control by field ID: date picker, patient number, comments, category,
		/// image button, or a length-limited TextBox for everything else. Required fields get the
		/// matching validation style.
		/// </summary>
		private Control FieldToTextBox(PatientField field, BindablePatient bindablePatient)
		{
			Control control;
			Binding binding = GetBinding(bindablePatient, field.ID);
			if(field.ID == "BirthDate")
			{
				DatePickerControl datePicker = new DatePickerControl();
				datePicker.CalendarOpened += DatePicker_CalendarOpened;
				datePicker.SelectedDateFormat = DatePickerFormat.Short;
				// The calendar opens 50 years back, while the fallback value today is used only
				// when the binding cannot produce a value.
				datePicker.DisplayDate = DateTime.Today.AddYears(-50);
				binding.FallbackValue = DateTime.Today;
				datePicker.SetBinding(DatePicker.SelectedDateProperty, binding);
				if(field.IsRequired)
				{
					datePicker.Style = Application.Current.Resources["RequiredValidationTextBoxesTemplate"] as Style;
				}
				else
				{
					datePicker.Style = Application.Current.Resources["TextBoxesTemplate"] as Style;
				}
				control = datePicker;
			}
			else if(field.ID == "PatientNo")
			{
				TextBox textBox = new TextBox();
				textBox.Name = field.ID;
				textBox.MaxLength = 20;
				// The patient number is editable and required only with manual numbering; this
				// writes IsRequired back onto the field, which GetRequiredFields later reports.
				bool visibility = bindablePatient.IsAutomaticNumbering ? false : true;
				textBox.IsEnabled = visibility;
				field.IsRequired = visibility;
				textBox.SetBinding(TextBox.TextProperty, binding);

				if(field.IsRequired)
				{
					textBox.Style = Application.Current.Resources["RequiredValidationTextBoxesTemplate"] as Style;
				}
				else
				{
					textBox.Style = Application.Current.Resources["TextBoxesTemplate"] as Style;
				}
				control = textBox;
			}
			else if(field.ID == "Comments")
			{
				TextBox textBox = new TextBox();
				textBox.Name = field.ID;
				// Setting ContextMenu to null removes the text box's default context menu.
				textBox.ContextMenu = null;
				textBox.SetBinding(TextBox.TextProperty, binding);
				if(field.IsRequired)
				{
					textBox.Style = Application.Current.Resources["RequiredValidationCommentTextBoxesTemplate"] as Style;
				}
				else
				{
					textBox.Style = Application.Current.Resources["CommentTextBoxesTemplate"] as Style;
				}
				control = textBox;
			}
			else if(field.ID == "Category")
			{
				// Category templates are enabled only when the user's SetupClientDemographicData
				// right is Visible.
				bool isTemplateEnabled = _noahUserRights.SetupClientDemographicData == Visibility.Visible;
				CategoryControl categoryControl = new CategoryControl(_businessApi, PatientId, IsEdit, isTemplateEnabled, CategoryFieldsChangedEvent);
				categoryControl.SetBinding(CategoryControl.CategoriesSelectedProperty, binding);
				if(field.IsRequired)
				{
					categoryControl.Style = Application.Current.Resources["RequiredValidationComboTextBoxesTemplate"] as Style;
				}
				else
				{
					categoryControl.Style = Application.Current.Resources["ComboBoxesTemplate"] as Style;
				}
				control = categoryControl;
			}
			else if(field.ID == "Image")
			{
				_imageToBind.Name = field.ID;
				_imageToBind.SetBinding(Image.SourceProperty, binding);
				// Shows the packaged placeholder image until an image is picked.
				_imageToBind.Source = new BitmapImage(new Uri("pack://application:,,,/BusinessSystemExternalControlsLibrary;component/Icons/no_image.png"));
				_imageToBind.Width = 130;
				Button button = new Button();
				// Left click and the Change Image menu item both call OnImageOpenCommand.
				button.Command = new DelegateCommand<object>(OnImageOpenCommand, false);
				button.Content = _imageToBind;
				button.HorizontalAlignment = HorizontalAlignment.Left;
				button.Margin = new Thickness(15, 0, 0, 0);
				button.Style = Application.Current.Resources["ImageButtonStyle"] as Style;

				MenuItem addEditImageButton = new MenuItem();
				addEditImageButton.Header = DefaultConfigurationData.GetResourceByName("MiscRes:tbChangeImage");
				addEditImageButton.Click += (sender, args) => { OnImageOpenCommand(null); };
				MenuItem removeImageButton = new MenuItem();
				removeImageButton.Header = DefaultConfigurationData.GetResourceByName("MiscRes:tbRemoveImage");
				removeImageButton.Click += OnMenuRemoveImageCommand;
				ContextMenu buttonContextMenu = new ContextMenu();
				buttonContextMenu.Style = Application.Current.Resources["ModuleBarButtonsContextMenuStyle"] as Style;
				buttonContextMenu.Items.Add(addEditImageButton);
				buttonContextMenu.Items.Add(removeImageButton);
				button.ContextMenu = buttonContextMenu;
				control = button;
				// A required image button's background is bound to ObjButtonBackground, starting
				// as transparent, so it can be changed from outside; an optional one only styles
				// the image.
				if(field.IsRequired)
				{
					ObjButtonBackground.ImageBackgroundColor = new SolidColorBrush(Colors.Transparent);
					Binding bind = new Binding("ImageBackgroundColor");
					bind.Source = ObjButtonBackground;
					button.SetBinding(Control.BackgroundProperty, bind);
				}
				else
				{
					_imageToBind.Style = Application.Current.Resources["ImageTemplate"] as Style;	
				}
			}
			else
			{
				// GetLength gives 0 for IDs it does not list, and a MaxLength of 0 means the
				// TextBox has no length limit.
				int length = GetLength(field.ID);
				TextBox textBox = new TextBox();
				textBox.Name = field.ID;
				textBox.MaxLength = length;
				control = textBox;

				// Disables identifier and audit fields so they are shown but not edited.
				SetFieldToReadOnly(ref control, field);
				control.SetBinding(TextBox.TextProperty, binding);
				if(field.IsRequired)
				{
					control.Style = Application.Current.Resources["RequiredValidationTextBoxesTemplate"] as Style;
				}
				else
				{
					control.Style = Application.Current.Resources["TextBoxesTemplate"] as Style;
				}
			}
			control.HorizontalContentAlignment = HorizontalAlignment.Stretch;
			return control;
		}

		/// <summary>
		/// After the user confirms, shows the placeholder and, only when a current patient exists,
		/// writes null data for that patient's ID with data type 1, which removes the stored image.
		/// </summary>
		private void OnMenuRemoveImageCommand(object sender, RoutedEventArgs e)
		{
			try
			{
				string caption = DefaultConfigurationData.GetResourceByName("MiscRes:tbRemoveImage");
				string message = DefaultConfigurationData.GetResourceByName("MiscRes:tbConfirmRemoveImage");

				MessageBoxResult result = CustomMessageBox.Show(message, caption, MessageBoxButton.OKCancel, MessageBoxImage.None);
				if(result == MessageBoxResult.OK)
				{
					_imageToBind.Source = new BitmapImage(new Uri("pack://application:,,,/BusinessSystemExternalControlsLibrary;component/Icons/no_image.png"));
					Patient currentPatient = _businessApi.CurrentPatient;
					// Without a current patient only the displayed image is reset.
					if(currentPatient == null)
						return;

					byte[] data = null;
					int dataType = 1;
					DatabaseCommandHandler(new Noah4SystemCommand
						{
							Command = Noah4SystemCommandEnum.PutPatientData,
							Data = new Noah4PatientData
								{
									PatientID = ((Privevex.Noah.Common.Patient)currentPatient).ID,
									DataType = dataType,
									Data = data
								}
						}, _businessApi);
				}
			}
			catch(Exception ex)
			{
				LogManager.GetLogger(this.GetType()).Error("CommonControlsLibrary.Implementation.PatientFieldsSetupConfiguration.OnMenuRemoveImageCommand() " + ex);
				throw;
			}
		}

		/// <summary>
		/// Only a single existing file of the listed image types can be picked.
		/// </summary>
		private void OnImageOpenCommand(object obj)
		{
			OpenFileDialog open = new OpenFileDialog();
			open.CheckFileExists = true;
			open.CheckPathExists = true;
			open.Filter = "*.bmp;*.gif;*.ico;*.jpg;*.png;*.tif;*.tiff|*.bmp;*.gif;*.ico;*.jpg;*.png;*.tif;*.tiff";
			open.Multiselect = false;
			open.ReadOnlyChecked = true;
			open.ShowReadOnly = false;
			bool? bResult = open.ShowDialog();
			if(bResult.HasValue && bResult.Value)
			{
				string fileName = open.FileName;
				// Both the stored image and the thumbnail come from the same stream; a null stream
				// leaves the current image and IsImageChanged as they were.
				MemoryStream stream = ImageUtility.GetMemoryStreem(fileName);
				if(stream != null)
				{
					ImageToSave.Source = ImageUtility.GetCompressedImage(stream);
					_imageToBind.Source = ImageUtility.GetThumbnail(stream);
					IsImageChanged = true;
					ObjButtonBackground.ImageBackgroundColor = new SolidColorBrush(Colors.Transparent);
				}
			}
		}

		/// <summary>
		/// Maximum lengths by field ID: 20 for numbers and zip codes, 30 for names, addresses,
		/// phones and similar, 50 for EMail, and 0 (no limit) for blank, unlisted or Comments IDs.
		/// </summary>
		private int GetLength(string fieldID)
		{
			if(String.IsNullOrWhiteSpace(fieldID))
				return 0;

			int maxLength = 0;
			switch(fieldID)
			{
				case "PatientNo":
				case "ZipCode":
				case "SSNumber":
					maxLength = 20;
					break;
				case "FirstName":
				case "LastName":
				case "MiddleName":
				case "Salutation":
				case "Title":
				case "Address1":
				case "Address2":
				case "Address3":
				case "Province":
				case "City":
				case "Country":
				case "HomeTelephone":
				case "WorkTelephone":
				case "MobileTelephone":
				case "Physician":
				case "Referral":
				case "Insurance1":
				case "Insurance2":
				case "Other1":
				case "Other2":
					maxLength = 30;
					break;
				case "EMail":
					maxLength = 50;
					break;
				case "Comments":
					break;
			}
			return maxLength;
		}

		private void SetFieldToReadOnly(ref Control control, PatientField field)
		{
			// Set fields to readonly 
			switch(field.ID)
			{
				case "PatientGuid":
				case "PatientID":
				case "PatientNo":
				case "CreateDate":
				case "CreatedBy":
					control.IsEnabled = false;
					break;
			}
		}

		private TextBlock FieldToTextBlock(string field)
		{
			TextBlock textBlock = new TextBlock { Text = field };
			textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
			textBlock.Margin = new Thickness(0, 0, 3, 0);
			textBlock.Style = Application.Current.Resources["TBNormalUseStyle"] as Style;
			return textBlock;
		}

		/// <summary>
		/// PropertyChanged pushes each edit to the patient immediately instead of on focus loss.
		/// </summary>
		private Binding GetBinding(BindablePatient bindablePatient, string field)
		{
			Binding binding = new Binding();
			binding.Source = bindablePatient;
			binding.Path = new PropertyPath(field);
			binding.Mode = BindingMode.TwoWay;
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
			return binding;
		}

		/// <summary>
		/// Copies Active, Required and the two view positions of every field into the XML node with
		/// the same ID, then saves the whole document through the base SaveConfigData and returns
		/// its result. Each matched node must already have all four attributes, and translated
		/// names and Customizable are not written back.
		/// </summary>
		public object AddEditConfigData()
		{
			try
			{
				foreach(PatientField patientField in _patientFields)
				{
					foreach(XmlNode fieldNode in _fieldNodes)
					{
						if(fieldNode.Attributes["ID"].Value.Equals(patientField.ID))
						{
							fieldNode.Attributes["Active"].Value = patientField.IsActive.ToString();
							fieldNode.Attributes["Required"].Value = patientField.IsRequired.ToString();
							fieldNode.Attributes["NormalView"].Value = patientField.NormalView.ToString();
							fieldNode.Attributes["AdvancedView"].Value = patientField.AdvancedView.ToString();
						}
					}
				}

				return SaveConfigData(GetDocAsXmlString());
			}
			catch(Exception e)
			{
				LogManager.GetLogger(this.GetType()).Error("CommonControlsLibrary.Implementation.PatientFieldsSetupConfiguration.AddEditConfigData() " + e);
				throw;
			}
		}

		public string GetDocAsXmlString()
		{
			return _doc.OuterXml;
		}

		public StackPanel GetNormalViewFieldsUI(BindablePatient bindablePatient)
		{
			try
			{
				List<PatientField> listFields = GetNormalViewFields();
				return GetUI(listFields, bindablePatient);
			}
			catch(Exception e)
			{
				LogManager.GetLogger(this.GetType()).Error("CommonControlsLibrary.Implementation.PatientFieldsSetupConfiguration.GetNormalViewFieldsUI() " + e);
				throw;
			}
		}

		/// <summary>
		/// Includes changes to IsRequired made after loading, such as the PatientNo rules in
		/// InitCollections and FieldToTextBox.
		/// </summary>
		public List<PatientField> GetRequiredFields()
		{
			try
			{
				return _patientFields.Where(field => (field.IsRequired == true)).ToList();
			}
			catch(Exception e)
			{
				LogManager.GetLogger(this.GetType()).Error("CommonControlsLibrary.Implementation.PatientFieldsSetupConfiguration.GetRequiredFields() " + e);
				throw;
			}

		}

		public StackPanel GetAdvancedViewFieldsUI(BindablePatient bindablePatient)
		{
			try
			{
				List<PatientField> listFields = GetAdvancedViewFields();
				return GetUI(listFields, bindablePatient);
			}
			catch(Exception e)
			{
				LogManager.GetLogger(this.GetType()).Error("CommonControlsLibrary.Implementation.PatientFieldsSetupConfiguration.GetAdvancedViewFieldsUI() " + e);
				throw;
			}
		}

		/// <summary>
		/// Reloads the fields from the base class's default data; null data keeps the current
		/// fields. The reload reuses the _isAutomaticNumbering value read in the constructor.
		/// </summary>
		public void GetDefaultSettings()
		{
			try
			{
				byte[] data = GetDefaultConfigData();
				if(data == null)
				{
					return;
				}
				InitCollections(data);
			}
			catch(Exception e)
			{
				LogManager.GetLogger(this.GetType()).Error("CommonControlsLibrary.Implementation.PatientFieldsSetupConfiguration.GetAdvancedViewFieldsUI() " + e);
				throw;
			}
		}
	}
}
