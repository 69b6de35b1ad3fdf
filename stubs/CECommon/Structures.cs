// Stand-in for the maker's package CECommon, which no registry serves: only what CEActSort calls.
using CEActExtraction.Settings;
using System;
using System.Collections.Generic;

namespace CECommon.Structures
{
    /// <summary>
    /// A message reporting the progress of an activity.
    /// </summary>
    public class ProgressMessage
    {
    }

    public class DocumentType
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Where a document came into the workflow from.
    /// </summary>
    public enum OriginTypes
    {
        File,
        Email,
        Scan
    };

    public class WorkflowDocument
    {
        /// <summary>
        /// Create a document, as a child of the parent when one is given.
        /// </summary>
        public WorkflowDocument(WorkflowDocument parent, string originalFileName)
        {
            this.Parent = parent;
            this.OriginalFileName = originalFileName;
            this.Children = new List<WorkflowDocument>();
            this.DocumentTypes = new List<DocumentType>();
            this.ExtractionResults = new ExtractionResults();
            parent?.Children.Add(this);
        }

        public WorkflowDocument Parent { get; set; }

        public List<WorkflowDocument> Children { get; set; }

        public List<DocumentType> DocumentTypes { get; set; }

        public OriginTypes OriginType { get; set; }

        public string OriginalFileName { get; set; }

        public ExtractionResults ExtractionResults { get; set; }

        /// <summary>
        /// Depth of the document: 1 at the top of the batch, one more per parent.
        /// </summary>
        public int Level
        {
            get
            {
                return this.Parent == null ? 1 : this.Parent.Level + 1;
            }
        }
    }
}
