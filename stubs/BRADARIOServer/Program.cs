// Stand-in for the BRADARIO logistics server, which can't be had here: it answers the endpoints the plug-in calls
// (shared/bradario-api.md) on 127.0.0.1, the API on port 8082 and the label page on port 80.
// Accounts, channels and label formats come from data.json beside it; created orders are kept in memory.
// Helper sends every parameter in the query string, percent-encoded as UTF-8, which the server decodes as a standard one does.
using System.Collections.Specialized;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
JsonArray accounts = data["accounts"].AsArray(), channels = data["channels"].AsArray(), labelTypes = data["labelTypes"].AsArray();
var orders = new List<JsonObject>();

var app = WebApplication.Create(args);
app.Urls.Add("http://127.0.0.1:8082");
app.Urls.Add("http://127.0.0.1:80");

NameValueCollection Query(HttpContext context)
{
    var query = new NameValueCollection();
    foreach (var pair in context.Request.Query)
        query.Add(pair.Key, pair.Value);
    return query;
}
string Text(JsonNode node, string name) => node?[name]?.ToString();
IResult Reply(JsonNode reply) => Results.Text(reply.ToJsonString(), "application/json; charset=utf-8");
IResult Refuse(string message) => Reply(new JsonObject { ["ack"] = "false", ["message"] = message });

app.Map("/selectAuth.htm", (HttpContext context) =>
{
    var query = Query(context);
    var account = accounts.FirstOrDefault(p => Text(p, "username") == query["username"] && Text(p, "password") == query["password"]);
    if (account == null)
        return Refuse("wrong username or password");
    return Reply(new JsonObject { ["ack"] = "true", ["customer_id"] = Text(account, "customer_id"), ["customer_userid"] = Text(account, "customer_userid") });
});

app.Map("/getProductList.htm", () => Reply(channels));

app.Map("/selectLabelType.htm", () => Reply(labelTypes));

app.Map("/createOrderApi.htm", (HttpContext context) =>
{
    JsonObject order;
    try
    {
        order = JsonNode.Parse(Query(context)["param"] ?? "").AsObject();
    }
    catch (Exception)
    {
        return Refuse("param is not an order in JSON");
    }
    if (!accounts.Any(p => Text(p, "customer_id") == Text(order, "customer_id") && Text(p, "customer_userid") == Text(order, "customer_userid")))
        return Refuse("unknown customer_id or customer_userid");
    var missing = new[] { "order_customerinvoicecode", "product_id", "consignee_name", "consignee_address", "country" }
        .FirstOrDefault(p => string.IsNullOrWhiteSpace(Text(order, p)));
    if (missing != null)
        return Refuse(missing + " is required");
    if (Text(order, "country").Length != 2)
        return Refuse("country must be a two-letter code");
    if (!channels.Any(p => Text(p, "product_id") == Text(order, "product_id")))
        return Refuse("unknown product_id " + Text(order, "product_id"));
    if (order["orderInvoiceParam"] is not JsonArray { Count: > 0 })
        return Refuse("orderInvoiceParam needs at least one invoice line");
    lock (orders)
    {
        if (orders.Any(p => Text(p, "customer_id") == Text(order, "customer_id") && Text(p, "order_customerinvoicecode") == Text(order, "order_customerinvoicecode")))
            return Refuse("order_customerinvoicecode " + Text(order, "order_customerinvoicecode") + " is already used");
        int number = 100001 + orders.Count;
        order["order_id"] = number.ToString();
        order["tracking_number"] = $"BR{number:D9}CN";
        order["reference_number"] = $"REF{number}";
        order["handed_over"] = false;
        orders.Add(order);
        return Reply(new JsonObject { ["ack"] = "true", ["order_id"] = Text(order, "order_id"), ["tracking_number"] = Text(order, "tracking_number"), ["reference_number"] = Text(order, "reference_number"), ["message"] = "" });
    }
});

app.Map("/postOrderApi.htm", (HttpContext context) =>
{
    var query = Query(context);
    lock (orders)
    {
        var order = orders.FirstOrDefault(p => Text(p, "customer_id") == query["customer_id"] && Text(p, "order_customerinvoicecode") == query["order_customerinvoicecode"]);
        if (order == null)
            return Refuse("no order " + query["order_customerinvoicecode"] + " of this customer");
        order["handed_over"] = true;
        return Reply(new JsonObject { ["ack"] = "true" });
    }
});

// The labels of the given orders, as a page in place of the real PDF.
app.Map("/order/FastRpt/PDF_NEW.aspx", (HttpContext context) =>
{
    var query = Query(context);
    var format = query["Format"];
    var label = labelTypes.FirstOrDefault(p => Text(p, "format_path") == format);
    if (format != null && label == null)
        return Results.Text("unknown Format " + format, statusCode: 400);
    var ids = (query["order_id"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
    if (ids.Length == 0)
        return Results.Text("order_id is required", statusCode: 400);
    var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Labels</title></head><body>");
    foreach (var id in ids)
    {
        JsonObject order;
        lock (orders)
            order = orders.FirstOrDefault(p => Text(p, "order_id") == id);
        if (order == null)
            return Results.Text("unknown order_id " + id, statusCode: 404);
        string Field(string name) => HttpUtility.HtmlEncode(Text(order, name));
        html.Append($"<section style=\"border:1px solid;margin:8px;padding:8px\"><h2>{Field("tracking_number")}</h2>")
            .Append($"<p>{HttpUtility.HtmlEncode(Text(channels.First(p => Text(p, "product_id") == Text(order, "product_id")), "product_shortname"))}, ")
            .Append($"format: {HttpUtility.HtmlEncode(Text(label, "format_name") ?? "default")}, print type {HttpUtility.HtmlEncode(query["PrintType"])}, ")
            .Append(Text(order, "handed_over") == "true" ? "handed over" : "not handed over").Append("</p>")
            .Append($"<p>{Field("consignee_name")}<br>{Field("consignee_address")}<br>{Field("consignee_city")} {Field("consignee_state")} {Field("consignee_postcode")}<br>{Field("country")}</p><table>");
        foreach (var line in order["orderInvoiceParam"].AsArray())
            html.Append($"<tr><td>{HttpUtility.HtmlEncode(Text(line, "invoice_title"))}</td><td>{Text(line, "invoice_pcs")}</td><td>{Text(line, "invoice_amount")}</td><td>{Text(line, "invoice_weight")}</td><td>{HttpUtility.HtmlEncode(Text(line, "sku"))}</td></tr>");
        html.Append("</table></section>");
    }
    return Results.Content(html.Append("</body></html>").ToString(), "text/html; charset=utf-8");
});

app.Run();
