namespace DiagnosticTool
{
    internal static class EnumClass
    {
        /// <summary>
        /// Defined Trace functions that are available for cleint data and traces collection
        /// </summary>
        public enum Modules
        {
            /// <summary>
            /// Will call all functions for client data and traces collection
            /// </summary>
            All,
            /// <summary>
            /// Will collect common client traces and Logs
            /// </summary>
            SelfService,
            /// <summary>
            /// Will collect common receiver specific traces and Logs
            /// </summary>
            Receiver,
            /// <summary>
            /// Will collect CDF enine specific traces on top of the ones provided by the self-service
            /// </summary>
            Engine
        }

        /// <summary>
        /// Defined client traces levels
        /// </summary>
        public enum TraceLevel
        {
            /// <summary>
            /// Verbose trace level: Provide Critical System Analytics & Complete Obrotro Client Dataset.
            /// </summary>
            Verbose,
            /// <summary>
            /// Medium trace level: Provides System Analytics along with Selective Obrotro Client Data.
            /// </summary>
			Medium ,
            /// <summary>
            /// Low trace level: Provides System Analytics.
            /// </summary>
            Low
        }

        /// <summary>
        /// Defined Diagnostic trace status.
        /// </summary>
        public enum TraceStatusEnum
        {
            /// <summary>
            /// Status values for a diagnostic trace.
            /// </summary>
            UNAVAILABLE,
            IN_PROGRESS,
            COMPLETED,
            FAILED,
            SAVED
        }
    }
}
