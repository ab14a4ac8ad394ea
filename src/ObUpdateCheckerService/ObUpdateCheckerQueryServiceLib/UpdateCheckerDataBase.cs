/*
 * Turns an incoming client report into Entity Framework rows and queues them in one long-lived
 * context. AddData always queues a ClientDetail for a new key. When the report text in its
 * OperatingSystem field deserializes, it also queues one OperatingSystem row and any ProductInfo
 * rows, each pointing back through ClientDetailsPK. Nothing is written until SaveData calls
 * SaveChanges, so callers must add reports first and then save. Duplicate keys are checked against
 * both the database and entities still waiting to be saved.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading.Tasks;
using ObUpdateCheckerService;
using BrivoRix;

namespace ObUpdateCheckerQueryServiceLib
{
    /// <summary>
    /// One row per report; pk is copied from the report's Pk and is the value that duplicate checks
    /// and the child rows' ClientDetailsPK use.
    /// </summary>
    public class ClientDetail
    {
        public Guid pk { get; set; }
        public Guid ObGuid { get; set; }
        public string OperatingSystem { get; set; }
        public DateTime ReportDate { get; set; }
        public DateTime UploadDate { get; set; }
    }

    public class ClientDetailsTest
    {
        public Guid pk { get; set; }
        public Guid ObGuid { get; set; }
        public string OperatingSystem { get; set; }
        public DateTime ReportDate { get; set; }
        public DateTime UploadDate { get; set; }
    }

    /// <summary>
    /// Inside this namespace the name OperatingSystem resolves to this entity rather than
    /// System.OperatingSystem, because the enclosing namespace's types take precedence over
    /// imported ones.
    /// </summary>
    public class OperatingSystem
    {
        public long pk { get; set; }
        public string ClientAppVersion { get; set; }
        public string Device { get; set; }
        public string HdSize { get; set; }
        public bool? Is64BitOs { get; set; }
        public string NetFramework { get; set; }
        public Guid? ObGuid { get; set; }
        public string OsVersion { get; set; }
        public long? Ram { get; set; }
        public string Screen { get; set; }
        public string SystemLanguage { get; set; }
        public string UserLanguage { get; set; }
        public Guid? ClientDetailsPK { get; set; }
    }

    public class ProductInfo
    {
        public long pk { get; set; }
        public DateTime? InstallDate { get; set; }
        public string InstallLocation { get; set; }
        public string Language { get; set; }
        public Guid? ProductCode { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string Publisher { get; set; }
        public Guid? ClientDetailsPK { get; set; }
    }

    public class UpdateCheckerEntities : DbContext
    {
        public UpdateCheckerEntities()
            : base("name=UpdateCheckerEntities")
        {
        }

        /// <summary>
        /// Throwing here stops Entity Framework from building the model from these classes by
        /// convention, so the mapping has to come from the metadata in the "UpdateCheckerEntities"
        /// connection string.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<ClientDetail> ClientDetails { get; set; }
        public virtual DbSet<OperatingSystem> OperatingSystems { get; set; }
        public virtual DbSet<ProductInfo> ProductInfos { get; set; }
        public virtual DbSet<ClientDetailsTest> ClientDetailsTests { get; set; }
    }


    public class UpdateCheckerStorage
    {
        /// <summary>
        /// One context for the whole lifetime of the storage object; entities from every AddData
        /// call pile up in it until SaveData runs.
        /// </summary>
        private readonly UpdateCheckerEntities _updateCheckerEntities;

        public UpdateCheckerStorage()
        {
            _updateCheckerEntities = new UpdateCheckerEntities();
        }

        /// <summary>
        /// Returns without doing anything when the input is null; otherwise it only stages entities
        /// and never touches SaveChanges.
        /// </summary>
        public void AddData(ClientDetailInformation cd)
        {
            if (cd == null)
            {
                return;
            }

            ClientDetail clientDetail = new ClientDetail
            {
                OperatingSystem = cd.OperatingSystem,
                ObGuid = cd.ObGuid,
                ReportDate = cd.ReportDate,
                UploadDate = cd.UploadDate,
                pk = cd.Pk
            };

            // Skips reports whose key is already stored or already queued for the next SaveData.
            if (_updateCheckerEntities.ClientDetails.Where(x => x.pk == cd.Pk).Any()
                || _updateCheckerEntities.ClientDetails.Local.Any(x => x.pk == cd.Pk))
            {
                return;
            }

            // When this returns null, only the ClientDetail row is queued, with no operating
            // system or product rows.
            SupportReport supportReport = SupportReport.Deserialize(clientDetail.OperatingSystem);

            if (supportReport != null)
            {
                string hdSize = supportReport.OperatingSystem.HdSize;
                string clientAppVersion = supportReport.OperatingSystem.ClientAppVersion;
                string device = supportReport.OperatingSystem.Device;
                bool is64BitOs = supportReport.OperatingSystem.Is64BitOs;
                string netFramework = supportReport.OperatingSystem.NetFramework;
                string obGuid = supportReport.OperatingSystem.ObGuid;
                string osVersion = supportReport.OperatingSystem.OsVersion;
                string ram = supportReport.OperatingSystem.Ram;
                string screen = supportReport.OperatingSystem.Screen;
                string systemLanguage = supportReport.OperatingSystem.SystemLanguage;
                string userLanguage = supportReport.OperatingSystem.UserLanguage;

                // Guid.Parse and long.Parse throw on a malformed ObGuid or Ram; since every Add
                // call comes later, a throw here leaves nothing from this report queued.
                OperatingSystem operatingSystem = new OperatingSystem
                {
                    ClientDetailsPK = clientDetail.pk,
                    HdSize = hdSize,
                    ClientAppVersion = clientAppVersion,
                    Device = device,
                    Is64BitOs = is64BitOs,
                    NetFramework = netFramework,
                    ObGuid = Guid.Parse(obGuid),
                    OsVersion = osVersion,
                    Ram = long.Parse(ram),
                    Screen = screen,
                    SystemLanguage = systemLanguage,
                    UserLanguage = userLanguage
                };

                List<ProductInfo> infos = new List<ProductInfo>();

                if (supportReport.ObProductInfo != null)
                {
                    foreach (BrivoRix.ProductInfo productInfo in supportReport.ObProductInfo.ProductInfos)
                    {
                        // Null entries in the product list are skipped rather than stored as empty
                        // rows.
                        if (productInfo == null)
                        {
                            continue;
                        }

                        // A product code that is not a valid GUID is stored as null instead of
                        // failing the whole report.
                        Guid productCode;
                        ProductInfo info = new ProductInfo
                        {
                            ClientDetailsPK = clientDetail.pk,
                            InstallDate = InstallDateToDateTime(productInfo.InstallDate),
                            InstallLocation = productInfo.InstallLocation,
                            Language = productInfo.Language,
                            ProductCode = Guid.TryParse(productInfo.ProductCode, out productCode) ? productCode : (Guid?)null,
                            ProductName = productInfo.ProductName,
                            ProductVersion = productInfo.ProductVersion,
                            Publisher = productInfo.Publisher
                        };

                        infos.Add(info);
                    }
                }

                // The child rows are queued before their ClientDetail, but all of them sit in the
                // same pending set and reach the database together on the next SaveChanges.
                _updateCheckerEntities.OperatingSystems.Add(operatingSystem);
                _updateCheckerEntities.ProductInfos.AddRange(infos);
            }

            _updateCheckerEntities.ClientDetails.Add(clientDetail);
        }

        /// <summary>
        /// Runs the synchronous AddData on a thread-pool thread; the entities still land in the
        /// shared context and still need SaveData.
        /// </summary>
        public async Task AddDataAsync(ClientDetailInformation cd)
        {
            await Task.Run(() => AddData(cd));
        }

        /// <summary>
        /// Commits everything queued since the last save in a single SaveChanges call.
        /// </summary>
        public void SaveData()
        {
            _updateCheckerEntities.SaveChanges();
        }

        /// <summary>
        /// Reads an install date in yyyyMMdd form, for example "20190315" becomes 15 March 2019. A
        /// null, empty or non-8-character string returns 1 January 1800 in place of a missing date,
        /// while eight characters that are not digits, or an impossible month or day, throw.
        /// </summary>
        private DateTime InstallDateToDateTime(string installDate)
        {
            DateTime dateTime = new DateTime(1800, 01, 01);
            if (string.IsNullOrEmpty(installDate) || installDate.Length != 8)
            {
                return dateTime;
            }

            int year = int.Parse(installDate.Substring(0, 4));
            int month = int.Parse(installDate.Substring(4, 2));
            int day = int.Parse(installDate.Substring(6, 2));
            dateTime = new DateTime(year, month, day);

            return dateTime;
        }
    }
}
