using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

namespace Cyredor.SettingsFile
{
    /// <summary>
    /// These types represent the type of vaidation that occurred.
    /// </summary>
    public enum ValidationType
    {
        /// <summary>
        /// Unknow error occurred in this object
        /// </summary>
        kUnknown = 0,
        /// <summary>
        /// The job title has too many elements in it
        /// </summary>
        kJobTitleTooManyElements = 1,
        /// <summary>
        /// The doc title has too many elements in it
        /// </summary>
        kDocTitleTooManyElements = 2,
        /// <summary>
        /// The client title has too many elements in it
        /// </summary>
        kClientTitleTooManyElements = 3,
        /// <summary>
        /// The attribute has no mapping for the Doc Number
        /// </summary>
        kDocNumberMissingAttributeMapping = 4,
        /// <summary>
        /// The attribute has no mapping for the Scale
        /// </summary>
        kScaleMissingAttributeMapping = 5,
        /// <summary>
        /// The attribute has no mapping for the Status
        /// </summary>
        kStatusMissingAttributeMapping = 6,
        /// <summary>
        /// This title block value has not value supplied for it
        /// </summary>
        kMissingValue = 7,
        /// <summary>
        /// The attribute has no mapping for the Next Rev Index
        /// </summary>
        kRevNextIndexMissingAttributeMapping = 8,
        /// <summary>
        /// The attribute has no mapping for the Ref Index
        /// </summary>
        kRefIndexMissingAttributeMapping = 9,
        /// <summary>
        /// The attribute has no mapping for the Rev Index.
        /// </summary>
        kRevIndexMissingAttributeMapping = 10,
        /// <summary>
        /// The attribute has no mapping for the Rev Rev.
        /// </summary>
        kRevRevMissingAttributeMapping = 11,
        /// <summary>
        /// The attribute has no mapping for the Rev Day.
        /// </summary>
        kRevDayMissingAttributeMapping = 12,
        /// <summary>
        /// The attribute has no mapping for the Rev Month.
        /// </summary>
        kRevMonthMissingAttributeMapping = 13,
        /// <summary>
        /// The attribute has no mapping for the Rev Year.
        /// </summary>
        kRevYearMissingAttributeMapping = 14,
        /// <summary>
        /// The attribute has no mapping for the Rev By.
        /// </summary>
        kRevByMissingAttributeMapping = 15,
        /// <summary>
        /// The attribute has no mapping for the Rev Checked.
        /// </summary>
        kRevCheckedMissingAttributeMapping = 16,
        /// <summary>
        /// The attribute has no mapping for the Rev Approved.
        /// </summary>
        kRevApprovedMissingAttributeMapping = 17,
        /// <summary>
        /// The attribute is a legacy attribute, that is IRevisionAttributeIndex instead of RevisionAttributeIndex
        /// </summary>
        kLegacyAttributeMappingFound = 18,
        /// <summary>
        /// The attribute is a multivalued legacy attribute, that is IRevisionAttributeIndex:1 instead of RevisionAttributeIndex
        /// </summary>
        kMultiValuedLegacyAttributeMappingFound = 19,
        /// <summary>
        /// The attribute is a duplicate attribute mapping that was previous found or has been assigned muliple times.
        /// </summary>
        kDuplicateAttributeMapping = 20,
        /// <summary>
        /// The attribute has no mapping for the category if you are using + in the job attribute
        /// </summary>
        kCategoryAttributeMappingNotUsed = 21,
        /// <summary>
        /// A border type was not defined in DocInfo, but block data for the border was defined.
        /// </summary>
        kMissingBorderSpecification = 22,
        /// <summary>
        /// The valid types (AutoCAD, Admin, Microstation) were not defined in the border type on the left side.
        /// </summary>
        kInvalidBorderMapping = 23,
        /// <summary>
        /// The valid type (AutoCAD) was defined on the right side of the border type mapping, this is being deprecated
        /// by the modeling section, but it found and needs to be removed.
        /// </summary>
        kFoundAutoCADBorderMapping = 24,
        /// <summary>
        /// The valid type (Microstation) was defined on the right side of the border type mapping, this is being
        /// deprecated by the modeling section, but it found and needs to be removed.
        /// </summary>
        kFoundMicrostationBorderMapping = 25,
        /// <summary>
        /// The default space specified isn't either 0 or 1
        /// </summary>
        kDefaultSpaceInvalidValue = 26,
        /// <summary>
        /// The insertable specified isn't either 0 or 1
        /// </summary>
        kInsertableInvalidValue = 27,
        /// <summary>
        /// A path is too long to be parsed
        /// </summary>
        kProjectPathTooLong = 28,
        /// <summary>
        /// A value was found to be empty
        /// </summary>
        kEmptyValue = 29,
        /// <summary>
        /// Some extra data was found after the item
        /// </summary>
        kFoundExtraInfo = 30,
        /// <summary>
        /// Parsing of the job number failed
        /// </summary>
        kJobNumberParsingFailed = 31,
        /// <summary>
        /// The current key is missing
        /// </summary>
        kCurrentKeyMissing = 32,
        /// <summary>
        /// Path parsing failed because an element exceeded maximum limit
        /// </summary>
        kPathElementTooLong = 33,
        /// <summary>
        /// A project label is too long to be parsed
        /// </summary>
        kProjectLabelTooLong = 34,
        /// <summary>
        /// There was no project contents begin and end tag name found in file
        /// </summary>
        kContentsEmpty = 35,
        /// <summary>
        /// A section was specified but was unused (not registered for use, see SS_USE_SECTION macro)
        /// </summary>
        kSectionNotUsed = 37,
        /// <summary>
        /// A section was registered for use but the section was missing from the settings
        /// </summary>
        kSectionMissing = 36,
        /// <summary>
        /// The number of registered sections was cut off because there were more sections
        /// </summary>
        kTooManyElements = 38,
        /// <summary>
        /// There were more lines inside a section than the section would take, they were cut off
        /// </summary>
        kTooManyLines = 39,
        /// <summary>
        /// There was a line in a section that was blank and it was skipped
        /// </summary>
        kEmptyLine = 40,
        /// <summary>
        /// There were more occurrences of a particular section than were allotted and were skipped
        /// </summary>
        kTooManySectionOccurrences = 41,
        /// <summary>
        /// There were an insufficient amount of occurrences of a particular section occurrences
        /// </summary>
        kEmptySectionOccurrence = 42,
        /// <summary>
        /// There must be an equal amount of left side section occurrences as right side occurrences, and there weren't
        /// </summary>
        kNotEnoughMappingsAvailable = 43,
        /// <summary>
        /// There must be an equal amount of left side section occurrences as right side occurrences, and there were too
        /// many
        /// </summary>
        kTooManyMappingsAvailable = 44
    }

