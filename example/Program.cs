/*
 * Builds a small batch by hand, sorts it once by file name ascending, and prints the tree before
 * and after. Three top-level scans are created, and a fourth document is nested under the first
 * one. Only the Invoice type is assigned to the batch, so letter.pdf falls outside
 * CurrentExportDocumentsAll, and UnsortedLocation.After applies to documents like it. Both
 * printouts walk AllDocumentsAllLevels, which is depth first, so a child appears right under its
 * parent.
 */
using CEActSort;
using CEActSort.Settings;
using CECommon.Structures;
using CEWorkflow;
using System;
using System.Linq;
using System.Threading;

namespace CEActSort.Example
{
    /// <summary>
    /// Plays the host's part: builds a batch, sorts it by file name and prints the order before and after.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            var invoice = new DocumentType() { Id = Guid.NewGuid(), Name = "Invoice" };
            var letter = new DocumentType() { Id = Guid.NewGuid(), Name = "Letter" };

            var batch = new DocumentProcess();
            batch.CurrentAssignedDocumentTypes.Add(invoice);
            foreach (var name in new[] { "c.pdf", "letter.pdf", "a.pdf" })
            {
                // A null parent makes the document top level. The constructor only links a
                // document to a parent, so top-level documents must be added to Attachments by
                // hand.
                var doc = new WorkflowDocument(null, "/scans/" + name);
                doc.DocumentTypes.Add(name == "letter.pdf" ? letter : invoice);
                batch.Attachments.Add(doc);
            }

            //a document nested in the first one
            new WorkflowDocument(batch.Attachments[0], "/scans/b.pdf").DocumentTypes.Add(invoice);

            var settings = new SortSettings() { UnsortedLocation = UnsortedLocations.After };
            settings.Fields.Add(new SortField() { SortType = SortTypes.FileName, SortDirection = SortDirections.Asc });

            Print("Before", batch);
            // The using block disposes the Sorter once Execute returns.
            using (var sorter = new Sorter(new Progress<ProgressMessage>(), 1, CancellationToken.None))
            {
                sorter.Execute(batch, settings, null);
            }
            Print("After", batch);
        }

        private static void Print(string title, DocumentProcess batch)
        {
            Console.WriteLine(title + ":");
            foreach (var doc in batch.AllDocumentsAllLevels)
            {
                // Each level indents two spaces, so b.pdf at level 2 gets four. First() needs at
                // least one document type, and every document here is given one.
                Console.WriteLine(new string(' ', 2 * doc.Level) + doc.OriginalFileName + " (" + doc.DocumentTypes.First().Name + ")");
            }
        }
    }
}
