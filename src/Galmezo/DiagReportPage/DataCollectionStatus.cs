namespace Galmezo.DiagReportPage
{
    /// <summary>
    /// Represents the status of a data collection task.
    /// </summary>
    public enum DataCollectionStatus
    {
        /// <summary>
        /// Lifecycle of one data collection task; EXCLUDED and NOT_FOUND are end states alongside
        /// COMPLETED and FAILED.
        /// </summary>
        NOT_STARTED,
        IN_PROGRESS,
        COMPLETED,
        FAILED,
        EXCLUDED,
        NOT_FOUND
    }
}
