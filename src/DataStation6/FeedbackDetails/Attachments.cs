/*
 * Gives feedback attachments a named, serializable list type that raises change notifications.
 */
using System.Collections.ObjectModel;

namespace FeedbackDetails
{
    [System.Serializable]
    public class Attachments : ObservableCollection<Attachment>
    {
    }
}
