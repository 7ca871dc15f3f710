/*
 * Turns the fixed vault names used by callers into the names given in a per-language text file.
 * The constructor runs LoadLibrary once, and that reads every usable "KEY value" line into
 * LangDictionary. After that, the file is never opened again. Each public getter builds a key from
 * its standard name using one of three patterns, NAME_FIELD_x, NAME_x_TABLE or NAME_x_STRING,
 * through GetFieldValue, GetTableValue or GetStringValue. It then keeps the answer in its own
 * private backing field. A few column getters assign a literal and never touch the dictionary, so
 * a file entry for them has no effect.
 */
using System;
using SelvaVio.Logging;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

namespace SelvaVio.DaldeRioPdm
{
    /// <summary>
    /// Maps standard vault table, column and status names to the names in a language file. Each
    /// property looks its name up on first read and caches it, and returns the standard name when
    /// the file has no entry for it.
    /// </summary>
    public class DaldeRioPdmLocalizer
    {
        /// <summary>
        /// Path given to the constructor and used only by LoadLibrary, for File.Exists and the
        /// StreamReader. A null path makes File.Exists return false, so it behaves like a missing
        /// file and leaves the dictionary empty.
        /// </summary>
        private string LangFile;

        /// <summary>
        /// Keys are stored upper-cased and trimmed, and each one holds the first value the file
        /// gives it. The dictionary is empty when the file is missing or fails to read at once.
        /// </summary>
        private Dictionary<string, string> LangDictionary;
        /// <summary>
        /// Logger stored as passed to the constructor. LoadLibrary reaches it through Log when
        /// reading the file throws.
        /// </summary>
        private ILogger _logger;
        /// <summary>
        /// Only LoadLibrary writes to this log, when the language file cannot be read.
        /// </summary>
        protected ILogger Log { get { return _logger; } }
        /// <summary>
        /// Caches for the table-name getters. A string field starts as null, and IsNullOrEmpty
        /// treats null like empty, so the first read of each getter runs its lookup.
        /// </summary>
        private string docTable;
        private string revisionsTable;
        private string eventLogTable;
        private string parentChildTable;
        private string partTable;
        private string assemblyTable;
        private string drawingTable;
        private string genericTable;
        private string projectTable;
        /// <summary>
        /// Caches for the column-name getters. Most are filled through GetFieldValue, and a few
        /// getters assign a fixed literal instead.
        /// </summary>
        private string uidField;
        private string docUidField;
        private string parentUidField;
        private string childUidField;
        private string tField;
        private string idField;
        private string descriptionField;
        private string fileNameField;
        private string fileDictionaryField;
        private string revisionField;
        private string stateField;
        private string creationDateField;
        private string createdByField;
        private string approvedDateField;
        private string approvalByField;
        private string activeRevisionField;
        private string adwTimeStampField;
        private string cadUpdateStampField;
        private string checkedOutByField;
        private string checkedOutDateField;
        private string companyIdField;
        private string configRevField;
        private string configStateField;
        private string configurationField;
        private string copiedFromIdField;
        private string copiedFromUidField;

        /// <summary>
        /// These caches back both localized columns and literal-only ones. Whether the file is
        /// consulted is decided in each getter, not by the field.
        /// </summary>
        private string dbwarmClassField;
        private string dbwRevUidField;
        private string dbwTaskUidField;
        private string docCadUpdateStampField;
        private string docUpdateStampField;
        private string frozenByField;
        private string frozenDateField;
        private string lastCheckInByField;
        private string lastCheckInDateField;
        private string lastModifiedByField;
        private string lastModifiedDateField;
        private string lastModifiedFileDateField;
        private string makeBuyField;
        private string numberOfSheetsField;
        private string notesField;
        private string ownerCompanyIdField;
        private string parentChildIndexField;
        private string replicationDirtyField;
        private string replicationPartnersField;
        private string scaleField;
        private string sheetFormat;
        private string umField;

        /// <summary>
        /// Caches for the status and BOM-type values. All of them are filled through GetStringValue
        /// and its _STRING key suffix.
        /// </summary>
        private string newState;
        private string checkedInState;
        private string checkedOutState;
        private string releasedState;
        private string obsoleteState;
        private string makeBuyValue;
        private string buyValue;
        private string bomValue;
        private string bomGroupValue;
        private string bomNoExpandValue;
        private string noBomValue;

