// Stand-in for the maker's package CEActExtraction, which no registry serves: only what CEActSort calls.
using System.Collections.Generic;

namespace CEActExtraction.Settings
{
    public class ExtractionField
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The value extracted for a field; a formatter that can't format it marks it invalid.
    /// </summary>
    public class ExtractionResult
    {
        public ExtractionResult()
        {
            this.IsValidationValid = true;
        }

        public ExtractionField ExtractionField { get; set; }

        public string Value { get; set; }

        public bool IsValidationValid { get; set; }
    }

    /// <summary>
    /// The extraction results of a document.
    /// </summary>
    public class ExtractionResults
    {
        public ExtractionResults()
        {
            this.Results = new List<ExtractionResult>();
        }

        public List<ExtractionResult> Results { get; set; }
    }
}
