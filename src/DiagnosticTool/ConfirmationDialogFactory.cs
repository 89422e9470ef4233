/*
 * Builds a confirmation dialog for a requested kind and holds one process-wide current dialog,
 * which starts as a message box until a caller replaces it.
 */
namespace DiagnosticTool
{
    public static class ConfirmationDialogFactory
    {
        public static IConfirmationDialog Create(ConfirmationDialogKind kind)
        {
            // Any kind other than Console or AlwaysYes, including MessageBox, yields a message box
            // dialog.
            return kind switch
            {
                ConfirmationDialogKind.Console => new ConsoleConfirmationDialog(),
                ConfirmationDialogKind.AlwaysYes => new AlwaysYesConfirmationDialog(),
                _ => new MessageBoxConfirmationDialog(),
            };
        }

        public static IConfirmationDialog Current { get; set; } = new MessageBoxConfirmationDialog();
    }
}