        /// <summary>
        /// All properties below follow one pattern: an empty backing field means "not looked up
        /// yet". If the file maps a key to an empty value, the lookup runs again on every read and
        /// still returns the empty string.
        /// </summary>
        public string DocTable
        {
            get
            {
                if (string.IsNullOrEmpty(docTable))
                {
                    // Looks up "NAME_DOCUMENT_TABLE" and falls back to "DOCUMENT".
                    docTable = GetTableValue("DOCUMENT");
                }
                return docTable;
            }
        }

        /// <summary>
        /// Reads NAME_REVISIONS_TABLE and falls back to REVISIONS. This entry is separate from
        /// NAME_FIELD_REVISION, which RevisionField reads.
        /// </summary>
        public string RevisionsTable
        {
            get
            {
                if (string.IsNullOrEmpty(revisionsTable))
                {
                    revisionsTable = GetTableValue("REVISIONS");
                }
                return revisionsTable;
            }
        }

        /// <summary>
        /// Underscores in the standard name are kept inside the key, so EVENT_LOG becomes
        /// NAME_EVENT_LOG_TABLE and not a spaced or joined form.
        /// </summary>
        public string EventLogTable
        {
            get
            {
                if (string.IsNullOrEmpty(eventLogTable))
                {
                    eventLogTable = GetTableValue("EVENT_LOG");
                }
                return eventLogTable;
            }
        }

        /// <summary>
        /// Reads NAME_PARENT_CHILD_TABLE and falls back to PARENT_CHILD.
        /// </summary>
        public string ParentChildTable
        {
            get
            {
                if (string.IsNullOrEmpty(parentChildTable))
                {
                    parentChildTable = GetTableValue("PARENT_CHILD");
                }
                return parentChildTable;
            }
        }

        /// <summary>
        /// PartTable, AssemblyTable, DrawingTable and GenericTable each read their own
        /// NAME_..._TABLE entry. Translating one of them leaves the others at their standard names.
        /// </summary>
        public string PartTable
        {
            get
            {
                if (string.IsNullOrEmpty(partTable))
                {
                    partTable = GetTableValue("PART");
                }
                return partTable;
            }
        }

        public string AssemblyTable
        {
            get
            {
                if (string.IsNullOrEmpty(assemblyTable))
                {
                    assemblyTable = GetTableValue("ASSEMBLY");
                }
                return assemblyTable;
            }
        }

        public string DrawingTable
        {
            get
            {
                if (string.IsNullOrEmpty(drawingTable))
                {
                    drawingTable = GetTableValue("DRAWING");
                }
                return drawingTable;
            }
        }

        public string GenericTable
        {
            get
            {
                if (string.IsNullOrEmpty(genericTable))
                {
                    genericTable = GetTableValue("GENERIC");
                }
                return genericTable;
            }
        }

        /// <summary>
        /// Falls back to PROJECT when the file has no NAME_PROJECT_TABLE entry, or when the file
        /// could not be read before reaching that line.
        /// </summary>
        public string ProjectTable
        {
            get
            {
                if (string.IsNullOrEmpty(projectTable))
                {
                    projectTable = GetTableValue("PROJECT");
                }
                return projectTable;
            }
        }

        /// <summary>
        /// The generic unique-id column. DocUidField, ParentUidField, ChildUidField and
        /// CopiedFromUidField each read a separate entry, so each can be translated on its own.
        /// </summary>
        public string UidField
        {
            get
            {
                if (string.IsNullOrEmpty(uidField))
                {
                    // Looks up "NAME_FIELD_UNIQUE_ID" and falls back to "UNIQUE_ID".
                    uidField = GetFieldValue("UNIQUE_ID");
                }
                return uidField;
            }
        }

        public string DocUidField
        {
            get
            {
                if (string.IsNullOrEmpty(docUidField))
                {
                    docUidField = GetFieldValue("DOCUMENT_UNIQUE_ID");
                }
                return docUidField;
            }
        }

        public string ParentUidField
        {
            get
            {
                if (string.IsNullOrEmpty(parentUidField))
                {
                    parentUidField = GetFieldValue("PARENT_UNIQUE_ID");
                }
                return parentUidField;
            }
        }

