/*
 * Shows confirmations and notifications as modal message boxes captioned with the brand name,
 * blocking the calling thread until the user dismisses them.
 */
using System.Windows.Forms;
using BrandingHelper;
using Logging;

namespace DiagnosticTool
{
    public sealed class MessageBoxConfirmationDialog : IConfirmationDialog
    {
        /// <summary>
        /// Read on every call, so each box uses the brand name current at that moment.
        /// </summary>
        private static string Caption => BrandingHelper.BrandingHelper.BrandName;

        public bool Confirm(string message, ConfirmButtons buttons = ConfirmButtons.YesNo)
        {
            // Only OkCancel gets OK and Cancel buttons; YesNo and any other value fall through to
            // Yes and No.
            if (buttons == ConfirmButtons.OkCancel)
            {
                return System.Windows.Forms.MessageBox.Show(message, Caption, System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK;
            }

            return System.Windows.Forms.MessageBox.Show(message, Caption, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes;
        }

        public void Notify(string message)
        {
            // The result is discarded; the call returns once the box is closed.
            System.Windows.Forms.MessageBox.Show(message, Caption, System.Windows.Forms.MessageBoxButtons.OK);
        }
    }
}
