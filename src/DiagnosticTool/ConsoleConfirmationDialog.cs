/*
 * Writes confirmation prompts and notifications to the console log and treats every confirmation
 * as approved, since no input is read.
 */
using BrandingHelper;
using DiagnosticTool.CLI;
using Logging;

namespace DiagnosticTool
{
    public sealed class ConsoleConfirmationDialog : IConfirmationDialog
    {
        /// <summary>
        /// The buttons choice is ignored here.
        /// </summary>
        public bool Confirm(string message, ConfirmButtons buttons = ConfirmButtons.YesNo)
        {
            ConsoleLogger.Log(message);
            // The message is only logged, so the answer is yes without user input.
            return true;
        }

        public void Notify(string message)
        {
            ConsoleLogger.Log(message);
        }
    }
}
