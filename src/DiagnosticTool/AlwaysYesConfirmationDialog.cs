/*
 * Approves every confirmation without showing anything, and discards every notification.
 */
using BrandingHelper;
using Logging;

namespace DiagnosticTool
{
    public sealed class AlwaysYesConfirmationDialog : IConfirmationDialog
    {
        public bool Confirm(string message, ConfirmButtons buttons = ConfirmButtons.YesNo)
        {
            return true;
        }

        /// <summary>
        /// The empty body means notifications leave no visible output.
        /// </summary>
        public void Notify(string message)
        {
        }
    }
}
