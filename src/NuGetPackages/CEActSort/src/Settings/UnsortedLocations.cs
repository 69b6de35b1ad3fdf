/*
 * Where Sorter places documents that were not sorted: appended after the sorted ones, or inserted
 * before them.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace CEActSort.Settings
{
    public enum UnsortedLocations
    {
        [Description("After sorted documents")]
        After,

        [Description("Before sorted documents")]
        Before
    };
}
