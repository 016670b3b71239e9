/*
 * Passes patient categories to a CategoryControlModelView, which either constructor creates and
 * sets as the DataContext. Two dependency properties feed it: Categories takes plain names and
 * wraps each as a PatientCategory. CategoriesSelected takes full category entries, merges them
 * with the view model's current selection, then rebuilds the view model's Categories and
 * CategoriesTot lists, adding a manage-categories editor entry when management is allowed. The
 * property setters use the view model, so they only work once a constructor has run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.ViewModel;
using BusinessSystemExternalControlsLibrary.Implementation;
using Privevex.Noah.BusinessAPI;

namespace CommonControlsLibrary.Controls
{
    /// <summary>
    /// CategoryControl
    /// </summary>
    public partial class CategoryControl : UserControl
    {
        /// <summary>
        /// CategoryControlModelView
        /// </summary>
        private CategoryControlModelView categoryControlModelView;

        /// <summary>
        /// The _allow category management
        /// </summary>
        private bool _allowCategoryManagement;

        /// <summary>
        /// The categories property
        /// </summary>
        public static DependencyProperty CategoriesProperty = DependencyProperty.Register("Categories",
            typeof(string[]),
            typeof(CategoryControl),
            new PropertyMetadata(null, OnCategoriesChanged));

        /// <summary>
        /// Called when [categories changed].
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="args">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnCategoriesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Routes changes made through SetValue or a binding back into the CLR setter so
            // SetCategories runs; the setter stores the same array again, which the property
            // system treats as no change, so the callback does not fire a second time.
            var categoryControl = obj as CategoryControl;
            if (categoryControl != null)
                categoryControl.Categories = (string[])args.NewValue;
        }

        /// <summary>
        /// Gets or sets the categories.
        /// </summary>
        /// <value>The categories.</value>
        public string[] Categories
        {
            get { return (string[])GetValue(CategoriesProperty); }
            set
            {
                SetValue(CategoriesProperty, value);
                SetCategories();
            }
        }

        /// <summary>
        /// Sets the categories.
        /// </summary>
        private void SetCategories()
        {
            // Each name becomes a new PatientCategory with only Name set; a null Categories value
            // throws when Length is read.
            var categories = new List<PatientCategory>(Categories.Length);

            foreach (var categoryText in Categories)
                categories.Add(new PatientCategory { Name = categoryText });

            // This replaces the view model's list; SetCategoriesSelected later replaces it again
            // with the entries from CategoriesSelected.
            categoryControlModelView.Categories = categories;
        }

        /// <summary>
        /// The categories selected property
        /// </summary>
        public static DependencyProperty CategoriesSelectedProperty = DependencyProperty.Register("CategoriesSelected",
            typeof(PatientCategory[]),
            typeof(CategoryControl),
            new PropertyMetadata(null, OnCategoriesSelectedChanged));

        /// <summary>
        /// Called when [categories selected changed].
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <param name="args">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnCategoriesSelectedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Same round trip as OnCategoriesChanged, here so the merge logic in the
            // CategoriesSelected setter runs.
            var categoryControl = obj as CategoryControl;
            if (categoryControl != null)
                categoryControl.CategoriesSelected = (PatientCategory[])args.NewValue;
        }

        /// <summary>
        /// Gets or sets the categories selected.
        /// </summary>
        /// <value>The categories selected.</value>
        public PatientCategory[] CategoriesSelected
        {
            get { return (PatientCategory[])GetValue(CategoriesSelectedProperty); } 
            set
            {
                var categories = new List<PatientCategory>();
                var categoriesFiltered = new List<PatientCategory>();
                SetValue(CategoriesSelectedProperty, value);

                // Collects only the incoming entries flagged IsSelected; these form the base of
                // the new view-model selection.
                foreach (var categoryItem in value)
                {
                    if (categoryItem.IsSelected)
                        categories.Add(categoryItem);
                }
                // With no earlier selection, the selected incoming entries are taken directly.
                if (categoryControlModelView.CategoriesSelected == null)
                    categoryControlModelView.CategoriesSelected = categories;
                else
                {
                    categoriesFiltered = new List<PatientCategory>(value);
                    var search = new List<int>();
                    var index = 0;
                    if (categoriesFiltered != null)
                    {
                        // Marks the index of each current selection whose name, or whose color,
                        // has no match among the incoming entries; an entry missing both is marked
                        // twice.
                        foreach (var patientCategory in categoryControlModelView.CategoriesSelected)
                        {
                            var recordName = categoriesFiltered.Find(item => item.Name == patientCategory.Name);
                            if (recordName == null)
                                search.Add(index);

                            var recordColor = categoriesFiltered.Find(item => item.Color == patientCategory.Color);
                            if (recordColor == null)
                                search.Add(index);
                            index++;
                        }
                    }

                    // Indexes are removed once each, highest first, so each removal leaves the
                    // lower indexes still pointing at the same entries.
                    foreach (var item in search.Distinct().OrderByDescending(i => i))
                    {
                        if (item < categoryControlModelView.CategoriesSelected.Count)
                            categoryControlModelView.CategoriesSelected.RemoveAt(item);
                    }

                    // Current entries that survived and whose names are not yet in the new list
                    // are appended after the newly selected ones. Example: current [A red, B
                    // blue], incoming [A red selected, C green unselected]; the base list is [A],
                    // B has neither name nor color among the incoming and is removed, A is already
                    // present, so the selection becomes [A].
                    foreach (var patientCategory in categoryControlModelView.CategoriesSelected)
                    {
                        var recordCategories = categories.Find(item => item.Name == patientCategory.Name);
                        if (recordCategories == null)
                            categories.Add(patientCategory);
                    }
                    categoryControlModelView.CategoriesSelected = categories;
                }
                // Rebuilds the view model's full category lists from the new property value.
                SetCategoriesSelected();
            }
        }

        /// <summary>
        /// Sets the categories selected.
        /// </summary>
        private void SetCategoriesSelected()
        {
            var categories = new List<PatientCategory>();
            var categoriesAux = new List<PatientCategory>();
            var categoriesTot = new List<PatientCategory>();
            // categoriesTot and categoriesAux receive every entry in the property value, while
            // categories keeps only the selected ones.
            foreach (var category in CategoriesSelected)
            {
                categoriesTot.Add(category);
                categoriesAux.Add(category);
                if (category.IsSelected)
                    categories.Add(category);
            }
            // An extra entry flagged IsEditor, named from the MiscRes:txtManageCategories
            // resource, stands for managing categories and is appended to both full lists only
            // when the view model allows category management.
            var patientCategoryEditor = new PatientCategory { Name = DefaultConfigurationData.GetResourceByName("MiscRes:txtManageCategories"), IsEditor = true };
            if (categoryControlModelView.AllowCategoryManagement)
            {
                categoriesAux.Add(patientCategoryEditor);
                categoriesTot.Add(patientCategoryEditor);
            }

            // Only fills the selection when the view model has none; after the setter above it
            // already has one.
            if (categoryControlModelView.CategoriesSelected == null)
                categoryControlModelView.CategoriesSelected = categories;

            categoryControlModelView.Categories = categoriesAux;
            categoryControlModelView.CategoriesTot = categoriesTot;

            // Copies each selected entry's IsSelected onto the entry with the same name in the
            // view model's Categories list; names with no match are skipped.
            foreach (var patientCategory in categoryControlModelView.CategoriesSelected)
            {
                var record = categoryControlModelView.Categories.Find(item => item.Name == patientCategory.Name);
                var key = categoryControlModelView.Categories.FindIndex(item => item.Name == patientCategory.Name);
                if (key >= 0)
                {
                    record.IsSelected = patientCategory.IsSelected;
                    categoryControlModelView.Categories[key] = record;
                }
                var recordTot = categoryControlModelView.CategoriesTot.Find(item => item.Name == patientCategory.Name);
                var keyTot = categoryControlModelView.CategoriesTot.FindIndex(item => item.Name == patientCategory.Name);
                if (keyTot >= 0)
                {
                    record.IsSelected = patientCategory.IsSelected;
                    categoryControlModelView.Categories[keyTot] = recordTot;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryControl" /> class.
        /// </summary>
        /// <param name="businessApi">The business API.</param>
        /// <param name="patientId">The patient identifier.</param>
        /// <param name="isEdit">if set to <c>true</c> [is edit].</param>
        /// <param name="allowCategoryManagement">if set to <c>true</c> [allow category management].</param>
        /// <param name="onCategoryFieldsChangedEvent">The on category fields changed event.</param>
        public CategoryControl(BusinessAPI businessApi, int? patientId, bool isEdit, bool allowCategoryManagement, 
            PatientFieldsSetupConfiguration.CategoryFieldsChanged onCategoryFieldsChangedEvent)
        {
            InitializeComponent();
            // The view model receives the business API, optional patient ID, edit flag, management
            // flag and change callback; it must exist before any property setter runs, as the
            // setters use it.
            categoryControlModelView = new CategoryControlModelView(businessApi, patientId, isEdit, allowCategoryManagement, onCategoryFieldsChangedEvent);
            // Setting DataContext makes the view model the source for the control's bindings.
            DataContext = categoryControlModelView;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryControl"/> class.
        /// </summary>
        public CategoryControl()
        {
            InitializeComponent();
            // Uses the view model's parameterless constructor, so it gets none of the business
            // API, patient or management settings.
            categoryControlModelView = new CategoryControlModelView();
            DataContext = categoryControlModelView;
        }
    }
}
