/*
 * Tests for the plug-in's order mapping and its calls to the server. BRADARIOOrderTests needs no
 * server: it checks how a host order is copied into a BRADARIOOrder and that Helper.GetResult
 * rejects a reply with no ack. ServerTests talk to the local server started by ServerFixture. Each
 * of them first saves a signed-in account in LogisticsClientHelper and takes a fresh order number,
 * because the server refuses a number the same customer has already used.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.BRADARIO.Properties;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JSON.GTA.Logistics.BRADARIO.Tests
{
    public class BRADARIOOrderTests
    {
        /// <summary>
        /// Every receiver field is filled with a distinct value, and the second product has no
        /// declared value or weight, so the test can see how missing numbers are mapped.
        /// </summary>
        internal static LogisticsOrder2 HostOrder(string number)
        {
            return new LogisticsOrder2
            {
                Number = number,
                DeclareWeight = 0.8,
                Remark = "gift",
                Receiver = new LogisticsReceiver { Name = "张三", Street = "1 Main St", City = "Springfield", Province = "IL", Postcode = "62701", Mobile = "555-0100", Tel = "555-0101", Country = new Country2 { Code = "US" } },
                OldLogistics = new LogisticsPackage { TrackingNumber = "OLD123" },
                Products = new List<LogisticsProduct2>
                {
                    new LogisticsProduct2 { TradeNameEn = "Shirt", SkuCode = "SKU-1", Quantity = 2, DeclareValue = 5.5, DeclareWeight = 0.3 },
                    new LogisticsProduct2 { TradeNameEn = "Cap", SkuCode = "SKU-2", Quantity = 3 }
                }
            };
        }

        [Fact]
        public void Reset_MapsTheHostOrder()
        {
            var order = new BRADARIOOrder(HostOrder("N1"));

            // Epcode starts out as the old package's tracking number, and CustomerInvoiceCode is
            // the host order's Number.
            Assert.Equal(new[] { "张三", "1 Main St", "Springfield", "IL", "62701", "555-0100", "555-0101", "OLD123", "gift", "N1" },
                new[] { order.BuyerName, order.BuyerAddress, order.BuyerCity, order.BuyerState, order.BuyerPostCode, order.BuyerPhone, order.BuyerTelePhone, order.Epcode, order.Remark, order.CustomerInvoiceCode });
            Assert.Equal(0.8, order.Weight);
            // Assert.Same requires the very instance from Country2Collection.Current, not a new
            // Country2 that merely has the code US.
            Assert.Same(Country2Collection.Current.Single(p => p.Code == "US"), order.BuyerCountry);
            var products = order.ContainProduct;
            Assert.Equal(new[] { "Shirt", "Cap" }, products.Select(p => p.InvoiceTitle));
            Assert.Equal(new[] { 2, 3 }, products.Select(p => p.InvoicePcs));
            // The amount is value times pieces, 5.5 × 2 = 11, and a missing value gives 0. The
            // weight stays per piece, 0.3 rather than 0.6, and a missing weight gives null rather
            // than 0.
            Assert.Equal(new double?[] { 11, 0 }, products.Select(p => p.InvoiceAmount));
            Assert.Equal(new double?[] { 0.3, null }, products.Select(p => p.InvoiceWeight));
            Assert.Equal(new[] { "SKU-1", "SKU-2" }, products.Select(p => p.Sku));
        }

        [Fact]
        public void GetResult_RefusesAReplyWithoutAck()
        {
            // A reply with a message but no ack must throw, carrying the language resource text.
            var error = Assert.Throws<Exception>(() => Helper.GetResult("{\"message\":\"x\"}"));
            Assert.Equal(Lang.ApiUnknownExceptionMessage, error.Message);
        }
    }

    /// <summary>
    /// Both server test classes share one ServerFixture through this collection, and xUnit runs
    /// tests of one collection one at a time.
    /// </summary>
    [Collection("server")]
    public class ServerTests
    {
        private static JObject SignIn(string password)
        {
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("username", "demo");
            nvc.Add("password", password);
            // The server's data holds the account demo with password demo123, which signs in as
            // customer 1001, user 5001.
            return Helper.Request(Helper.authAccountUrl, nvc);
        }

        // Signs in and saves the account as LoginWindow does.
        private static void SaveAccount()
        {
            JObject jResult = SignIn("demo123");
            // The array order matters: customer_userid comes first, then customer_id, then the
            // username, with the fourth entry left empty.
            LogisticsClientHelper.Save(LogisticsCompany.BRADARIO, new[] { jResult["customer_userid"].ToString(), jResult["customer_id"].ToString(), "demo", "" });
        }

        private static string NewNumber()
        {
            // "T" plus the first 12 hex digits of a new GUID gives a 13-character number that is
            // different for each test.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        [Fact]
        public void SignIn_GivesTheCustomerIds_AndRefusesAWrongPassword()
        {
            JObject good = SignIn("demo123");
            Assert.Equal("true", good.Value<string>("ack"));
            Assert.Equal("1001", good.Value<string>("customer_id"));
            Assert.Equal("5001", good.Value<string>("customer_userid"));

            Assert.Equal("false", SignIn("wrong").Value<string>("ack"));
        }

        [Fact]
        public void CreateOrder_SendsTheOrder_HandsBackThePackage_AndPrintsItsLabel()
        {
            SaveAccount();
            var host = BRADARIOOrderTests.HostOrder(NewNumber());
            // A channel must be set before Submit; the last channel from the server is taken here.
            var order = new BRADARIOOrder(host) { Channel = BRADARIOChannel.GetChannels().Last() };

            order.Submit();

            Assert.Null(order.ErrorMessage);
            Assert.True(order.IsSubmitted);
            Assert.False(string.IsNullOrEmpty(order.Order_ID));
            Assert.False(string.IsNullOrEmpty(order.ServeInvoiceCode));
            // After success, Epcode holds the new tracking number instead of OLD123. The host
            // order gets a package whose PostAccountId is Order_ID and whose TrackingNumber is
            // Epcode.
            Assert.NotEqual("OLD123", order.Epcode);
            Assert.Equal(order.Order_ID, host.Logistics.PostAccountId);
            Assert.Equal(order.Epcode, host.Logistics.TrackingNumber);

            // The last label type's format_path and print_type build the label address. The page
            // must show the receiver, channel, invoice lines and format name.
            JToken label = JArray.Parse(Helper.DownloadResponse(Helper.PrintLabelTypeUrl)).Last();
            string page = Helper.DownloadResponse(string.Format("{0}?Format={1}&PrintType={2}&order_id={3}", Helper.printUrl, label.Value<string>("format_path"), label.Value<string>("print_type"), host.Logistics.PostAccountId));
            // ", handed over" keeps its leading comma because "not handed over" also contains
            // "handed over". The comma shows Submit also handed the order over to the server.
            foreach (string text in new[] { order.Epcode, "张三", "1 Main St", "US", order.Channel.Name, "Shirt", "SKU-2", label.Value<string>("format_name"), ", handed over" })
                Assert.Contains(text, page);
        }

        [Fact]
        public void Submit_SendsNoOrderWithoutChannel_AndShowsTheServersRefusal()
        {
            SaveAccount();
            var host = BRADARIOOrderTests.HostOrder(NewNumber());
            var order = new BRADARIOOrder(host);

            order.Submit();
            // With no channel, Submit sets ErrorMessage to Resources.InvoiceChannel and leaves the
            // order unsubmitted.
            Assert.Equal(Resources.InvoiceChannel, order.ErrorMessage);
            Assert.False(order.IsSubmitted);

            // Not sent: the number is still free on the server.
            order.Channel = BRADARIOChannel.GetChannels().First();
            order.Submit();
            Assert.True(order.IsSubmitted);

            // A second BRADARIOOrder built from the same host order reuses host.Number. The
            // server's refusal becomes ErrorMessage, and Order_ID stays null.
            var again = new BRADARIOOrder(host) { Channel = order.Channel };
            again.Submit();
            Assert.Equal("order_customerinvoicecode " + host.Number + " is already used", again.ErrorMessage);
            Assert.False(again.IsSubmitted);
            Assert.Null(again.Order_ID);
        }
    }
}
