using System.ComponentModel;

namespace ConclaveApp.CustomRenderers
{
    /// <summary>
    /// An entry of FilterPopUpView: an id, a name to show and search, and a selection the row's
    /// check box follows.
    /// </summary>
    public abstract class FilterPopUpItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public abstract int Id { get; }

        public abstract string Name { get; }

        bool isSelected;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }
    }
}
