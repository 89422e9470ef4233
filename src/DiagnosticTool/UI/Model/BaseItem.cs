/*
 * Holds one displayed value and its enabled flag for WPF binding. ItemColor has no field and is
 * worked out from both on every read, so it reaches the view only through the extra notification
 * that each setter raises.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace DiagnosticTool.UI.Model
{
    /// <summary>
    /// A value shown in the session view, with whether it applies and the colour that follows from
    /// both.
    /// </summary>
    public class BaseItem : INotifyPropertyChanged
    {
        private string _ItemValue;
        private bool _ItemEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ItemValue
        {
            get { return _ItemValue; }
            set
            {
                _ItemValue = value;
                // The setters notify even when the new value equals the old one.
                NotifyPropertyChanged(nameof(ItemValue));
            }
        }

        public bool ItemEnabled
        {
            get { return _ItemEnabled; }
            set
            {
                _ItemEnabled = value;
                NotifyPropertyChanged(nameof(ItemEnabled));
            }
        }

        /// <summary>
        /// A binding rereads this only when PropertyChanged names ItemColor.
        /// </summary>
        public Brush ItemColor => PropertyItemControlFactory.GetItemColor(ItemEnabled, ItemValue);

        private void NotifyPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            // Raised on every change because ItemColor has no setter of its own; without it the
            // bound colour would stay stale after ItemValue or ItemEnabled changes.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ItemColor)));
        }
    }
}