        public string ChildUidField
        {
            get
            {
                if (string.IsNullOrEmpty(childUidField))
                {
                    childUidField = GetFieldValue("CHILD_UNIQUE_ID");
                }
                return childUidField;
            }
        }

        /// <summary>
        /// Reads NAME_FIELD_T and falls back to "T".
        /// </summary>
        public string TField
        {
            get
            {
                if (string.IsNullOrEmpty(tField))
                {
                    tField = GetFieldValue("T");
                }
                return tField;
            }
        }

        /// <summary>
        /// ID and UNIQUE_ID are different keys, NAME_FIELD_ID and NAME_FIELD_UNIQUE_ID. The lookup
        /// is an exact dictionary match, so one entry never stands in for the other.
        /// </summary>
        public string IdField
        {
            get
            {
                if (string.IsNullOrEmpty(idField))
                {
                    idField = GetFieldValue("ID");
                }
                return idField;
            }
        }

        public string DescriptionField
        {
            get
            {
                if (string.IsNullOrEmpty(descriptionField))
                {
                    descriptionField = GetFieldValue("DESCRIPTION");
                }
                return descriptionField;
            }
        }

        public string FileNameField
        {
            get
            {
                if (string.IsNullOrEmpty(fileNameField))
                {
                    fileNameField = GetFieldValue("FILE_NAME");
                }
                return fileNameField;
            }
        }

        public string FileDictionaryField
        {
            get
            {
                if (string.IsNullOrEmpty(fileDictionaryField))
                {
                    // The key is FILE_DIRECTORY, so the file entry is "NAME_FIELD_FILE_DIRECTORY".
                    fileDictionaryField = GetFieldValue("FILE_DIRECTORY");
                }

                return fileDictionaryField;
            }
        }

        /// <summary>
        /// Reads NAME_FIELD_REVISION. It is unrelated to NAME_REVISIONS_TABLE, so the revision
        /// column and the revisions table translate independently.
        /// </summary>
        public string RevisionField
        {
            get
            {
                if (string.IsNullOrEmpty(revisionField))
                {
                    revisionField = GetFieldValue("REVISION");
                }
                return revisionField;
            }
        }

        /// <summary>
        /// Reads NAME_FIELD_STATE. Status values such as NewState or ReleasedState come from the
        /// _STRING entries, not from this one.
        /// </summary>
        public string StateField
        {
            get
            {
                if (string.IsNullOrEmpty(stateField))
                {
                    stateField = GetFieldValue("STATE");
                }
                return stateField;
            }
        }

        public string CreationDateField
        {
            get
            {
                if (string.IsNullOrEmpty(creationDateField))
                {
                    creationDateField = GetFieldValue("CREATION_DATE");
                }
                return creationDateField;
            }
        }

        public string CreatedByField
        {
            get
            {
                if (string.IsNullOrEmpty(createdByField))
                {
                    createdByField = GetFieldValue("CREATED_BY");
                }
                return createdByField;
            }
        }

        /// <summary>
        /// The key spellings are exact: APPROVED_DATE here and APPROVAL_BY below. An entry named
        /// NAME_FIELD_APPROVED_BY would match neither getter.
        /// </summary>
        public string ApprovedDateField
        {
            get
            {
                if (string.IsNullOrEmpty(approvedDateField))
                {
                    approvedDateField = GetFieldValue("APPROVED_DATE");
                }
                return approvedDateField;
            }
        }

        public string ApprovalByField
        {
            get
            {
                if (string.IsNullOrEmpty(approvalByField))
                {
                    approvalByField = GetFieldValue("APPROVAL_BY");
                }
                return approvalByField;
            }
        }

        /// <summary>
        /// The property name is shortened, but the key is the full ACTIVE_REVISION, giving
        /// NAME_FIELD_ACTIVE_REVISION. The backing field is activeRevisionField.
        /// </summary>
        public string ActiveRevField
        {
            get
            {
                if (string.IsNullOrEmpty(activeRevisionField))
                {
                    activeRevisionField = GetFieldValue("ACTIVE_REVISION");
                }
                return activeRevisionField;
            }
        }

        public string AdwTimeStampField
        {
            get
            {
                if (string.IsNullOrEmpty(adwTimeStampField))
                {
                    adwTimeStampField = GetFieldValue("ADW_TIME_STAMP");
                }
                return adwTimeStampField;
            }
        }

