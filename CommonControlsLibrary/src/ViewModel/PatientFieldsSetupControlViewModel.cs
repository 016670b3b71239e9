/*
 * Wraps a PatientFieldsSetupConfiguration that is built from the business server, the stored
 * configuration bytes, the user's rights, the patient id and the edit flag, and exposes its field
 * list, an ordered view of that list and a save command for bindings. Patient categories are read
 * separately: two Noah4SystemCommand requests go through the business server's
 * HandleNoahDataWrapper, which hands back each request's answer in place of the command, and the
 * two answers are joined.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.Model;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using NoahSystemCS_SharedLib;

namespace CommonControlsLibrary.ViewModel
{
    /// <summary>
    /// The setup of the patient fields (PatientFieldsSetupWindow), and the fields and categories
    /// of one patient as the contact box shows them.
    /// </summary>
    public class PatientFieldsSetupControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept for DatabaseCommandHandler; the configuration receives its own reference at
        /// construction.
        /// </summary>
        private readonly Privevex.Noah.BusinessAPI.BusinessAPI _businessServer;
        private readonly PatientFieldsSetupConfiguration _configuration;
        private ICommand _saveCommand;

        public PatientFieldsSetupControlViewModel(Privevex.Noah.BusinessAPI.BusinessAPI businessServer, byte[] configData, int patientId, bool isEdit, BindableUserRights noahUserRights)
        {
            _businessServer = businessServer;
            // PatientId and IsEdit are set by the object initializer, so they are assigned only
            // after the configuration's constructor has run with the bytes and rights.
            _configuration = new PatientFieldsSetupConfiguration(businessServer, configData, noahUserRights) { PatientId = patientId, IsEdit = isEdit };
        }

        public ObservableCollection<PatientField> PatientFields
        {
            get { return _configuration.PatientFields; }
        }

        /// <summary>The active fields of the normal view, in their order.</summary>
        public ObservableCollection<PatientField> NormalPatientFields
        {
            // A new collection is built on every get, so changes made to it never reach
            // PatientFields. A NormalView of 0 or an inactive field leaves the field out, and the
            // rest are sorted by NormalView: active fields with 3, 0 and 1 come out in the order
            // 1, 3.
            get { return new ObservableCollection<PatientField>(PatientFields.Where(f => f.NormalView != 0 && f.IsActive).OrderBy(f => f.NormalView)); }
        }

        /// <summary>Saves the fields' setup on the server.</summary>
        public ICommand SaveCommand
        {
            // Created on first read and reused afterwards; the command parameter is ignored.
            get { return _saveCommand ?? (_saveCommand = new DelegateCommand<object>(o => _configuration.AddEditConfigData())); }
        }

        /// <summary>The categories the patient is put in, in the categories' order.</summary>
        public List<PatientCategory> GetCategoriesForPatient(int patientID)
        {
            // The result replaces the request object, so a reply of another type makes the as-cast
            // yield null.
            Noah4Category[] categories = DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetCategories }) as Noah4Category[];
            Noah4CategoryReference[] references = DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetCategoryReferenceBypatientId, Data = patientID }) as Noah4CategoryReference[];
            // Either lookup failing to give the expected array yields an empty list, never null.
            if (categories == null || references == null)
            {
                return new List<PatientCategory>();
            }
            // Keeps the server's category order and marks every returned category selected. A
            // category referenced twice still appears once, and references to unknown ids are
            // dropped.
            return categories.Where(c => references.Any(r => r.CategoryId == c.id))
                             .Select(c => new PatientCategory { Name = c.Name, Color = c.Color, IsSelected = true })
                             .ToList();
        }

        /// <summary>
        /// Boxes the command into an object variable so it can be passed by ref; the server writes
        /// its reply into that variable, and the reply is what is returned.
        /// </summary>
        private object DatabaseCommandHandler(object cmd)
        {
            object command = cmd;
            _businessServer.HandleNoahDataWrapper(ref command);
            return command;
        }
    }
}
