namespace DiagnosticTool.UI.Page
{
    /// <summary>
    /// The error window's size.
    /// </summary>
    public enum ErrorMessageStyle
    {
        Small,
        Medium,
        Big
    }
}