        public string CadUpdateStampField
        {
            get
            {
                if (string.IsNullOrEmpty(cadUpdateStampField))
                {
                    cadUpdateStampField = GetFieldValue("CAD_UPDATE_STAMP");
                }
                return cadUpdateStampField;
            }
        }

        /// <summary>
        /// The key is CHECK_OUT_BY, not CHECKED_OUT_BY, so the file entry must be named
        /// NAME_FIELD_CHECK_OUT_BY. CheckedOutDateField likewise uses NAME_FIELD_CHECK_OUT_DATE.
        /// </summary>
        public string CheckedOutByField
        {
            get
            {
                if (string.IsNullOrEmpty(checkedOutByField))
                {
                    checkedOutByField = GetFieldValue("CHECK_OUT_BY");
                }
                return checkedOutByField;
            }
        }

        public string CheckedOutDateField
        {
            get
            {
                if (string.IsNullOrEmpty(checkedOutDateField))
                {
                    checkedOutDateField = GetFieldValue("CHECK_OUT_DATE");
                }
                return checkedOutDateField;
            }
        }

        /// <summary>
        /// COMPANY_ID is looked up in the file. OwnerCompanyIdField further down returns a literal
        /// and ignores the file.
        /// </summary>
        public string CompanyIdField
        {
            get
            {
                if (string.IsNullOrEmpty(companyIdField))
                {
                    companyIdField = GetFieldValue("COMPANY_ID");
                }
                return companyIdField;
            }
        }

        /// <summary>
        /// ConfigRevField and ConfigStateField spell out CONFIGURATION_ in their keys, giving
        /// NAME_FIELD_CONFIGURATION_REVISION and NAME_FIELD_CONFIGURATION_STATE. ConfigurationField
        /// reads NAME_FIELD_CONFIGURATION.
        /// </summary>
        public string ConfigRevField
        {
            get
            {
                if (string.IsNullOrEmpty(configRevField))
                {
                    configRevField = GetFieldValue("CONFIGURATION_REVISION");
                }
                return configRevField;
            }
        }

        public string ConfigStateField
        {
            get
            {
                if (string.IsNullOrEmpty(configStateField))
                {
                    configStateField = GetFieldValue("CONFIGURATION_STATE");
                }
                return configStateField;
            }
        }

        public string ConfigurationField
        {
            get
            {
                if (string.IsNullOrEmpty(configurationField))
                {
                    configurationField = GetFieldValue("CONFIGURATION");
                }
                return configurationField;
            }
        }

        /// <summary>
        /// COPIED_FROM_ID and COPIED_FROM_UNIQUE_ID are separate entries. A file that translates
        /// only one of them leaves the other at its standard name.
        /// </summary>
        public string CopiedFromIdField
        {
            get
            {
                if (string.IsNullOrEmpty(copiedFromIdField))
                {
                    copiedFromIdField = GetFieldValue("COPIED_FROM_ID");
                }
                return copiedFromIdField;
            }
        }

        public string CopiedFromUidField
        {
            get
            {
                if (string.IsNullOrEmpty(copiedFromUidField))
                {
                    copiedFromUidField = GetFieldValue("COPIED_FROM_UNIQUE_ID");
                }
                return copiedFromUidField;
            }
        }
        /// <summary>
        /// This property and the other literal-valued ones below skip the language file. They
        /// always return the standard name, whatever the file contains.
        /// </summary>
        public string DbwarmClassField
        {
            get
            {
                if (string.IsNullOrEmpty(dbwarmClassField))
                {
                    dbwarmClassField = "DBWARM_CLASS";
                }
                return dbwarmClassField;
            }
        }

        /// <summary>
        /// Assigns a literal. A NAME_FIELD_DBW_REVISIONS_UNIQUE_ID line in the file is stored by
        /// LoadLibrary but never read by this getter.
        /// </summary>
        public string DbwRevUidField
        {
            get
            {
                if (string.IsNullOrEmpty(dbwRevUidField))
                {
                    dbwRevUidField = "DBW_REVISIONS_UNIQUE_ID";
                }
                return dbwRevUidField;
            }
        }

        public string DbwTaskUidField
        {
            get
            {
                if (string.IsNullOrEmpty(dbwTaskUidField))
                {
                    // This is the literal "UNIQUE_ID", not UidField, so a localized unique-id
                    // column name does not apply here.
                    dbwTaskUidField = "UNIQUE_ID";
                }
                return dbwTaskUidField;
            }
        }

