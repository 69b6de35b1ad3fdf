/*
 * Reorders workflow documents by the configured sort keys and writes the new order back into the
 * document tree. Execute picks the groups to sort: each current document's direct parent, every
 * node at ParentLevel after the tree is flattened to that level, or the top-level Attachments. For
 * each group, ExecuteSort fills a DataTable with text sort values from GetSortValue, sorts them
 * through a DataView and maps the rows back to documents. It then places the group's remaining
 * documents before or after them and reparents all of them. The processId given at construction is
 * passed on to formatters.
 */
using CECommon;
using CECommon.Interfaces;
using CECommon.Settings;
using CECommon.Structures;
using CEActSort.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace CEActSort
{
    public class Sorter : IActivity, IDisposable
    {
        private IProgress<ProgressMessage> progress;
        private int processId;
        private CancellationToken ct;

        public Sorter(IProgress<ProgressMessage> progress, int processId, CancellationToken ct)
        {
            this.progress = progress;
            this.processId = processId;
            this.ct = ct;
        }

        /// <summary>
        /// Execute the activity.
        /// </summary>
        /// <param name="docProcess">Document process holding the documents to sort</param>
        /// <param name="baseSettings">Sort settings</param>
        /// <param name="pop">Field populator</param>
        /// <returns></returns>
        public bool Execute(IDocumentProcess docProcess, SettingsProfile baseSettings, IFieldPopulator pop)
        {            
            //all documents
            List<WorkflowDocument> listAssignedAll = docProcess.AllExportDocumentsAll.Union(docProcess.AllExportDocumentsError).ToList();

            var settings = baseSettings as SortSettings;
            if(settings.SortInDirectParent == true)
            {
                // Distinct parents of the current documents; top-level documents contribute null,
                // which is handled separately below.
                List<WorkflowDocument> listParents = new List<WorkflowDocument>();
                foreach (WorkflowDocument d in docProcess.CurrentExportDocumentsAll)
                {
                    if (!listParents.Contains(d.Parent))
                    {
                        listParents.Add(d.Parent);
                    }
                }

                // Documents at any level that carry at least one of the currently assigned
                // document types. Only these get sort positions; every other child counts as
                // unsorted.
                var assignableDocumentAll = docProcess.AllDocumentsAllLevels.Where(p => docProcess.CurrentAssignedDocumentTypes.Any(q => p.DocumentTypes.Any(x => x.Id.Equals(q.Id)))).ToList();

                //execute sort for all parents of relevance.
                listParents.Where(p => p != null).ToList().ForEach(p =>
                {
                    // Each parent's children become its sorted assignable documents, with the rest
                    // of its existing children placed before or after them.
                    p.Children = ExecuteSort(p, settings, assignableDocumentAll.Where(q => q.Parent == p).ToList(), p.Children);
                });

                //process the current attachments
                if (listParents.Any(p => p == null))
                {
                    // A null parent stands for top-level documents, so docProcess.Attachments is
                    // reordered instead.
                    docProcess.Attachments = ExecuteSort(null, settings, assignableDocumentAll.Where(q => q.Parent == null).ToList(), docProcess.Attachments);
                }
            }
            else
            { 
                // The shallowest Level among the current documents, or int.MaxValue if there are
                // none. With current documents at levels 2 and 3, maxDepth is 2, so a ParentLevel
                // of 2 throws and reports 1 as the maximum.
                int maxDepth = docProcess.CurrentExportDocumentsAll.Select(p => p.Level).DefaultIfEmpty(int.MaxValue).Min();
                if (maxDepth <= settings.ParentLevel)
                {
                    throw new Exception($"Parent sort level ({settings.ParentLevel}) is invalid for this batch. Max allowed parent depth is {maxDepth-1}");
                }

                // Called before the groups are taken, so the grouping below sees the flattened
                // structure.
                docProcess.FlattenDocumentStructure(settings.ParentLevel);

                // At level 0 the current documents are sorted. The combined list, including error
                // documents, supplies the unsorted remainder in its original order, and the result
                // replaces Attachments.
                if (settings.ParentLevel == 0)
                {
                    //reset the collection.
                    docProcess.Attachments = ExecuteSort(null, settings, docProcess.CurrentExportDocumentsAll, listAssignedAll);
                }
                else
                {
                    // Each node at ParentLevel gets its current child documents sorted among its
                    // existing children.
                    var docsOnLevel = docProcess.GetAllDocumentsAtLvl(settings.ParentLevel);
                    var listAssigned = docProcess.CurrentExportDocumentsAll;
                    docsOnLevel.ForEach(p =>
                    {
                        p.Children = ExecuteSort(p, settings, listAssigned.Where(q => q.Parent == p).ToList(), p.Children);
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a new list: documentsAssigned in key order, plus every other item of
        /// documentsAll in its original order placed per UnsortedLocation, with each item
        /// reparented to parent.
        /// </summary>
        private List<WorkflowDocument> ExecuteSort(WorkflowDocument parent, SortSettings settings, List<WorkflowDocument> documentsAssigned, List<WorkflowDocument> documentsAll)
        {
            List<WorkflowDocument> output = new List<WorkflowDocument>();

            //prepare a datatable to perform the sorting.
            DataTable orderTable = new DataTable("OrderTable");
            // Columns are added without a type, so they hold strings. Keys therefore compare as
            // text ("10" sorts before "9"), and Index must be parsed back.
            orderTable.Columns.Add("Index");
            for (var i = 0; i < settings.Fields.Count; i++)
            {
                orderTable.Columns.Add("Field" + i.ToString());
            }

            //add all assigned documents to the table
            for (int i = 0; i < documentsAssigned.Count; i++)
            {
                var row = orderTable.NewRow();
                orderTable.Rows.Add(row);
                row[0] = i;

                //store all field sort values for each document in the datatable
                for (int j = 1; j <= settings.Fields.Count; j++)
                {
                    // Key values start at column 1 because column 0 holds Index.
                    row[j] = GetSortValue(settings.Fields[j-1], documentsAssigned[i]);
                }
            }

            //create a dataview to allow for sorting of the table
            DataView view = new DataView(orderTable);
            StringBuilder sortString = new StringBuilder();
            
            //we need to create a sorting strign to allow sorting
            for (int i = 0; i < settings.Fields.Count; i++)
            {
                // Builds a string such as "Field0 Asc, Field1 Desc" from the enum names. With no
                // keys the string stays empty and rows keep their insertion order.
                sortString.Append((sortString.Length > 0 ? ", " : "") + "Field" + i.ToString() + " " + settings.Fields[i].SortDirection.ToString());
            }

            //perform the sorting
            view.Sort = sortString.ToString();

            //put sorted output in the output list in the correct order.
            foreach (DataRowView rowView in view)
            {
                // Index maps each sorted row back to its document.
                output.Add(documentsAssigned[int.Parse(rowView[0].ToString())]);
            }

            //Determine the unsigned document in the same order as they were originally provided.
            List<WorkflowDocument> unassignedDocs = new List<WorkflowDocument>();
            // Anything in documentsAll that is not already placed keeps its given order. Assigned
            // documents missing from documentsAll still stay in the output.
            foreach (var d in documentsAll)
            {
                if (!output.Contains(d))
                {
                    unassignedDocs.Add(d);
                }
            }

            //add unassigned docs at the prescribed location (end or front of list)
            switch(settings.UnsortedLocation)
            {
                case UnsortedLocations.After:
                    output.AddRange(unassignedDocs);
                    break;
                case UnsortedLocations.Before:
                    output.InsertRange(0, unassignedDocs);
                    break;
                default:
                    throw new Exception("Unhandled unsorted location: " + settings.UnsortedLocation.ToString());
            }

            // make sure we set the parent.
            output.ForEach(p => p.Parent = parent);

            return output;
        }

        private string GetSortValue(SortField sortField, WorkflowDocument doc)
        {
            string value = "";
            // Each key type reads one text value, matching the string columns of the table.
            switch (sortField.SortType)
            {
                case SortTypes.DocumentType:
                    // Uses the first document type's name; First throws when the document has
                    // none.
                    value = doc.DocumentTypes.First().Name;
                    break;
                case SortTypes.Origin:
                    value = doc.OriginType.ToString();
                    break;
                case SortTypes.FileName:
                    // Only the file name part is used, so documents from different folders compare
                    // by name alone.
                    value = Path.GetFileName(doc.OriginalFileName);
                    break;
                case SortTypes.ExtractionField:
                    // The field is matched by name, ignoring case. When Results is null or has no
                    // match the method throws, so every sorted document must carry the field.
                    var extractionResult = doc.ExtractionResults.Results?.FirstOrDefault(p => p.ExtractionField.Name.Equals((sortField.SortTypeObject as SortTypeField).ExtractionFieldName, StringComparison.InvariantCultureIgnoreCase));
                    if (extractionResult != null )
                    {
                        value = extractionResult.Value;
                    }
                    else
                    {
                        throw new Exception("Specified extractionfield '" + (sortField.SortTypeObject as SortTypeField).ExtractionFieldName + "' does not exist");
                    }

                    break;
                default:
                    throw new Exception("Unhandled sort type: " + sortField.SortType.ToString());
            }            

            // Formatter is resolved here and again below. The value is wrapped in a standalone
            // ExtractionResult and run through the formatter with an empty WorkflowDocument.
            if (sortField.Formatter != null)
            {
                var progress = new Progress<object>();
                
                //set up a document with the sort value as extraction result, to be fed to the formatter.
                var extr = new CEActExtraction.Settings.ExtractionResult()
                {
                    Value = value
                };

                //apply the formatter
                string result = sortField.Formatter.Execute(new WorkflowDocument(null, ""), extr, processId, progress, default, SrcApplications.CEActSort);

                // A formatter that marks the result invalid stops the whole sort, with its
                // returned text as the exception message.
                if(!extr.IsValidationValid)
                {
                    throw new Exception(result);
                }

                return result;
            }
            else
            {
                return value;
            }
        }

        public void Dispose()
        {
        }
    }
}
