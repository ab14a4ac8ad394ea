/*
 * Carries the state of one order being sent, identified by its Guid and file name, to event
 * handlers. Only Progress raises PropertyChanged when set, so changes to Success and
 * ConnectionStatus are not announced.
 */
using System;
using System.ComponentModel;

namespace RalleRex
{
    public class OrderSendingEventArgs : EventArgs, INotifyPropertyChanged, IOrderSendingEventArgs
    {
        private int progress;

        public event PropertyChangedEventHandler PropertyChanged;

        public OrderSendingEventArgs(Guid orderGuid, string orderFileName)
        {
            OrderGuid = orderGuid;
            OrderFileName = orderFileName;
        }

        public Guid OrderGuid { get; set; }
        public string OrderFileName { get; set; }
        public bool Success { get; set; }

        public int Progress
        {
            get => progress;
            set
            {
                // Raised on every set, even when the value is unchanged.
                progress = value;
                OnPropertyChanged(nameof(Progress));
            }
        }

        public string ConnectionStatus { get; set; }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
