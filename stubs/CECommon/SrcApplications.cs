// Stand-in for the maker's package CECommon, which no registry serves: only what CEActSort calls.

namespace CECommon
{
    /// <summary>
    /// The application of the product that runs a piece of work.
    /// </summary>
    public enum SrcApplications
    {
        CEActSort
    };
}