        /// <summary>
        /// Although it sits among the literal-valued getters, this one does read
        /// NAME_FIELD_DOCUMENT_CAD_UPDATE_STAMP from the file. DocUpdateStampField does the same
        /// with its own key.
        /// </summary>
        public string DocCadUpdateStampField
        {
            get
            {
                if (string.IsNullOrEmpty(docCadUpdateStampField))
                {
                    docCadUpdateStampField = GetFieldValue("DOCUMENT_CAD_UPDATE_STAMP");
                }
                return docCadUpdateStampField;
            }
        }

        public string DocUpdateStampField
        {
            get
            {
                if (string.IsNullOrEmpty(docUpdateStampField))
                {
                    docUpdateStampField = GetFieldValue("DOCUMENT_UPDATE_STAMP");
                }
                return docUpdateStampField;
            }
        }

        /// <summary>
        /// FROZEN_BY and FROZEN_DATE go through GetFieldValue like the other localized columns.
        /// </summary>
        public string FrozenByField
        {
            get
            {
                if (string.IsNullOrEmpty(frozenByField))
                {
                    frozenByField = GetFieldValue("FROZEN_BY");
                }
                return frozenByField;
            }
        }

        public string FrozenDateField
        {
            get
            {
                if (string.IsNullOrEmpty(frozenDateField))
                {
                    frozenDateField = GetFieldValue("FROZEN_DATE");
                }
                return frozenDateField;
            }
        }

        public string LastCheckInByField
        {
            get
            {
                if (string.IsNullOrEmpty(lastCheckInByField))
                {
                    lastCheckInByField = GetFieldValue("LAST_CHECK_IN_BY");
                }
                return lastCheckInByField;
            }
        }

        public string LastCheckInDateField
        {
            get
            {
                if (string.IsNullOrEmpty(lastCheckInDateField))
                {
                    lastCheckInDateField = GetFieldValue("LAST_CHECK_IN_DATE");
                }
                return lastCheckInDateField;
            }
        }

        /// <summary>
        /// LAST_MODIFIED_DATE and LAST_MODIFIED_FILE_DATE are separate keys. Because matching is
        /// exact, an entry for one never covers the other.
        /// </summary>
        public string LastModifiedByField
        {
            get
            {
                if (string.IsNullOrEmpty(lastModifiedByField))
                {
                    lastModifiedByField = GetFieldValue("LAST_MODIFIED_BY");
                }
                return lastModifiedByField;
            }
        }

        public string LastModifiedDateField
        {
            get
            {
                if (string.IsNullOrEmpty(lastModifiedDateField))
                {
                    lastModifiedDateField = GetFieldValue("LAST_MODIFIED_DATE");
                }
                return lastModifiedDateField;
            }
        }

        public string LastModifiedFileDateField
        {
            get
            {
                if (string.IsNullOrEmpty(lastModifiedFileDateField))
                {
                    lastModifiedFileDateField = GetFieldValue("LAST_MODIFIED_FILE_DATE");
                }
                return lastModifiedFileDateField;
            }
        }

        public string MakeBuyField
        {
            get
            {
                if (string.IsNullOrEmpty(makeBuyField))
                {
                    makeBuyField = GetFieldValue("MAKE_BUY");
                }
                return makeBuyField;
            }
        }

        /// <summary>
        /// Backed by numberOfSheetsField. The key spells out NUMBER_OF_SHEETS, so the entry is
        /// NAME_FIELD_NUMBER_OF_SHEETS.
        /// </summary>
        public string NumberSheetsField
        {
            get
            {
                if (string.IsNullOrEmpty(numberOfSheetsField))
                {
                    numberOfSheetsField = GetFieldValue("NUMBER_OF_SHEETS");
                }
                return numberOfSheetsField;
            }
        }

        public string NotesField
        {
            get
            {
                if (string.IsNullOrEmpty(notesField))
                {
                    notesField = GetFieldValue("NOTES");
                }
                return notesField;
            }
        }

