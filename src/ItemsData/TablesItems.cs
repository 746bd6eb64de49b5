/*
 * Describes a table for display, with its order ID, user, status and select command. Only isOrder
 * raises PropertyChanged, so changes to the other properties are not announced to bindings.
 */
namespace DravoVo.ItemsData
{
    public class TablesItems: System.ComponentModel.INotifyPropertyChanged
    {
        private bool _isOrder;
        public int ID { get; set; }
        public string DisplayName { get; set; }
        public string Location { get; set; }
        public decimal Price { get; set; }
        public bool isOrder { get => _isOrder; set {
                // Raises the event only when the flag actually changes.
                if (_isOrder != value)
                {
                    _isOrder = value;
                    OnPropertyChanged(nameof(isOrder));
                }
            } }

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public int OrderID { get; set; }
        public string UserName { get; set; } = string.Empty;
        public System.Windows.Input.ICommand SelectTableCommand { get; set; }
        /// <summary>
        /// New tables start as None until a status is assigned.
        /// </summary>
        public OrderStatus OrdStatus { get; set; } = OrderStatus.None;
    }
    public enum OrderStatus
    {
        None,OrderEmpty, OrderNoEmpty, Precheque
    }
}
