using System.ComponentModel;

namespace SelvaVia
{
    /// <summary>
    /// Base of the view models: property change notification and the busy-state message.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string msg = "";
        public string Msg
        {
            get { return msg; }
            set { msg = value; Notify("Msg"); }
        }
    }
}