        /// <summary>
        /// Assigns a literal, so a NAME_FIELD_OWNER_COMPANY_ID entry in the file has no effect
        /// here.
        /// </summary>
        public string OwnerCompanyIdField
        {
            get
            {
                if (string.IsNullOrEmpty(ownerCompanyIdField))
                {
                    ownerCompanyIdField = "OWNER_COMPANY_ID";
                }
                return ownerCompanyIdField;
            }
        }

        /// <summary>
        /// Reads NAME_FIELD_PARENT_CHILD_INDEX and falls back to PARENT_CHILD_INDEX.
        /// </summary>
        public string ParentChildIndexField
        {
            get
            {
                if (string.IsNullOrEmpty(parentChildIndexField))
                {
                    parentChildIndexField = GetFieldValue("PARENT_CHILD_INDEX");
                }
                return parentChildIndexField;
            }
        }

        /// <summary>
        /// Both replication columns assign literals and ignore the language file.
        /// </summary>
        public string ReplicationDirtyField
        {
            get
            {
                if (string.IsNullOrEmpty(replicationDirtyField))
                {
                    replicationDirtyField = "REPLICATION_DIRTY";
                }
                return replicationDirtyField;
            }
        }

        public string ReplicationPartnersField
        {
            get
            {
                if (string.IsNullOrEmpty(replicationPartnersField))
                {
                    replicationPartnersField = "REPLICATION_PARTNERS";
                }
                return replicationPartnersField;
            }
        }
        public string ScaleField
        {
            get
            {
                if (string.IsNullOrEmpty(scaleField))
                {
                    scaleField = GetFieldValue("SCALE");
                }
                return scaleField;
            }
        }

        /// <summary>
        /// The name has no Field suffix, but it still reads NAME_FIELD_SHEET_FORMAT through
        /// GetFieldValue.
        /// </summary>
        public string SheetFormat
        {
            get
            {
                if (string.IsNullOrEmpty(sheetFormat))
                {
                    sheetFormat = GetFieldValue("SHEET_FORMAT");
                }
                return sheetFormat;
            }
        }
        /// <summary>
        /// Reads NAME_FIELD_UM and falls back to "UM".
        /// </summary>
        public string UmField
        {
            get
            {
                if (string.IsNullOrEmpty(umField))
                {
                    umField = GetFieldValue("UM");
                }
                return umField;
            }
        }

        public string NewState
        {
            get
            {
                if (string.IsNullOrEmpty(newState))
                {
                    // Status values use the "_STRING" suffix, so this reads "NAME_NEW_STRING" and
                    // falls back to "NEW".
                    newState = GetStringValue("NEW");
                }
                return newState;
            }
        }

        /// <summary>
        /// Reads NAME_CHECKED_IN_STRING and falls back to CHECKED_IN.
        /// </summary>
        public string CheckedInState
        {
            get
            {
                if (string.IsNullOrEmpty(checkedInState))
                {
                    checkedInState = GetStringValue("CHECKED_IN");
                }
                return checkedInState;
            }
        }

        public string CheckedOutState
        {
            get
            {
                if (string.IsNullOrEmpty(checkedOutState))
                {
                    // The checked-out state is stored under BEING_MODIFIED, so the file entry is
                    // "NAME_BEING_MODIFIED_STRING".
                    checkedOutState = GetStringValue("BEING_MODIFIED");
                }
                return checkedOutState;
            }
        }

        /// <summary>
        /// Reads NAME_RELEASED_STRING and falls back to RELEASED.
        /// </summary>
        public string ReleasedState
        {
            get
            {
                if (string.IsNullOrEmpty(releasedState))
                {
                    releasedState = GetStringValue("RELEASED");
                }
                return releasedState;
            }
        }

        /// <summary>
        /// Reads NAME_OBSOLETE_STRING and falls back to OBSOLETE.
        /// </summary>
        public string ObsoleteState
        {
            get
            {
                if (string.IsNullOrEmpty(obsoleteState))
                {
                    obsoleteState = GetStringValue("OBSOLETE");
                }
                return obsoleteState;
            }
        }
        public string MakeBuyValue
        {
            get
            {
                if (string.IsNullOrEmpty(makeBuyValue))
                {
                    // This shares the word MAKE_BUY with MakeBuyField but reads a different entry,
                    // "NAME_MAKE_BUY_STRING" instead of "NAME_FIELD_MAKE_BUY", so the two can
                    // translate differently.
                    makeBuyValue = GetStringValue("MAKE_BUY");
                }
                return makeBuyValue;
            }
        }

