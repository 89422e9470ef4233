using Galmezo.DiagReportPage;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// One item of the log bundle, as listed in PackingList.csv.
    /// </summary>
    internal class DataPointCollection
    {
        internal string DataPath { get; set; }
        internal DataCollectionStatus Status { get; set; } = DataCollectionStatus.NOT_STARTED;
        internal string ErrorMsg { get; set; }
        internal long Duration { get; set; }
    }
}
