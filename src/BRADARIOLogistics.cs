/*
 * Plugs the BRADARIO carrier into the logistics contract: order creation is handed to the
 * CreateOrder dialog, label printing gathers each package's PostAccountId and opens the
 * PrintLabels window, and tracking queries are refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using Newtonsoft.Json.Linq;
using JSON.GTA.Logistics.BRADARIO.Properties;
using JSON.GTA.Utilities;
using System.Windows;

namespace JSON.GTA.Logistics.BRADARIO
{
    public class BRADARIOLogistics : ILogistics2, IDisposable
    {

        public LogisticsCompany Company
        {
            get { return LogisticsCompany.BRADARIO; }

        }
        //创建订单
        public bool CreateOrders(System.Collections.ObjectModel.ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // The result is the dialog's own return value; the shop type is passed through
            // unchanged.
            return CreateOrder.ShowDialog(datas,type);
        }
       //物流信息
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            // Tracking lookups are not offered for this carrier, so callers get
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList,ShopType type)
        {
            List<string> ordersList = new List<string>();
            foreach (LogisticsPackage lp in packageList)
            {
                // PostAccountId holds the server order id that BRADARIOOrder.Submit stores, and
                // the label URL sends it as order_id.
                ordersList.Add(lp.PostAccountId);
            }
            PrintLabels print = new PrintLabels(ordersList.ToArray());
            // ShowDialog returns a nullable bool, so a closed or cancelled window (null or false)
            // counts as not printed.
            return print.ShowDialog() == true;
        }

        public void Dispose()
        {
           
        }


    }
}