        /// <summary>
        /// Reads NAME_BUY_STRING and falls back to BUY.
        /// </summary>
        public string BuyValue
        {
            get
            {
                if (string.IsNullOrEmpty(buyValue))
                {
                    buyValue = GetStringValue("BUY");
                }
                return buyValue;
            }
        }

        /// <summary>
        /// BOM, BOM_GROUP, BOM_NO_EXPAND and NO_BOM each need their own exact entry. A
        /// NAME_BOM_STRING line supplies nothing for NAME_NO_BOM_STRING or the others.
        /// </summary>
        public string BomValue
        {
            get
            {
                if (string.IsNullOrEmpty(bomValue))
                {
                    bomValue = GetStringValue("BOM");
                }
                return bomValue;
            }
        }

        public string BomGroupValue
        {
            get
            {
                if (string.IsNullOrEmpty(bomGroupValue))
                {
                    bomGroupValue = GetStringValue("BOM_GROUP");
                }
                return bomGroupValue;
            }
        }
        public string BomNoExpandValue
        {
            get
            {
                if (string.IsNullOrEmpty(bomNoExpandValue))
                {
                    bomNoExpandValue = GetStringValue("BOM_NO_EXPAND");
                }
                return bomNoExpandValue;
            }
        }

        public string NoBomValue
        {
            get
            {
                if (string.IsNullOrEmpty(noBomValue))
                {
                    noBomValue = GetStringValue("NO_BOM");
                }
                return noBomValue;
            }
        }

        /// <summary>
        /// The file is read here and not on first property access. Every lookup relies on
        /// LangDictionary being non-null, so this load must happen before any property is read.
        /// </summary>
        public DaldeRioPdmLocalizer(ILogger logger, string langFile)
        {
            // The logger must be stored before LoadLibrary runs, because the catch block there
            // writes through Log. Loading first would hand that block a null logger.
            _logger = logger;
            LangFile = langFile;
            // A missing file does not stop construction, and a read error is caught and logged
            // inside LoadLibrary. LoadLibrary is private and is called only here, so the
            // dictionary and every cached value stay fixed for the object's life.
            LoadLibrary();

        }

        /// <summary>
        /// Builds the column key as "NAME_FIELD_" plus the upper-cased name, so "state" and "STATE"
        /// both read "NAME_FIELD_STATE". When there is no entry, it returns the key exactly as
        /// passed, without upper-casing it.
        /// </summary>
        private string GetFieldValue(string key)
        {
            // The caller's argument is the fallback, so with no entry the result equals the
            // argument exactly. For example, GetFieldValue("STATE") returns "STATE". Every getter
            // passes an upper-case literal, so the fallback already matches the standard name.
            string dictionaryValue = key;
            // Upper-casing here matches the upper-cased keys stored by LoadLibrary, so the match
            // ignores case on both sides.
            string dictionaryKey = "NAME_FIELD_" + key.ToUpper();
            if (LangDictionary.ContainsKey(dictionaryKey))
            {
                // The value may be an empty string when the file line had only spaces or quotes
                // after the key. In that case the empty value is returned instead of the fallback.
                dictionaryValue = LangDictionary[dictionaryKey];
            }
            return dictionaryValue;
        }

        /// <summary>
        /// Builds the table key as "NAME_" + name + "_TABLE". For example, "EVENT_LOG" becomes
        /// "NAME_EVENT_LOG_TABLE".
        /// </summary>
        private string GetTableValue(string key)
        {
            // As in GetFieldValue, the argument is the fallback, and a file entry wins even when
            // its value is empty.
            string dictionaryValue = key;
            string dictionaryKey = "NAME_" + key.ToUpper() + "_TABLE";
            if (LangDictionary.ContainsKey(dictionaryKey))
            {
                // A found entry replaces the fallback completely. For example, "NAME_PART_TABLE
                // Teile" makes PartTable return "Teile".
                dictionaryValue = LangDictionary[dictionaryKey];
            }
            return dictionaryValue;
        }

