// Stand-in for the batch of the workflow engine, the host that loads the activity; the engine is not rebuilt.
using CECommon.Interfaces;
using CECommon.Structures;
using System.Collections.Generic;
using System.Linq;

namespace CEWorkflow
{
    /// <summary>
    /// A batch of documents, as the host hands it to an activity.
    /// </summary>
    public class DocumentProcess : IDocumentProcess
    {
        public DocumentProcess()
        {
            this.Attachments = new List<WorkflowDocument>();
            this.CurrentAssignedDocumentTypes = new List<DocumentType>();
            this.AllExportDocumentsError = new List<WorkflowDocument>();
        }

        public List<WorkflowDocument> Attachments { get; set; }

        public List<DocumentType> CurrentAssignedDocumentTypes { get; set; }

        public List<WorkflowDocument> AllExportDocumentsError { get; set; }

        public List<WorkflowDocument> AllDocumentsAllLevels
        {
            get
            {
                return this.DepthFirst(this.Attachments);
            }
        }

        public List<WorkflowDocument> AllExportDocumentsAll
        {
            get
            {
                return this.AllDocumentsAllLevels.Except(this.AllExportDocumentsError).ToList();
            }
        }

        public List<WorkflowDocument> CurrentExportDocumentsAll
        {
            get
            {
                return this.AllExportDocumentsAll.Where(p => p.DocumentTypes.Any(q => this.CurrentAssignedDocumentTypes.Any(x => x.Id.Equals(q.Id)))).ToList();
            }
        }

        public List<WorkflowDocument> GetAllDocumentsAtLvl(int level)
        {
            return this.AllDocumentsAllLevels.Where(p => p.Level == level).ToList();
        }

        public void FlattenDocumentStructure(int level)
        {
            if (level == 0)
            {
                this.Attachments = this.Flatten(null, this.Attachments);
            }
            else
            {
                this.GetAllDocumentsAtLvl(level).ForEach(p => p.Children = this.Flatten(p, p.Children));
            }
        }

        private List<WorkflowDocument> DepthFirst(List<WorkflowDocument> documents)
        {
            return documents.SelectMany(p => new[] { p }.Concat(this.DepthFirst(p.Children))).ToList();
        }

        /// <summary>
        /// The documents and all below them, depth first, as direct children of the parent.
        /// </summary>
        private List<WorkflowDocument> Flatten(WorkflowDocument parent, List<WorkflowDocument> documents)
        {
            var result = this.DepthFirst(documents);
            result.ForEach(p =>
            {
                p.Parent = parent;
                p.Children = new List<WorkflowDocument>();
            });

            return result;
        }
    }
}