    /// <summary>
    /// These types represent what application in Cyredor CAD the validation occured for - not for the program as a whole.
    /// </summary>
    public enum ValidationApplication
    {
        /// <summary>
        /// Unknown application.
        /// </summary>
        kUnknownApplication = 0,
        /// <summary>
        /// In Microstation.
        /// </summary>
        kMicrostation = 1,
        /// <summary>
        /// In AutoCAD.
        /// </summary>
        kAutoCAD = 2,
        /// <summary>
        /// In Columbus.
        /// </summary>
        kColumbus = 3,
        /// <summary>
        /// This value is to be used when an application can no longer be specified, i.e. in a validation event.
        /// </summary>
        kAll = 4,
    }

    /// <summary>
    /// These types represent the level of error occurrences in a CReader.
    /// </summary>
    public enum ValidationLevel
    {
        /// <summary>
        /// User defined level.
        /// </summary>
        kUnknownLevel = 0,
        /// <summary>
        /// Everything is okay.
        /// </summary>
        kOk = 1,
        /// <summary>
        /// There's an info level issue.
        /// </summary>
        kInfo = 2,
        /// <summary>
        /// There's a warning level issue.
        /// </summary>  
        kWarning = 3,
        /// <summary>
        /// There's an error level issue.
        /// </summary> 
        kError = 4
    }

    /// <summary>
    /// A validation  represents an error that occurs in a CReader and conceptually stores validation data.
    /// This is not a component in the .settings files.
    /// </summary>
    [SecurityPermissionAttribute(SecurityAction.Demand, UnmanagedCode = true)]
    public sealed partial class Validation : IDisposable
    {
        /// <summary>
        /// Both branches end in DisposeUnmanaged, so the flag only chooses the route and the result
        /// is the same either way.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                this.DisposeManaged();
            else
                this.DisposeUnmanaged();
        }

        /// <summary>
        /// Repeated calls only set the pointer to null again.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Tells the runtime that finalization is not needed once this object has been
            // disposed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This object holds no managed resources of its own, so disposing it only releases the
        /// unmanaged side.
        /// </summary>
        private void DisposeManaged()
        {
            this.DisposeUnmanaged();
        }

        /// <summary>
        /// Creates the validation of a parse validation: an empty section is a warning, anything else an error.
        /// </summary>
        /// <param name="parseValidation">the parse validation</param>
        public Validation(ParseValidation parseValidation)
        {
            // Only kEmptySection gets its own validation type. Every other parse validation type
            // becomes kUnknown at level kError, and its actual type then survives only in the
            // message text.
            bool emptySection = parseValidation.ParseValidationType == ParseValidationType.kEmptySection;
            m_validationType = emptySection ? ValidationType.kEmptySectionOccurrence : ValidationType.kUnknown;
            // An empty section is reported as a warning, so it does not count as an error.
            m_validationLevel = emptySection ? ValidationLevel.kWarning : ValidationLevel.kError;
            m_message = String.Format(CultureInfo.InvariantCulture, "{0} at line {1}: {2}",
                                      parseValidation.ParseValidationType, parseValidation.LineNumber, parseValidation.Line);
        }

        /// <summary>
        /// The type of this validation.
        /// </summary>
        public ValidationType ValidationType
        {
            get { return m_validationType; }
        }

        /// <summary>
        /// The application this validation occurred for.
        /// </summary>
        public ValidationApplication ValidationApplication
        {
            // This is always kAll, whatever the validation was built from, because no single
            // application can be named here.
            get { return ValidationApplication.kAll; }
        }

        /// <summary>
        /// The level of this validation.
        /// </summary>
        public ValidationLevel ValidationLevel
        {
            get { return m_validationLevel; }
        }

        /// <summary>
        /// The message of this validation, naming the line where it was found.
        /// </summary>
        public string Message
        {
            get { return m_message; }
        }

        /// <summary>
        /// Clears the pointer so that nothing can reach the wrapped object through this instance
        /// any more.
        /// </summary>
        private unsafe void DisposeUnmanaged()
        {
            m_pWrap = null;
        }

        private ValidationType m_validationType;
        private ValidationLevel m_validationLevel;
        private string m_message;
        /// <summary>
        /// Stays null for validations built from a parse validation.
        /// </summary>
        private unsafe CValidation* m_pWrap;
    }
};
