/*
 * Holds the carrier's channel type and a per-instance cache of the stored login data.
 */
using System.Linq;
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

        /// <summary>
        /// 从服务器获取渠道列表
        /// </summary>
        public static BRADARIOChannel[] GetChannels()
        {
            // Fetches the channel list as a JSON array and maps only product_id and
            // product_shortname; the other properties stay null.
            return JArray.Parse(Helper.DownloadResponse(Helper.ChannelsUrl))
                .Select(p => new BRADARIOChannel { Id = p.Value<string>("product_id"), Name = p.Value<string>("product_shortname") })
                .ToArray();
        }
    }

    public class CusIdAndToken
    {
        private string[] _cusIdToken;
        public string[] CusIdToken
        {
            get
            {
                // Reads storage on first access and caches the result; a null result is not
                // cached, so each access reads again until data exists. The callers shown create a
                // new instance for each use, so each of them reads fresh data.
                if (_cusIdToken == null)
                {
                    _cusIdToken = LogisticsClientHelper.Read(LogisticsCompany.BRADARIO);
                }
                return _cusIdToken;
            }
        }
    }
}
