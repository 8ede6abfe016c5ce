using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using System.Windows;
using JSON.GTA.Logistics.BRADARIO.Properties;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.BRADARIO
{
    public class BRADARIOChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string PostAccountId { get; set; }
        public string PostAccountName { get; set; }
        public string PostAccountAddress { get; set; }
        public string ReturnPostOffice { get; set; }
    }

    public class CusIdAndToken
    {
        private string[] _cusIdToken;
        public string[] CusIdToken
        {
            get
            {
                if (_cusIdToken == null)
                {
                    _cusIdToken = LogisticsClientHelper.Read(LogisticsCompany.BRADARIO);
                }
                return _cusIdToken;
            }
        }
    }
}
