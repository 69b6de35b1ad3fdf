// Stand-in for the maker's package CECommon, which no registry serves: only what CEActSort calls.
using CECommon.Settings;
using CECommon.Structures;
using System.Collections.Generic;

namespace CECommon.Interfaces
{
    /// <summary>
    /// An activity of the workflow, executed by the host on a batch of documents.
    /// </summary>
    public interface IActivity
    {
        bool Execute(IDocumentProcess docProcess, SettingsProfile baseSettings, IFieldPopulator pop);
    }

    /// <summary>
    /// Populates extraction fields; handed in by the host.
    /// </summary>
    public interface IFieldPopulator
    {
    }

    /// <summary>
    /// An object whose settings load from xml.
    /// </summary>
    public interface ISettingsObject
    {
    }

    /// <summary>
    /// An object that takes part in copy/paste of settings, with the items it refers to.
    /// </summary>
    public interface IItemsCopyPaste
    {
        void StoreItems();

        void UnStoreItems();

        void UpdateFromStored(RulePasteLogic logic);
    }

    /// <summary>
    /// The batch of documents the host hands to an activity.
    /// </summary>
    public interface IDocumentProcess
    {
        /// <summary>
        /// The top level documents of the batch.
        /// </summary>
        List<WorkflowDocument> Attachments { get; set; }

        /// <summary>
        /// The document types assigned to the activity.
        /// </summary>
        List<DocumentType> CurrentAssignedDocumentTypes { get; }

        /// <summary>
        /// All documents, depth first.
        /// </summary>
        List<WorkflowDocument> AllDocumentsAllLevels { get; }

        /// <summary>
        /// All documents that are not in error.
        /// </summary>
        List<WorkflowDocument> AllExportDocumentsAll { get; }

        /// <summary>
        /// All documents in error.
        /// </summary>
        List<WorkflowDocument> AllExportDocumentsError { get; }

        /// <summary>
        /// The documents not in error that have a document type assigned to the activity.
        /// </summary>
        List<WorkflowDocument> CurrentExportDocumentsAll { get; }

        List<WorkflowDocument> GetAllDocumentsAtLvl(int level);

        /// <summary>
        /// Move every document below the given level up to be a direct child of its ancestor at that level.
        /// </summary>
        void FlattenDocumentStructure(int level);
    }
}
