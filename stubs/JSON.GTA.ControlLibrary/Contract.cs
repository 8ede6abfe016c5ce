// Stand-in for the host program's contract (JSON.GTA.API.Contract), which can't be had:
// only the types and members the plug-in uses, as plain data.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.API.Contract
{
    public interface ILogistics2
    {
        LogisticsCompany Company { get; }
        bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type);
        LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type);
        bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type);
    }

    public enum ShopType
    {
        Default
    }

    public class LogisticsResult2
    {
    }

    public class LogisticsOrder2
    {
        public string Number { get; set; }
        public LogisticsReceiver Receiver { get; set; }
        public double DeclareWeight { get; set; }
        public string Remark { get; set; }
        public List<LogisticsProduct2> Products { get; set; }
        public LogisticsPackage OldLogistics { get; set; } = new LogisticsPackage();
        // The package the logistics plug-in hands back once the order is created.
        public LogisticsPackage Logistics { get; set; }
    }

    public class LogisticsReceiver
    {
        public string Name { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Postcode { get; set; }
        public string Mobile { get; set; }
        public string Tel { get; set; }
        public Country2 Country { get; set; }
    }

    public class LogisticsProduct2
    {
        public string TradeNameEn { get; set; }
        public string SkuCode { get; set; }
        public int Quantity { get; set; }
        public double DeclareValue { get; set; }
        public double DeclareWeight { get; set; }
    }

    public class LogisticsPackage
    {
        public string PostAccountId { get; set; }
        public string TrackingNumber { get; set; }
    }

    public class Country2
    {
        public string Code { get; set; }
    }

    public class Country2Collection : ReadOnlyCollection<Country2>
    {
        // The host's countries, one per two-letter region code of .NET's region data.
        public static readonly Country2Collection Current = new Country2Collection();

        private Country2Collection()
            : base(CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(p => new RegionInfo(p.Name).TwoLetterISORegionName)
                .Where(p => p.Length == 2).Distinct().OrderBy(p => p)
                .Select(p => new Country2 { Code = p }).ToList())
        {
        }
    }
}
