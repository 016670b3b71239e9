using System.Collections.Generic;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary.Implementation;
using Privevex.Noah.BusinessAPI;

namespace CommonControlsLibrary.ViewModel
{
    /// <summary>
    /// The model of a CategoryControl: the categories offered (with the "manage categories" entry
    /// when the user may manage them), all of them, and those chosen for the patient. The control
    /// fills them from its bindings; a change of the chosen ones after the first is reported
    /// through the CategoryFieldsChanged handler.
    /// </summary>
    public class CategoryControlModelView : ViewModelBase
    {
        private readonly PatientFieldsSetupConfiguration.CategoryFieldsChanged _onCategoryFieldsChanged;
        private List<PatientCategory> _categories;
        private List<PatientCategory> _categoriesSelected;
        private List<PatientCategory> _categoriesTot;

        public CategoryControlModelView()
        {
        }

        public CategoryControlModelView(BusinessAPI businessApi, int? patientId, bool isEdit, bool allowCategoryManagement,
            PatientFieldsSetupConfiguration.CategoryFieldsChanged onCategoryFieldsChanged)
        {
            AllowCategoryManagement = allowCategoryManagement;
            _onCategoryFieldsChanged = onCategoryFieldsChanged;
        }

        public bool AllowCategoryManagement { get; private set; }

        public List<PatientCategory> Categories
        {
            get { return _categories; }
            set
            {
                _categories = value;
                OnPropertyChanged("Categories");
            }
        }

        public List<PatientCategory> CategoriesTot
        {
            get { return _categoriesTot; }
            set
            {
                _categoriesTot = value;
                OnPropertyChanged("CategoriesTot");
            }
        }

        public List<PatientCategory> CategoriesSelected
        {
            get { return _categoriesSelected; }
            set
            {
                bool isChange = _categoriesSelected != null;
                _categoriesSelected = value;
                OnPropertyChanged("CategoriesSelected");
                if (isChange && _onCategoryFieldsChanged != null)
                {
                    _onCategoryFieldsChanged(this);
                }
            }
        }
    }
}
