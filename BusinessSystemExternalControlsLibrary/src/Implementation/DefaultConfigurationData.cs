/*
 * Holds the factory defaults as fixed XML text and resolves localized and error strings. Every
 * default is a read-only static property that returns one literal. The defaults cover an empty
 * module bar, one patient list column layout, one patient detail layout per country, the setup
 * wizard values and a view state. Nothing in the class picks a country; the caller reads the
 * property it needs. Localized text comes two ways. GetResourceByName resolves a key through the
 * shared _locText on the WPF dispatcher thread, while the GetEmbeddedResourceByName overloads ask
 * LocaleResourceReader with an explicit or current culture ID. GetEmbeddedError fetches a text and
 * passes it to GetError to be split into number, title and message, and falls back to FatalError's
 * fixed values when that split fails.
 */
using System;
using System.Linq;
using log4net;
using System.Windows;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Extensions;
using System.Resources;
using System.Windows.Controls;

namespace BusinessSystemExternalControlsLibrary.Implementation
{
    /// <summary>
    /// Static class whose only state is the log and _locText fields. The default properties keep no
    /// state of their own; they return constants. GetResourceByName is the one member that changes
    /// shared state, because it rewrites _locText on every call. For that reason it does all of its
    /// work inside a delegate that runs on the dispatcher thread. Lookup failures are logged, and
    /// the caller gets an empty string, false or fallback values instead of an exception.
    /// GetEmbeddedError is the one exception to this, since it has no try block.
    /// </summary>
    public static class DefaultConfigurationData
    {
        /// <summary>
        /// Logger named after this class. Every catch block and GetError's format check write
        /// through it. A failed lookup is therefore visible only in the log, while the caller
        /// carries on with an empty string, a false return or the FatalError values.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DefaultConfigurationData));

        /// <summary>
        /// Default Vaule of Modules Bar
        /// </summary>
        public static string ModuleBarConfigurationDefault
        {
            // Returns the same literal on every read. C# interns string literals and strings are
            // immutable, so a caller that wants to change the module setup must build a new
            // string. It cannot change the default that other callers see.
            get
            {
                // Root Modules element with OrderType 'UserDefined' and no child elements. A fresh
                // setup therefore starts with an empty module list whose ordering mode is already
                // UserDefined. Any module entries have to be added to stored settings made from
                // this text, not to this literal.
                return "<Modules OrderType='UserDefined'></Modules>";
            }
        }

