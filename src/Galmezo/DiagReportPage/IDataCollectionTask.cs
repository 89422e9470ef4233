using System.ComponentModel;

namespace Galmezo.DiagReportPage
{
    /// <summary>
    /// Represents a data collection task.
    /// </summary>
    internal interface IDataCollectionTask : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the name of the data collection task.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the status of the data collection task.
        /// </summary>
        DataCollectionStatus Status { get; }

        /// <summary>
        /// Gets the file path of the collected data.
        /// </summary>
        string FilePath { get; }
    }
}
