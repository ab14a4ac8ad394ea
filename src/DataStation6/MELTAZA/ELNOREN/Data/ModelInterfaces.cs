/*
 * Declares the contracts of the typed model wrappers and a few data records.
 * IInformationItemFillable is the base: it fills an object from an information item at one of
 * three population settings, can create an item from a Guid and ID, reports dirtiness and dates,
 * and links wrappers into a parent and a Guid-keyed sub-item tree. The address, company, patient,
 * device, job, group and attachment interfaces extend it with their own fields, while ISmartGroup
 * stands apart. An e-mail reply record and an order parts line sit in their own namespaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// A typed wrapper that binds an information item's properties and sub-items to CLR members.
    /// </summary>
    public interface IInformationItemFillable : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// A call given only the source item binds to the depth overload, whose depth defaults to
        /// 0; the other two overloads need their second argument.
        /// </summary>
        void FromInformationItem(IInformationItem sourceInformationItem, bool populateSubItems);
        void FromInformationItem(IInformationItem sourceInformationItem, int populateSubItemsDepth = 0);
        void FromInformationItem(IInformationItem sourceInformationItem, UpdatingMode updatingMode);
        IInformationItem CreateInformationItem(Guid guid, string id);
        bool IsDummyItem { get; set; }
        string ID { get; set; }
        bool IsDirty { get; }
        Guid Guid { get; }
        /// <summary>
        /// Keyed by Guid, so a sub-item is looked up by its Guid alone.
        /// </summary>
        IDictionary<Guid, IInformationItemFillable> SubItems { get; }
        DateTime DateCreated { get; set; }
        DateTime DateModified { get; set; }
        void SetModificationDate();
        IInformationItemFillable Parent { get; set; }
        IInformationItem InformationItem { get; }
        IInformationItem MetaDataInformationItem { get; }
        void AddSubItem(IInformationItemFillable item);
        void RemoveSubItem(IInformationItemFillable item);
        ImageSource TypeIcon { get; }
    }

    public interface IAddress : IInformationItemFillable
    {
        string ContactName { get; set; }
        string AddressLine1 { get; set; }
        string AddressLine2 { get; set; }
        string City { get; set; }
        string StateCounty { get; set; }
        string PostcodeZIP { get; set; }
        string Country { get; set; }
        string CountryID { get; set; }
        string AddressSummary { get; }
        string AddressSummaryWithoutContact { get; }
    }

    public interface ICompany : IInformationItemFillable
    {
        string Name { get; set; }
        string Email { get; set; }
        string ProductionRemarks { get; set; }
        bool HasProductionRemarks { get; }
        IList<IInformationItemFillable> Patients { get; }
        IAddress CompanyAddress { get; set; }
        bool IsHomeCompany { get; }
        bool HideDeceasedPatients { get; set; }
    }

    public interface IPatient : IInformationItemFillable
    {
        IList<IInformationItemFillable> Devices { get; }
        string LastName { get; set; }
        string FirstName { get; set; }
        string InsuranceNumber { get; set; }
        bool Deceased { get; }
        DateTime DateOfBirth { get; set; }
        string Gender { get; set; }
        /// <summary>
        /// Gender, IsMale and IsFemale are all settable, so the contract allows writing one fact
        /// through three members.
        /// </summary>
        bool IsMale { get; set; }
        bool IsFemale { get; set; }
        bool HasWarnings { get; }
        bool HasAllergies { get; }
        string Allergies { get; }
        string AllergiesShort { get; }
        bool HasCommunicableDiseases { get; }
        string CommunicableDiseases { get; }
        string CommunicableDiseasesShort { get; }
        bool HasAdvisory { get; }
        string Advisory { get; }
        string AdvisoryShort { get; }
        IAddress PatientAddress { get; set; }
        IList<IGroup> GroupsBelongedTo { get; set; }
        /// <summary>
        /// GroupsBelongedTo can also be set directly, apart from this method, which takes the
        /// groups to choose from.
        /// </summary>
        void PopulateGroupsBelongedTo(IList<IGroup> availableGroups);
        string GroupIDsAscending { get; }
        string GroupIDsDescending { get; }
    }

    public interface IDevice : IInformationItemFillable
    {
        IList<IInformationItemFillable> Jobs { get; }
        /// <summary>
        /// IDevice and IJob declare the same read-only order members but share no interface for
        /// them, so a change to one must be repeated in the other to keep them alike.
        /// </summary>
        string OrderNote { get; }
        bool OrderClosed { get; }
        bool OrderManufactured { get; }
        bool HasSentOrder { get; }
        string OrderReference { get; }
        string ProductionID { get; }
        bool HasOrderNote { get; }
        string DeviceType { get; set; }
        bool DeviceSideLeft { get; set; }
        bool DeviceSideRight { get; set; }
    }

    public interface IJob : IInformationItemFillable
    {
        DateTime InitialCreationDate { get; set; }
        string OrderNote { get; }
        bool HasSentOrder { get; }
        string OrderReference { get; }
        bool OrderClosed { get; }
        bool OrderManufactured { get; }
        string ProductionID { get; }
        bool HasOrderNote { get; }
        bool HasNotes { get; }
        int NotDeletedNotesCount { get; }
    }

    public interface IGroup : IInformationItemFillable
    {
        IList<IInformationItemFillable> Patients { get; }
        bool HideDeceasedPatients { get; set; }
        /// <summary>
        /// Color here, like the ImageSource members, ties these contracts to WPF media types.
        /// </summary>
        Color GroupColour { get; set; }
        bool UseColour { get; set; }
    }

    public interface IAttachment : IInformationItemFillable
    {
        string Label { get; set; }
        bool HasLabel { get; }
        string Filename { get; set; }
        string Filetype { get; set; }
        byte[] Content { get; set; }
        byte[] Preview { get; set; }
        ImageSource PreviewImage { get; set; }
        bool HasPreviewImage { get; }
        bool UseContentAsPreview { get; set; }
        bool AutoGeneratePreview { get; set; }
        bool IsDeleted { get; set; }
        string DeletionInfo { get; set; }
        DateTime DeletionDate { get; set; }
        /// <summary>
        /// An int byte count holds at most int.MaxValue bytes, just under 2 GiB; FileSizeKB is a
        /// separate decimal member.
        /// </summary>
        int FileSizeBytes { get; }
        decimal FileSizeKB { get; }
        bool HasFileSize { get; }
    }

    /// <summary>
    /// A group whose patients are chosen by content checkers rather than stored as sub-items.
    /// </summary>
    public interface ISmartGroup
    {
        /// <summary>
        /// ISmartGroup does not derive from IInformationItemFillable, so it has no population,
        /// dirtiness or parent members. Its Guid is settable, unlike the get-only base Guid, and it
        /// has RemoveSubItem without AddSubItem.
        /// </summary>
        Guid Guid { get; set; }
        string Name { get; set; }
        string DisplayName { get; set; }
        IList<IInformationItemFillable> Patients { get; set; }
        IList<ISmartGroupContentChecker> Checkers { get; set; }
        void AddChecker(ISmartGroupContentChecker smartGroupContentChecker);
        void RemoveSubItem(IInformationItemFillable item);
    }

    /// <summary>
    /// The order e-mail replies sent back to the sender of an order.
    /// </summary>
    public enum EmailReplyRequestType
    {
        /// <summary>
        /// The members have no explicit values, so Imported is 0, Manufacturing 1, Closing 2 and
        /// Forward 3; inserting or reordering members changes these numbers.
        /// </summary>
        Imported,
        Manufacturing,
        Closing,
        Forward
    }
}

namespace MELTAZA.ELNOREN.Data.Common
{
    public interface IEmailReplyObject
    {
        string JobName { get; set; }
        string OrderID { get; set; }
        string ContactName { get; set; }
        bool NotSendYet { get; set; }
        DateTime SendDate { get; set; }
        string Note { get; set; }
        /// <summary>
        /// The enum resolves from MELTAZA.ELNOREN.Data because this namespace is nested within it.
        /// </summary>
        EmailReplyRequestType Type { get; set; }
        string EmailAddress { get; set; }
    }
}

namespace MELTAZA.ELNOREN.Data.Models
{
    public interface IOrderPartsListItem
    {
        int Quantity { get; set; }
        string ArticleName { get; set; }
        string ArticleDescription { get; set; }
        Guid Guid { get; set; }
    }
}
