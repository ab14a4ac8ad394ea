using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Tools;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// The task list: its items in order of addition.
    /// </summary>
    public interface IObTaskList : IEnumerable<IObTasklistItem>
    {
        IList<IObTasklistItem> TasklistItems { get; set; }
        void AddItem(IObTasklistItem tasklistItem);
        void RemoveItem(IObTasklistItem tasklistItem);
        void RemoveItem(Guid tasklistItemGuid);
    }

    /// <summary>
    /// One task with its owner item and the history of its states.
    /// </summary>
    public interface IObTasklistItem
    {
        IObTasklistItemState CurrentState { get; }
        bool AllowDirectModification { get; set; }
        string AssignedFromUser { get; }
        bool EnableDone { get; set; }
        Guid Guid { get; set; }
        object LinkedItem { get; set; }
        string Username { get; set; }
        string Description { get; set; }
        string Remarks { get; set; }
        IInformationItem Appointment { get; set; }
        IEnumerable<IObTasklistItemState> OrderedStates { get; }
        string OwnerId { get; set; }
        bool HasOwnerId { get; }
        bool HasOwnerGuid { get; }
        Guid OwnerGuid { get; set; }
        string OwnerHeader { get; set; }
        string OwnerText { get; set; }
        bool IsDeleted { get; set; }
        bool IsCheckListItem { get; set; }
        void AddState(IObTasklistItemState state);
    }

    /// <summary>
    /// One state of a task: who set it, to whom it is assigned, due date, done or cancelled.
    /// </summary>
    public interface IObTasklistItemState
    {
        Guid Guid { get; set; }
        string AssignedToUserSID { get; set; }
        string UserSID { get; set; }
        IOBUser AssignedToUser { get; set; }
        IOBUser User { get; set; }
        bool Cancelled { get; set; }
        bool Done { get; set; }
        DateTime DueDate { get; set; }
        bool IsAssigned { get; }
        DateTime StateDate { get; set; }
        bool AssignedToDifferentUser { get; }
        bool HasOwnerGuid { get; }
        Guid OwnerGuid { get; set; }
    }

    /// <summary>
    /// Loads and saves task lists from and to their information items.
    /// </summary>
    public interface IOBTasklistLoader
    {
        Dictionary<Guid, IObTasklistItem> TaskListItems { get; set; }
        IObTaskList LoadTasklistFromInformationItem(IInformationItem tasklistInfoItem);
        IObTaskList LoadTasklistFromInformationItem(IObTaskList tasklist, IInformationItem tasklistInfoItem);
        void SaveTasklistToInformationItem(IObTaskList taskList, IInformationItem tasklistInfoItem);
        void DeleteTaskListItem(Guid ownerGuid);
    }
}
