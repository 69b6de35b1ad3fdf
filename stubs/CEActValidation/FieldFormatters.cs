// Stand-in for the maker's package CEActValidation, which no registry serves: only what CEActSort calls.
using CEActExtraction.Settings;
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;
using System;
using System.Collections.Generic;
using System.Threading;

namespace CEActValidation.Settings.FieldFormatters
{
    /// <summary>
    /// A formatter of extraction values, kept in FieldFormattersCollection.
    /// </summary>
    [Serializable]
    public abstract class FieldFormatterBase : IItemsCopyPaste
    {
        public Guid Id { get; set; }

        /// <summary>
        /// Format the value of the extraction result and return it. When the value can't be formatted,
        /// set IsValidationValid of the result to false and return the error message.
        /// </summary>
        public abstract string Execute(WorkflowDocument doc, ExtractionResult result, int processId, IProgress<object> progress, CancellationToken ct, SrcApplications srcApplication);

        /// <summary>
        /// A formatter refers to no other items, so it has nothing of its own to store on copy/paste.
        /// </summary>
        public virtual void StoreItems()
        {
        }

        public virtual void UnStoreItems()
        {
        }

        public virtual void UpdateFromStored(RulePasteLogic logic)
        {
        }
    }

    /// <summary>
    /// The formatters of the product, by id.
    /// </summary>
    public static class FieldFormattersCollection
    {
        private static readonly Dictionary<Guid, FieldFormatterBase> items = new Dictionary<Guid, FieldFormatterBase>();

        /// <summary>
        /// The formatter with the id, or null when there is none.
        /// </summary>
        public static FieldFormatterBase GetItem(Guid id)
        {
            return items.GetValueOrDefault(id);
        }

        /// <summary>
        /// Add a (pasted) formatter, giving it a new id when its id is taken. This stand-in's formatters
        /// have no names, so renaming or duplicating an existing one comes down to the same.
        /// </summary>
        public static void AddItemGlobal(FieldFormatterBase item, bool duplicate)
        {
            if (item.Id.Equals(default(Guid)) || items.ContainsKey(item.Id))
            {
                item.Id = Guid.NewGuid();
            }

            items.Add(item.Id, item);
        }

        /// <summary>
        /// Put the formatter in the place of the one with the same id.
        /// </summary>
        public static void ReplaceItemGlobal(FieldFormatterBase item)
        {
            items[item.Id] = item;
        }
    }
}