        /// <summary>
        /// Builds the status key as "NAME_" + name + "_STRING". For example, "BOM_GROUP" becomes
        /// "NAME_BOM_GROUP_STRING".
        /// </summary>
        private string GetStringValue(string key)
        {
            // Same flow as the other two helpers, with the _STRING suffix. "NEW" therefore reads
            // NAME_NEW_STRING, and "NEW" is returned when that entry is absent.
            string dictionaryValue = key;
            string dictionaryKey = "NAME_" + key.ToUpper() + "_STRING";
            if (LangDictionary.ContainsKey(dictionaryKey))
            {
                // A found entry replaces the fallback completely. For example,
                // "NAME_RELEASED_STRING Freigegeben" makes ReleasedState return "Freigegeben".
                dictionaryValue = LangDictionary[dictionaryKey];
            }
            return dictionaryValue;
        }

        /// <summary>
        /// Fills LangDictionary from lines of the form "KEY value". When the file does not exist,
        /// the dictionary stays empty and every property returns its standard name.
        /// </summary>
        private void LoadLibrary()
        {
            // The dictionary is created before the existence check, so lookups never meet a null
            // dictionary, even when there is no file.
            LangDictionary = new Dictionary<string, string>();

            // File.Exists returns false for a missing file, a null or empty path, or a path the
            // process cannot access. In each of these cases nothing is logged and the dictionary
            // stays empty.
            if (File.Exists(LangFile))
            {
                try
                {
                    // StreamReader uses its default encoding handling here: it honours a
                    // byte-order mark if there is one and reads UTF-8 otherwise.
                    using (StreamReader sr = new StreamReader(LangFile))
                    {
                        // EndOfStream is checked before each ReadLine, so ReadLine does not return
                        // null inside the loop and the Replace call below has a string to work on.
                        while (!sr.EndOfStream)
                        {
                            // ReadLine strips the line ending, so a trailing carriage return from
                            // a Windows-style file does not end up in the value.
                            string line = sr.ReadLine();

                            //first replace tabs with spaces
                            line = line.Replace("\t", " ");
                            // Once tabs are replaced, the key ends at the first space or tab.
                            // Everything after that single separator is the value, including any
                            // further spaces.
                            int endOfKey = line.IndexOf(" ");
                            // A position of 0 means the line starts with whitespace, and -1 means
                            // it has no separator. Both kinds of line are skipped, so indented
                            // lines, blank lines and key-only lines never produce entries.
                            if (endOfKey > 0)
                            {
                                // For "NAME_FIELD_ID<tab>Nummer", the tab becomes a space at index
                                // 13. The key is therefore the 13 characters "NAME_FIELD_ID", and
                                // the value starts right after that one separator.
                                string mwKey = line.Substring(0, endOfKey);
                                // endOfKey points at an existing space, so endOfKey + 1 is at most
                                // the line length. A line ending in that space gives an empty
                                // value instead of an exception.
                                string mwValue = line.Substring(endOfKey + 1);

                                // The key cannot contain a space, because it stops at the first
                                // one. Trim only removes other whitespace characters at its edges.
                                mwKey = mwKey.Trim().ToUpper();
                                // Every double quote becomes a space before trimming. For example,
                                // "\"Dokument\"" becomes "Dokument", and a quote inside the text
                                // leaves a space in the middle. A value of just "\"\"" ends up as
                                // an empty string.
                                mwValue = mwValue.Replace('"', ' ');
                                // Trimming also removes extra separators. For example,
                                // "NAME_DOCUMENT_TABLE    Dokument" leaves "   Dokument" after the
                                // first space, which trims to "Dokument".
                                mwValue = mwValue.Trim();

                                // When a key appears more than once, the first line wins and later
                                // lines are ignored. Because of the upper-casing above,
                                // "name_field_id" and "NAME_FIELD_ID" count as the same key.
                                if (!LangDictionary.ContainsKey(mwKey))
                                {
                                    // Add throws on a duplicate key. The ContainsKey check above
                                    // prevents that and is also what makes the first occurrence
                                    // win.
                                    LangDictionary.Add(mwKey, mwValue);
                                }
                            }
                        }
                        sr.Close();
                    }
                }
                catch (Exception ex)
                {
                    // A read failure is only logged, not rethrown. Entries added before the
                    // failing line stay in the dictionary, and all other names fall back to their
                    // standard names.
                    Log.WriteError(ex, "Unable to read language file: " + LangFile, GetType().FullName, MethodBase.GetCurrentMethod().ToString());
                }
            }
        }

    }
}
