/*
 * Runs Sorter.Execute on small hand-built batches and checks the resulting order of Attachments
 * and of children. Doc creates a document with a single Number extraction result and links
 * top-level ones into the batch. Sort appends the given fields, or one default SortField when none
 * are given, and runs a fresh Sorter. Names strips the path for comparison. Invoice and receipt
 * are assigned to the batch and letter is not, so letter documents are the ones the
 * UnsortedLocation setting places.
 */
using CEActExtraction.Settings;
using CEActSort.Settings;
using CEActValidation.Settings.FieldFormatters;
using CECommon;
using CECommon.Structures;
using CEWorkflow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

//the formatters are registered in one product-wide collection
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CEActSort.Tests
{
    /// <summary>
    /// Pads a number to five digits, so that it sorts as a number; marks anything else invalid.
    /// </summary>
    public class PadFormatter : FieldFormatterBase
    {
        public override string Execute(WorkflowDocument doc, ExtractionResult result, int processId, IProgress<object> progress, CancellationToken ct, SrcApplications srcApplication)
        {
            // TryParse fails on null and on any non-numeric text. The result is then marked
            // invalid and the message returned, as FieldFormatterBase asks.
            if (!int.TryParse(result.Value, out int number))
            {
                result.IsValidationValid = false;
                return "Not a number: " + result.Value;
            }

            // Pads to five digits, so 2 becomes "00002" and 10 becomes "00010", and text order
            // matches numeric order.
            return number.ToString("00000");
        }
    }

    public class SorterTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets a fresh batch and fresh
        /// type ids.
        /// </summary>
        private readonly DocumentType invoice = new DocumentType() { Id = Guid.NewGuid(), Name = "Invoice" };
        private readonly DocumentType receipt = new DocumentType() { Id = Guid.NewGuid(), Name = "Receipt" };
        private readonly DocumentType letter = new DocumentType() { Id = Guid.NewGuid(), Name = "Letter" };
        private readonly DocumentProcess batch = new DocumentProcess();

        public SorterTests()
        {
            // Letter is left out of the assigned types on purpose.
            this.batch.CurrentAssignedDocumentTypes.AddRange(new[] { this.invoice, this.receipt });
        }

        private WorkflowDocument Doc(WorkflowDocument parent, string name, DocumentType type, string number = null)
        {
            var doc = new WorkflowDocument(parent, "/in/" + name);
            doc.DocumentTypes.Add(type);
            // Every document gets a Number result, with a null Value when no number is given.
            doc.ExtractionResults.Results.Add(new ExtractionResult() { ExtractionField = new ExtractionField() { Name = "Number" }, Value = number });
            // The constructor already adds a child to its parent, so only top-level documents are
            // added here; adding children too would list them twice.
            if (parent == null)
            {
                this.batch.Attachments.Add(doc);
            }

            return doc;
        }

        private void Sort(SortSettings settings, params SortField[] fields)
        {
            // With no fields given, one SortField with default settings is used, and the
            // expectations below come out in ascending name order with it.
            settings.Fields.AddRange(fields.Length > 0 ? fields : new[] { new SortField() });
            // The batch persists across calls, so a second Sort in the same test re-sorts the
            // already sorted batch with new settings.
            new Sorter(new Progress<ProgressMessage>(), 1, CancellationToken.None).Execute(this.batch, settings, null);
        }

        internal static SortField Field(SortTypes type, SortDirections direction, string extractionFieldName = null, FieldFormatterBase formatter = null)
        {
            var field = new SortField() { SortType = type, SortDirection = direction, Formatter = formatter };
            if (extractionFieldName != null)
            {
                (field.SortTypeObject as SortTypeField).ExtractionFieldName = extractionFieldName;
            }

            return field;
        }

        private static string Names(List<WorkflowDocument> docs)
        {
            // Substring(4) drops the "/in/" prefix.
            return string.Join(" ", docs.Select(p => p.OriginalFileName.Substring(4)));
        }

        [Theory]
        [InlineData(UnsortedLocations.After, "a b c z y")]
        [InlineData(UnsortedLocations.Before, "z y a b c")]
        public void SortWholeBatch_FlattensAndPlacesUnsorted(UnsortedLocations location, string expected)
        {
            var c = this.Doc(null, "c", this.invoice);
            this.Doc(this.Doc(c, "b", this.invoice), "z", this.letter);
            this.Doc(null, "y", this.letter);
            this.Doc(null, "a", this.invoice);

            // Depth first, the batch starts as c b z y a. The assigned documents a b c are sorted,
            // and the letters z and y keep their depth-first order, placed after or before the
            // sorted ones.
            this.Sort(new SortSettings() { UnsortedLocation = location });

            Assert.Equal(expected, Names(this.batch.Attachments));
            // A whole-batch sort is expected to leave a flat list with no parents or children.
            Assert.All(this.batch.Attachments, p => Assert.True(p.Parent == null && p.Children.Count == 0));
        }

        [Fact]
        public void SortUnderParentLevel_SortsChildrenOfEachParent_AndRefusesTooDeepLevel()
        {
            var p1 = this.Doc(null, "p1", this.letter);
            this.Doc(this.Doc(p1, "c", this.invoice), "a", this.invoice);
            this.Doc(p1, "b", this.letter);
            var p2 = this.Doc(null, "p2", this.letter);
            this.Doc(p2, "e", this.invoice);
            this.Doc(p2, "d", this.invoice);

            // Under each level-1 parent the children are flattened and sorted: p1's c, a and b
            // become a c b, with the letter b last under the default UnsortedLocation.
            this.Sort(new SortSettings() { ParentLevel = 1 });

            Assert.Equal("p1 p2", Names(this.batch.Attachments));
            Assert.Equal("a c b", Names(p1.Children));
            Assert.Equal("d e", Names(p2.Children));
            Assert.All(p1.Children, p => Assert.Same(p1, p.Parent));

            // After flattening, the deepest level is 2, so the message caps the parent level at 1
            // and ParentLevel 2 is refused.
            var ex = Assert.Throws<Exception>(() => this.Sort(new SortSettings() { ParentLevel = 2 }));
            Assert.Equal("Parent sort level (2) is invalid for this batch. Max allowed parent depth is 1", ex.Message);
        }

        [Fact]
        public void SortInDirectParent_SortsEachParentsChildrenWhereTheyStand()
        {
            var b = this.Doc(null, "b", this.invoice);
            this.Doc(b, "d", this.invoice);
            this.Doc(b, "x", this.letter);
            this.Doc(b, "c", this.invoice);
            this.Doc(null, "y", this.letter);
            this.Doc(null, "a", this.invoice);

            // Each parent's children are sorted in place: at the top, y is a letter and goes first
            // with Before, then a and b; under b, x goes first, then c and d.
            this.Sort(new SortSettings() { SortInDirectParent = true, UnsortedLocation = UnsortedLocations.Before });

            Assert.Equal("y a b", Names(this.batch.Attachments));
            Assert.Equal("x c d", Names(b.Children));
            Assert.All(b.Children, p => Assert.Same(b, p.Parent));
        }

        [Fact]
        public void SortKeys_DocumentTypeOriginAndExtractionField()
        {
            var d1 = this.Doc(null, "d1", this.invoice, "2");
            var d2 = this.Doc(null, "d2", this.receipt, "1");
            var d3 = this.Doc(null, "d3", this.invoice, "3");
            d1.OriginType = OriginTypes.Scan;
            d2.OriginType = OriginTypes.Email;

            //the types tie for d1 and d3, so the field decides between them
            this.Sort(new SortSettings(), Field(SortTypes.DocumentType, SortDirections.Asc), Field(SortTypes.ExtractionField, SortDirections.Desc, "nUMBER"));
            // The ids are random, so the type order rests on the names, Invoice before Receipt.
            // "nUMBER" matches "Number", which shows the field lookup ignores case, and Desc on 3
            // and 2 puts d3 before d1.
            Assert.Equal("d3 d1 d2", Names(this.batch.Attachments));

            this.Sort(new SortSettings(), Field(SortTypes.Origin, SortDirections.Desc));
            // The expected order follows the origin names descending (Scan for d1, File for d3 by
            // default, Email for d2); descending enum values would give d1 d2 d3.
            Assert.Equal("d1 d3 d2", Names(this.batch.Attachments));

            // A field name that no document's results contain is expected to throw.
            var ex = Assert.Throws<Exception>(() => this.Sort(new SortSettings(), Field(SortTypes.ExtractionField, SortDirections.Asc, "Total")));
            Assert.Equal("Specified extractionfield 'Total' does not exist", ex.Message);
        }

        [Fact]
        public void Formatter_FormatsTheKey_AndAnInvalidValueThrows()
        {
            var formatter = new PadFormatter();
            FieldFormattersCollection.AddItemGlobal(formatter, false);
            this.Doc(null, "ten", this.invoice, "10");
            this.Doc(null, "two", this.invoice, "2");

            // As plain text "10" would sort before "2"; padded, "00002" comes before "00010".
            this.Sort(new SortSettings(), Field(SortTypes.ExtractionField, SortDirections.Asc, "Number", formatter));
            Assert.Equal("two ten", Names(this.batch.Attachments));

            this.Doc(null, "none", this.invoice, "x");
            // The formatter's message for an invalid value is expected to become the message of
            // the thrown Exception.
            var ex = Assert.Throws<Exception>(() => this.Sort(new SortSettings(), Field(SortTypes.ExtractionField, SortDirections.Asc, "Number", formatter)));
            Assert.Equal("Not a number: x", ex.Message);
        }
    }
}
