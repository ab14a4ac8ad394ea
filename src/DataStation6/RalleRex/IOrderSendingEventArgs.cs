using System;
using System.ComponentModel;

namespace RalleRex
{
    /// <summary>
    /// Interface for multiple implementation and flexible data handling
    /// </summary>
    public interface IOrderSendingEventArgs
    {
        /// <summary>
        /// Implementers raise PropertyChanged so bound UI updates as progress and status change.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        Guid OrderGuid { get; set; }

        string OrderFileName { get; set; }

        bool Success { get; set; }

        /// <summary>
        /// Progress has no defined range in this interface. Consumers decide its scale.
        /// </summary>
        int Progress { get; set; }

        string ConnectionStatus { get; set; }
    }
}
