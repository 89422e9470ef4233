namespace DiagnosticTool
{
    /// <summary>
    /// Represents the type of dialog window to display.
    /// </summary>
    public enum ConfirmButtons
    {
        /// <summary>
        /// Which button pair a confirmation dialog shows.
        /// </summary>
        YesNo,
        OkCancel
    }

    /// <summary>
    /// Represents the type of confirmation dialog to use.
    /// </summary>
    public enum ConfirmationDialogKind
    {
        /// <summary>
        /// Selects how confirmations are presented; AlwaysYes allows runs with no user prompt.
        /// </summary>
        MessageBox,
        Console,
        AlwaysYes
    }

    /// <summary>
    /// Represents a confirmation dialog that indicates whether the confirm button was pressed.
    /// </summary>
    public interface IConfirmationDialog
    {
        /// <summary>
        /// Shows the confirmation dialog with the specified message.
        /// </summary>
        /// <param name="message">The message to display.</param>
        /// <param name="buttons">The buttons to display.</param>
        /// <returns>True if the confirm button was pressed; otherwise, false.</returns>
        bool Confirm(string message, ConfirmButtons buttons = ConfirmButtons.YesNo);

        /// <summary>
        /// Shows the notification dialog with the specified message.
        /// </summary>
        /// <param name="message">The message to display.</param>
        void Notify(string message);
    }
}