        /// <summary>
        ///Default Value of PatientList Field Setup 
        /// </summary>
        public static string PatientListFieldsSetupConfigurationDefault
        {
            // Column defaults for the patient list. Unlike the detail layouts below, this string
            // has no per-country versions, so every country starts from the same list setup. A
            // change here affects all of them.
            get
            {
                // Contains 29 Field elements under Patients/Patient/Fields. Each one has ID,
                // TranslatedName, Active, Visible, IsSorted, SortValue, Index and Customizable.
                // Only FirstName (Index 0) and LastName (Index 1) are Visible='True'. Every other
                // field is Active but not visible and shares Index 50. No field is sorted, and
                // SortValue is empty throughout. Only Other1 and Other2 have Customizable='True'.
                // Comments, Category and Image appear in the detail layouts but are absent here.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False'/><Field ID='CreateDate' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='CreatedBy' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Visible='True' IsSorted='False' SortValue='' Index='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Visible='True' IsSorted='False' SortValue='' Index='1' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='True'/><Field ID='Other2' TranslatedName='' Active='True' Visible='False' IsSorted='False' SortValue='' Index='50' Customizable='True'/></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Australia Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultAustralia
        {
            // Detail layout that works as the common baseline. Most other country properties hold
            // the same field values and differ from it at most in whitespace. Germany and United
            // States change specific attributes.
            get
            {             
                // Contains 32 Field elements with ID, TranslatedName, Active, Required,
                // NormalView, AdvancedView and Customizable. Every field has a non-zero number in
                // exactly one of NormalView and AdvancedView; the other is 0. Only FirstName and
                // LastName are Required. Salutation, Referral, Insurance1 and Insurance2 are
                // Active='False' but keep AdvancedView 6, 19, 20 and 21. Compared with the list
                // layout, this adds Comments, Category and Image, all in the normal view.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Brazil Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultBrazil
        {
            // Brazil default. Its field values match the Australia string. A change meant for all
            // baseline countries therefore has to be made here and in each sibling literal
            // separately, because the text is duplicated, not shared.
            get
            {
                // The only textual difference from Australia is a doubled space after PatientNo's
                // AdvancedView attribute. Whitespace between attributes has no meaning in XML, so
                // the parsed layout is the same field by field.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1'  Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Canada Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultCanada
        {
            // Canada default, a separate literal with the baseline values. Editing it changes only
            // the settings built from this property, not those of other countries.
            get
            {
                // FirstName and LastName are the only fields with Required='True'. Every other
                // field is optional, including BirthDate and Gender in the normal view and the
                // inactive fields. Required and the two view numbers are separate attributes, so
                // moving a field between views does not change whether it is required.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for China Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultChina
        {
            // China default with the baseline values and the same field order as every other
            // detail layout.
            get
            {
                // Differs from Australia only by the doubled space in the PatientNo element, as in
                // Brazil. The element order is the same as in every other detail layout.
                // Administrative fields come first, then names, personal data, address, contact,
                // Physician, Referral and insurance. The string ends with Comments, Other1,
                // Other2, Category and Image.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1'  Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Denmark Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultDenmark
        {
            // Denmark default with the baseline values.
            get
            {
                // The Insurance1 element has a doubled space before Customizable; otherwise the
                // text follows Australia. Salutation, Referral, Insurance1 and Insurance2 are
                // Active='False'. Four of the 32 fields therefore start switched off while still
                // holding their advanced view numbers.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20'  Customizable='False'/><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Finland Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultFinland
        {
            // Finland default with the baseline values.
            get
            {
                // Customizable='True' appears only on Other1 and Other2, which sit in the advanced
                // view at 20 and 21. Every named patient field, such as Physician, SSNumber or
                // Category, is Customizable='False'. This matches the list layout, where the same
                // two fields are the only customizable ones.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for France Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultFrance
        {
            // France default with the baseline values.
            get
            {
                // TranslatedName is an empty attribute on every field here, and in every other
                // field string in this class. The defaults therefore store no display text for any
                // field, only IDs and flags.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Germany Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultGermany
        {
            // Germany default. It is one of only two detail layouts whose field values differ from
            // the baseline, so it cannot be replaced by a copy of another country's string.
            get
            {
                // Differences from Australia: MiddleName, Address3 and Province are
                // Active='False'; Referral, Insurance1 and Insurance2 are Active='True'; and
                // Comments has NormalView='7' instead of 6. Salutation stays inactive, as in the
                // baseline. The switched-off fields keep their advanced numbers: MiddleName 5,
                // Address3 9 and Province 10. Their positions are therefore the same as in every
                // other layout.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='7' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Hungary Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultHungary
        {
            // Hungary default with the baseline values.
            get
            {
                // The text matches Australia except for spacing in the PatientNo element. Here it
                // has a doubled space before Customizable and no space before the closing slash.
                // Both forms parse to the same element with the same attributes.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1'  Customizable='False'/><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Italy Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultItaly
        {
            // Italy default with the baseline values.
            get
            {
                // Normal view numbers by value: LastName 1, FirstName 2, BirthDate 3, Gender 4,
                // Address1 5, City 6, then Category 10 and Image 11. No field uses 7, 8 or 9 here.
                // United States fills those numbers with ZipCode, Province and Comments.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Japan Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultJapan
        {
            // Japan default with the baseline values.
            get
            {
                // The four administrative fields come first in advanced order: PatientNo 1,
                // CreateDate 2, CreatedBy 3, ActivePatient 4. All four are Active, not Required
                // and not customizable. MiddleName follows at 5, then Salutation at 6 and Title at
                // 7.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Korea Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultKorea
        {
            // Korea default with the baseline values.
            get
            {
                // Comments, Category and Image are the three fields that exist in the detail
                // layouts but not in the patient list string. Here they have NormalView 6, 10 and
                // 11, with AdvancedView 0 for each.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Lithuania Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultLithuania
        {
            // Lithuania default with the baseline values.
            get
            {
                // Salutation is Active='False' but keeps AdvancedView='6', between MiddleName at 5
                // and Title at 7. The advanced numbering therefore has no gap at 6 even though
                // that field starts switched off.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }


        /// <summary>
        /// Default Value of PatientDetails Field Setup for Netherlands Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultNetherlands
        {
            // Netherlands default with the baseline values.
            get
            {
                // LastName has NormalView 1 and FirstName has 2, so in numeric order the surname
                // comes before the given name. The patient list string is the other way round:
                // FirstName has Index 0 and LastName has Index 1.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for New Zealand Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultNewZealand
        {
            // New Zealand default with the baseline values.
            get
            {
                // Boolean attributes are written 'True' and 'False' with capitals. That is the
                // text bool.ToString produces, and bool.Parse reads it back. The view numbers are
                // plain integer strings with no padding.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Norway Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultNorway
        {
            // Norway default with the baseline values.
            get
            {
                // Every attribute value uses single quotes, which XML allows. This lets the
                // verbatim @ literal hold the markup without doubling any double-quote characters.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Poland Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultPoland
        {
            // Poland default with the baseline values.
            get
            {
                // Only Address1 (5) and City (6) of the address fields are in the normal view.
                // Address2, Address3, Province, ZipCode and Country are in the advanced view at 8,
                // 9, 10, 11 and 12. United States is the layout that moves ZipCode and Province
                // into the normal view instead.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Portugal Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultPortugal
        {
            // Portugal default with the baseline values.
            get
            {
                // The contact fields are all in the advanced view with consecutive numbers:
                // HomeTelephone 13, WorkTelephone 14, MobileTelephone 15, EMail 16. All four are
                // Active and optional.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Russia Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultRussia
        {
            // Russia default with the baseline values.
            get
            {
                // SSNumber and Physician are Active in the advanced view at 17 and 18, directly
                // before the inactive Referral at 19.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Spain Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultSpain
        {
            // Spain default with the baseline values.
            get
            {
                // Image has the highest normal view number, 11, and is the last element in the
                // string, after Category at 10. Both are Active, optional and not customizable.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Slovakia Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultSlovakia
        {
            // Slovakia default with the baseline values.
            get
            {
                // Country is Active in the advanced view at 12. It comes after ZipCode at 11 and
                // before the telephone fields, which start at 13.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Sweden Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultSweden
        {
            // Sweden default with the baseline values.
            get
            {
                // MiddleName is Active here, with AdvancedView 5. Germany is the only detail
                // layout in this class that switches it off.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Switzerland Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultSwitzerland
        {
            // Switzerland default with the baseline values.
            get
            {
                // Title is Active at AdvancedView 7. Salutation, just before it at 6, is inactive,
                // so of the two only Title starts enabled.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Taiwan Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultTaiwan
        {
            // Taiwan default with the baseline values.
            get
            {
                // As in Brazil and China, the only difference from Australia is the doubled space
                // after PatientNo's AdvancedView attribute.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1'  Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for Turkey Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultTurkey
        {
            // Turkey default with the baseline values.
            get
            {
                // BirthDate has NormalView 3 and Gender has 4. In numeric order, birth date
                // therefore comes right after the two name fields and before gender.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for United Kingdom Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultUnitedKingdom
        {
            // United Kingdom default. Unlike United States, it keeps the baseline values.
            get
            {
                // Every detail property returns its own literal, so changing a value here leaves
                // the other 26 country strings as they are. A baseline change has to be copied
                // into each of them.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False' /><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='11' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='20' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='21' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of PatientDetails Field Setup for United States Setting
        /// </summary>
        public static string PatientFieldsSetupDefaultUnitedStates
        {
            // United States default. With Germany, it is one of the two layouts whose values
            // differ from the baseline.
            get
            {
                // ZipCode and Province move to the normal view at 7 and 8, and Comments moves to
                // 9. The normal view therefore runs LastName 1 through Comments 9, then Category
                // 10 and Image 11. With Province and ZipCode out of the advanced view, the later
                // advanced numbers are lower: they run from Country at 10 down to Insurance2 at
                // 19. Other1 and Other2 keep 20 and 21. Active and Required match the baseline.
                return @"<Patients><Patient><Fields><Field ID='PatientNo' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='1' Customizable='False'/><Field ID='CreateDate' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='2' Customizable='False'/><Field ID='CreatedBy' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='3' Customizable='False' /><Field ID='ActivePatient' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='4' Customizable='False' /><Field ID='FirstName' TranslatedName='' Active='True' Required='True' NormalView='2' AdvancedView='0' Customizable='False' /><Field ID='LastName' TranslatedName='' Active='True' Required='True' NormalView='1' AdvancedView='0' Customizable='False' /><Field ID='MiddleName' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='5' Customizable='False' /><Field ID='Gender' TranslatedName='' Active='True' Required='False' NormalView='4' AdvancedView='0' Customizable='False' /><Field ID='BirthDate' TranslatedName='' Active='True' Required='False' NormalView='3' AdvancedView='0' Customizable='False' /><Field ID='Salutation' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='6' Customizable='False' /><Field ID='Title' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='7' Customizable='False' /><Field ID='Address1' TranslatedName='' Active='True' Required='False' NormalView='5' AdvancedView='0' Customizable='False' /><Field ID='Address2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='8' Customizable='False' /><Field ID='Address3' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='9' Customizable='False' /><Field ID='Province' TranslatedName='' Active='True' Required='False' NormalView='8' AdvancedView='0' Customizable='False' /><Field ID='ZipCode' TranslatedName='' Active='True' Required='False' NormalView='7' AdvancedView='0' Customizable='False' /><Field ID='City' TranslatedName='' Active='True' Required='False' NormalView='6' AdvancedView='0' Customizable='False' /><Field ID='Country' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='HomeTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='10' Customizable='False' /><Field ID='WorkTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='12' Customizable='False' /><Field ID='MobileTelephone' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='13' Customizable='False' /><Field ID='EMail' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='14' Customizable='False' /><Field ID='SSNumber' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='15' Customizable='False' /><Field ID='Physician' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='16' Customizable='False' /><Field ID='Referral' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='17' Customizable='False' /><Field ID='Insurance1' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='18' Customizable='False' /><Field ID='Insurance2' TranslatedName='' Active='False' Required='False' NormalView='0' AdvancedView='19' Customizable='False' /><Field ID='Comments' TranslatedName='' Active='True' Required='False' NormalView='9' AdvancedView='0' Customizable='False' /><Field ID='Other1' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='20' Customizable='True' /><Field ID='Other2' TranslatedName='' Active='True' Required='False' NormalView='0' AdvancedView='21' Customizable='True' /><Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0' Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0' Customizable='False' /></Fields></Patient></Patients>";
            }
        }

        /// <summary>
        /// Default Value of NOAH ConfigurationWizard
        /// </summary>
        public static string NoahConfigurationWizardDefault
        {
            // Starting values for the setup wizard. Like the other properties it returns a
            // constant, so the wizard's starting values change only when this literal is edited.
            get
            {
                // Unlike the field layouts, this text starts with an XML declaration.
                // ConfigSettings holds empty Server and ScheduleBackup elements, Manual patient
                // numbering, EnableEditActions False, EnableInternetUpdates True, a preset
                // notification e-mail value and ShowDesktopIcon True. The values are element text,
                // not attributes, and the booleans are capitalised.
                return @"<?xml version='1.0' encoding='utf-8'?><ConfigSettings><Server /><PatientNumbering>Manual</PatientNumbering><EnableEditActions>False</EnableEditActions><ScheduleBackup /><EnableInternetUpdates>True</EnableInternetUpdates><NotificationEmail>feedback@support.example</NotificationEmail><ShowDesktopIcon>True</ShowDesktopIcon></ConfigSettings>";
            }
        }

        /// <summary>
        /// Default Value of NOAH GuiSettings
        /// </summary>
        public static string NoahGUISettingsDefault
        {
            // Default view state: which boxes start expanded, the window state, the saved bounds
            // and whether all patients are shown.
            get
            {
                // Also starts with an XML declaration. The booleans here are lowercase, unlike the
                // capitalised values in the wizard and field strings; bool.Parse accepts either
                // case. The comment and devices boxes start expanded and the contact info box
                // starts collapsed. WinState is Normal, RestoreBounds is empty and
                // IsShowAllPatientsChecked is true.
                return @"<?xml version='1.0' encoding='utf-8'?><ViewSettings><IsCommentBoxExpanded>true</IsCommentBoxExpanded><IsContactInfoBoxExpanded>false</IsContactInfoBoxExpanded><IsDevicesBoxExpanded>true</IsDevicesBoxExpanded><WinState>Normal</WinState><RestoreBounds></RestoreBounds><IsShowAllPatientsChecked>true</IsShowAllPatientsChecked></ViewSettings>";
            }
        }

        /// <summary>
        /// Value based on the FieldID passed in parameter 
        /// </summary>
        /// <param name="fieldID">Field ID representing the desired value</param>
        /// <returns>Value of the Field ID</returns>
        public static string GetResourceByName(string fieldID)
        {
            // This value is returned unchanged if anything below throws, so the caller gets an
            // empty string on any failure. That includes the case where Application.Current is
            // null because no WPF application is running; the NullReferenceException from reading
            // its Dispatcher is caught below.
            string resourceID = "";
            // Dispatcher.Invoke is synchronous, so the calling thread waits until the delegate has
            // run and resourceID is filled before the method returns. Send is the highest
            // dispatcher priority. When the caller is already on the dispatcher thread, the
            // delegate runs directly instead of being queued. Because every access to _locText
            // happens on that one thread, two callers cannot interleave setting the key and
            // resolving it.
            try
            {
                // the lookup has to run on the main thread
                MainDispatcher().Invoke(System.Windows.Threading.DispatcherPriority.Send, new System.Threading.ThreadStart(() =>
                {
                    // _locText is one static instance shared by all callers, so its key is
                    // overwritten on every call. Setting the key and resolving it must stay
                    // together in this delegate. Example: fieldID 'FirstName' gives a key made of
                    // the fixed prefix, a colon and 'FirstName'.
                    _locText.ResourceIdentifierKey = "Noah4LocaleResource:" + fieldID;

                    // The resolved text is written into the captured local resourceID through the
                    // out parameter. C# allows a lambda to pass a captured outer local by out, so
                    // after Invoke returns, the method reads the value the delegate wrote.
                    _locText.ResolveLocalizedValue(out resourceID);
                }));
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the delegate come back through Dispatcher.Invoke on the
                // calling thread. They land here with the dispatcher errors and are only logged.
                log.Error("BusinessSystemExternalControlsLibrary.Implementation.DefaultConfigurationData.GetResourceByName() " + ex);
            }
            // Either the resolved text or the initial empty string.
            return resourceID;
        }

        /// <summary>
        /// The WPF application's dispatcher, asked in a method of its own: where WPF itself is missing
        /// (as under Mono) the call fails inside GetResourceByName's try, as with no application running.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static System.Windows.Threading.Dispatcher MainDispatcher()
        {
            return Application.Current.Dispatcher;
        }

        /// <summary>
        /// GetRted string value based on field id and culture id
        /// </summary>
        /// <param name="fieldId">Input field id</param>
        /// <param name="cultureId">Selected culture id</param>
        /// <returns>String value</returns>
        public static string GetEmbeddedResourceByName(string fieldId, int cultureId)
        {
            // The culture is given as an integer LCID, the Windows locale number (for example 1033
            // for en-US), and is passed through unchanged. This overload does not look at the
            // current UI culture.
            try
            {
                // The reader's result is returned as it is. Only an exception leads to the
                // empty-string path below.
                return LocaleResourceReader.GetEmbeddedResource(fieldId, cultureId);
            }
            catch (Exception ex)
            {
                // Logs the method name with the exception; the requested fieldId and cultureId are
                // not part of the message.
                log.Error("BusinessSystemExternalControlsLibrary.Implementation.DefaultConfigurationData.GetEmbeddedResourceByName() " + ex);
            }
            // Reached only when GetEmbeddedResource throws. Callers receive the empty string
            // instead of an exception.
            return string.Empty;
        }

        /// <summary>
        /// GetRted string value based on field id and culture id
        /// </summary>
        /// <param name="fieldId">Input field id</param>
        /// <returns>String value</returns>
        public static string GetEmbeddedResourceByName(string fieldId)
        {
            // Same as the two-argument overload, but the culture comes from WPFLocalizeExtension's
            // LocalizeDictionary. The text returned follows the culture the dictionary is set to
            // at the moment of the call.
            try
            {
                // The culture is read at call time, so changing it later does not update a string
                // already returned. Instance.Culture is read inside the try, so a failure there is
                // also logged and becomes the empty string.
                return LocaleResourceReader.GetEmbeddedResource(fieldId, LocalizeDictionary.Instance.Culture.LCID);
            }
            catch (Exception ex)
            {
                // Logs with the same method name as the two-argument overload.
                log.Error("BusinessSystemExternalControlsLibrary.Implementation.DefaultConfigurationData.GetEmbeddedResourceByName() " + ex);
            }
            // Fallback for any exception from reading the culture or from the reader.
            return string.Empty;
        }

        /// <summary>
        /// GetEmbedded error data
        /// </summary>
        /// <param name="resID">Requested resource data</param>
        /// <param name="errorID">Output int value containing the ID of the passed error code</param>
        /// <param name="titel">Titel (shortdescription) of the passed error code</param>
        /// <param name="msg">Full Text of the passed error value</param>
        public static void GetEmbeddedError(string resID, out int errorID, out string titel, out string msg, int cultureId)
        {
            // There is no try block here, so an exception from GetEmbeddedResource leaves this
            // method and reaches the caller, unlike in the GetEmbeddedResourceByName overloads.
            string resourceText = LocaleResourceReader.GetEmbeddedResource(resID, cultureId);
            // GetError parses resourceText into the three outputs and returns false on any format
            // problem or exception. resID is passed only so that GetError's log message can name
            // the key whose text was malformed.
            if (!GetError(resID, resourceText, out errorID, out titel, out msg))
            {
                // On failure, the out values from GetError are overwritten with FatalError's fixed
                // ones, so callers always get an ID, a title and a message. Example: the text
                // '20026' has no space, so GetError returns false. The caller then receives ID
                // 50125 and the title 'Fatal error loading 20026.'.
                FatalError(resourceText, out errorID, out titel, out msg);
            }
        }

         /// <summary>
        /// Gets and returns the error number, titel and message - strings must be on the following form
        /// 20026 Non fatal error | Error. Cannot export data directory information. Please correct your configuration and try again.
        /// First characters must be the error id,
        /// Secondly, after space sign, the name of the error must show,
        /// Third, after a vertical bar the detailed message is written
        /// </summary>
        /// <param name="ResID">Requested resource data</param>
        /// <param name="ResValue">Resource value</param>
        /// <param name="ErrorID">Output int value containing the ID of the passed error code</param>
        /// <param name="Titel">Titel (shortdescription) of the passed error code</param>
        /// <param name="Msg">Full Text of the passed error value</param>
        /// <returns>Boolean value indication that the selected error code data exists or not</returns>
        private static bool GetError(string ResID, string ResValue, out int ErrorID, out string Titel, out string Msg)
        {
            // C# requires out parameters to be assigned on every path, including early returns and
            // the catch. All three are therefore set to 0 and empty strings first, and these are
            // the values left behind when parsing fails.
            ErrorID = 0;
            Titel = "";
            Msg = "";

            // Any exception in the parsing steps below turns into a false return instead of
            // reaching GetEmbeddedError.
            try
            {
                // One-element separator array used for both splits. It holds a space for the first
                // split and a vertical bar for the second.
                char[] seps1 = new Char[1];
                string[] tmps;
                string tmpmsg = ResValue;

                // Leading whitespace is removed so that a text like '  20026 Title' still starts
                // with the number. A null ResValue throws a NullReferenceException here, and the
                // catch turns it into false.
                tmpmsg = tmpmsg.TrimStart();
                seps1[0] = ' ';
                // A split with a count of 2 cuts only at the first space, so the title and message
                // keep their inner spaces. Example: '20026 Non fatal error | Error. Cannot
                // export...' gives '20026' and 'Non fatal error | Error. Cannot export...'.
                tmps = tmpmsg.Split(seps1, 2);

                // Fewer than two parts means no space was left after trimming, for example '20026'
                // alone or an empty string. Tabs and other whitespace do not count, because only
                // the space character is a separator.
                if (tmps.Length < 2)
                {
                    // Logs the resource key, not the text. GetEmbeddedError then falls back to
                    // FatalError.
                    log.ErrorFormat("Text.GetError: Format error in error text when loading {0}. Format error in text loaded", ResID);
                    return false;
                }
                // Convert.ToInt32 parses the first part using the current culture. A start that is
                // not a number, such as 'Error 12', throws FormatException. A number beyond the
                // Int32 range throws OverflowException. Both are caught below with ErrorID still
                // 0. A leading sign is accepted, so '-5 x' gives -5.
                ErrorID = Convert.ToInt32(tmps[0]);
                seps1[0] = '|';
                // The second split cuts only at the first '|', so the message may itself contain
                // bars. For the example above, it gives 'Non fatal error ' and ' Error. Cannot
                // export...'.
                tmps = tmps[1].Split(seps1, 2);
                Titel = tmps[0];
                // Trim removes the space left before the bar, giving 'Non fatal error'.
                Titel = Titel.Trim();
                // With no bar, the text is a title with no message. '20026 Disk full' returns true
                // with Titel 'Disk full' and Msg still empty.
                if (tmps.Length > 1)
                {
                    Msg = tmps[1];
                    // Trims the space after the bar, giving 'Error. Cannot export data directory
                    // information. ...'.
                    Msg = Msg.Trim();
                }

                // Returns true whenever a number and a space were found, even if the title or
                // message is empty. '20026 |' gives ID 20026 with both strings empty.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from null input or number parsing is logged and reported as false.
                // Nothing after the number parse can throw for a non-null string, so the out
                // values are still the initial 0 and empty strings.
                log.Error("Text.GetError: Exception caught: " + ex);
                return false;
            }
        }

        /// <summary>
        /// Null resources given as out parameter
        /// </summary>
        /// <param name="resourceText">Text of the resource</param>
        /// <param name="errorID">Output int value containing the ID of the passed error code</param>
        /// <param name="titel">Titel (shortdescription) of the passed error code</param>
        /// <param name="msg">Full Text of the passed error value</param>
        private static void FatalError(string resourceText, out int errorID, out string titel, out string msg)
        {
            // Fixed error ID used for every text that could not be parsed. Callers see the same
            // number whichever resource failed; the title below carries the detail.
            errorID = 50125;
            // Quotes resourceText, which GetEmbeddedError fills with the looked-up text, not the key.
            // If that text is null, string concatenation treats it as empty and the title becomes
            // 'Fatal error loading .'.
            titel = "Fatal error loading " + resourceText + ".";
            // Fixed English text that is not taken from the resources, so it is still available
            // when the resource lookup itself produced the unusable text.
            msg = "Fatal eror occured when trying to load the error text message from the resource file. Please contact your system administrator";
            // Logs all three values, so the failure is recorded even though the caller receives
            // ordinary-looking outputs.
            log.ErrorFormat("Text.Fatal: ErrorID {0}, Titel {1}, Msg {2}", errorID, titel, msg);
        }

        /// <summary>
        /// One LocTextExtension shared by every GetResourceByName call instead of one per lookup.
        /// Its ResourceIdentifierKey is reset on each call, so its state belongs to the most recent
        /// lookup, and it should only be used inside that dispatcher delegate. Static field
        /// initializers run before the class is first used, so it exists even though it is declared
        /// last.
        /// </summary>
        static LocTextExtension _locText = new LocTextExtension(); 
    }
}
