/*
 * Shows an error message in a window whose height follows a size style. The plain constructor
 * picks Small, Medium or Big from the text length, while the other one lets the caller choose the
 * style and fill the text block through a TextFormatter callback. Width is always 600.
 */
using System.Windows;
using System.Windows.Controls;

namespace DiagnosticTool.UI.Page
{
    public partial class ErrorMessageWindow : Window
    {
        public delegate void TextFormatter(TextBlock tb);

        public ErrorMessageWindow(string title, string errorMsg)
        {
            InitializeComponent();
            ErrorMessageStyle style = FitToTextLength(errorMsg.Length);
            ResizeWindow(style);
            this.Title = title;
            this.ErrorMessageBlock.Text = errorMsg;
        }
        public ErrorMessageWindow(string title, TextFormatter formatter, ErrorMessageStyle style)
        {
            InitializeComponent();
            ResizeWindow(style);
            this.Title = title;
            formatter(this.ErrorMessageBlock);
        }
        /// <summary>
        /// Under 120 characters gives Small (150 tall), 120 to 239 gives Medium (200), and 240 or
        /// more gives Big (300); a 150-character message, for example, is Medium.
        /// </summary>
        private ErrorMessageStyle FitToTextLength(int len)
        {
            if (len < 120)
            {
                return ErrorMessageStyle.Small;
            }
            else if (len < 240)
            {
                return ErrorMessageStyle.Medium;
            }
            else
            {
                return ErrorMessageStyle.Big;
            }
        }
        private void ResizeWindow(ErrorMessageStyle style)
        {
            switch(style)
            {
                case ErrorMessageStyle.Small:
                    this.Height = 150;
                    this.Width = 600;
                    break;
                case ErrorMessageStyle.Medium:
                    this.Height = 200;
                    this.Width = 600;
                    break;
                case ErrorMessageStyle.Big:
                    this.Height = 300;
                    this.Width = 600;
                    break;
                // Any other style value keeps the window's existing size.
                default:
                    break;
            }
        }
    }
}
