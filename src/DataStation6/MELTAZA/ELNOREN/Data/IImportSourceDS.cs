using System.Collections.Generic;

namespace MELTAZA.ELNOREN.Data
{
    /// <summary>
    /// A source database that an older DataStation import reads companies, patients, jobs,
    /// library values and users from into the information tree.
    /// </summary>
    public interface IImportSourceDS
    {
        string DataBase { get; set; }
        void Init(string pwd, bool isCe);
        bool OpenDbConnection();
        bool CloseDbConnection();
        List<IInformationItem> Companies(IInformationItem companies, IInformationItem selectedCompanyItem);
        int Patients(List<IInformationItem> companies, IInformationItem selectedCompanyItem);
        List<IInformationItem> JobsFromCompany(IInformationItem companyItem);
        IInformationItem LibraryValueSets();
        void ContactAddresses();
        void TechnicianDetails();
        void UserDetails();
    }
}
