/*
 * The source of a key's sort value. It is stored in XML as its integer, so member order matters.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace CEActSort.Settings
{
    public enum SortTypes
    {
        [Description("Original filename")]
        FileName,
        DocumentType,
        ExtractionField,
        Origin
    };
}
