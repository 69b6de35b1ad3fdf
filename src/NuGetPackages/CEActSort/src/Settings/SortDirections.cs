/*
 * Per-field sort order. Sorter puts these member names straight into a DataView sort string.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace CEActSort.Settings
{    
    public enum SortDirections
    {
        [Description("Asc")]
        Asc,

        [Description("Desc")]
        Desc
    };
}
