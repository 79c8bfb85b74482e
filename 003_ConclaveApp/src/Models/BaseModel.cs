using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace ConclaveApp
{
    /// <summary>
    /// Base of the list models: property change notification and a selection state with the
    /// row highlight that follows it.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected bool _IsSelected;

        [JsonIgnore]
        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                if (_IsSelected == value)
                    return;
                _IsSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        [JsonIgnore]
        public Color BackgroundColor => IsSelected ? Color.FromHex("#E6E6E6") : Color.Transparent;
    }
}
