/*
 * Holds two bindable settings: a flag for keeping sheets with views and a text of sheet numbers to
 * keep. Both raise PropertyChanged on every assignment, even when the value is unchanged.
 */
using System.Reflection;

namespace RvBatchTransmit.ViewModels
{
    [Obfuscation(Exclude = true)]
    public class SheetToKeepViewModel : ViewModelBase
    {
        private bool _keepSheetsWithViews;
        private string _sheetNumbersToKeep;

        public bool KeepSheetsWithViews
        {
            get => _keepSheetsWithViews;
            set
            {
                _keepSheetsWithViews = value;
                OnPropertyChanged(nameof(KeepSheetsWithViews));
            }
        }

        public string SheetNumbersToKeep
        {
            get => _sheetNumbersToKeep;
            set
            {
                _sheetNumbersToKeep = value;
                OnPropertyChanged(nameof(SheetNumbersToKeep));
            }
        }
    }
}
