// Example host: does the host program's part and no more. It loads the plug-in, hands it two orders to create,
// then has it print the labels of the packages the orders got back.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics.BRADARIO;

namespace BRADARIO.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // Creating the WPF Application makes it Application.Current for the plug-in's windows.
            // OnExplicitShutdown means closing a window never shuts the application down, so the
            // labels step can still open windows after the create dialog closes.
            new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            // Twelve digits from year to second go into each order number. Two runs a second or
            // more apart therefore never repeat a number, e.g. "EX" followed by those digits and
            // then "1".
            string run = DateTime.Now.ToString("yyMMddHHmmss");
            LogisticsOrder2[] orders =
            {
                Order("EX" + run + "1", "张三", "1 Main St", "Springfield", "US", new LogisticsProduct2 { TradeNameEn = "T-shirt", SkuCode = "TS-01", Quantity = 2, DeclareValue = 6.5, DeclareWeight = 0.2 }),
                Order("EX" + run + "2", "Marie Dupont", "8 rue de la Paix", "Paris", "FR",
                    new LogisticsProduct2 { TradeNameEn = "Mug", SkuCode = "MG-02", Quantity = 1, DeclareValue = 4, DeclareWeight = 0.4 },
                    new LogisticsProduct2 { TradeNameEn = "Spoon", SkuCode = "SP-03", Quantity = 4, DeclareValue = 1.2, DeclareWeight = 0.05 })
            };
            // The using block disposes the plug-in once labels are done, or as soon as
            // CreateOrders returns false.
            using (BRADARIOLogistics logistics = new BRADARIOLogistics())
            {
                // Labels are asked for only when CreateOrders returns true. p.Logistics is read
                // afterwards because the package is put on each order when that order is created.
                if (logistics.CreateOrders(new ReadOnlyCollection<LogisticsOrder2>(orders), ShopType.Default))
                    logistics.GetPrintLabels(orders.Select(p => p.Logistics).ToArray(), ShopType.Default);
            }
        }

        private static LogisticsOrder2 Order(string number, string name, string street, string city, string country, params LogisticsProduct2[] products)
        {
            return new LogisticsOrder2
            {
                Number = number,
                Receiver = new LogisticsReceiver { Name = name, Street = street, City = city, Country = new Country2 { Code = country } },
                DeclareWeight = products.Sum(p => p.DeclareWeight * p.Quantity),
                Products = new List<LogisticsProduct2>(products)
            };
        }
    }
}
