/*
 * Adds PropertyChanged to the disposable base; OnPropertyChanged fills in the calling member's
 * name by default and does nothing when there are no subscribers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Briteza.Common.Utils;

namespace Briteza.Keyboard.Core.Utilities
{
    /// <summary>
    /// A disposable view model that raises PropertyChanged.
    /// </summary>
    public abstract class ViewModelBase : DisposableBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
