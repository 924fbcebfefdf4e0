// Stand-in for the UT back-end service, which cannot be had here: a small ASP.NET Core app that keeps the
// records of data.json in memory, per model, and serves the routes that the TELVILIO API client calls.
// Every answer is computed from those records. Start: dotnet run --project stubs/UtService -- --urls http://127.0.0.1:5080
using System.Collections;
using System.Linq.Dynamic.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TELVILIO.DATA;
using TELVILIO.DATA.Common;
using TELVILIO.ServiceCommon;
using UT.Models;

Dictionary<string, IList> records = new Dictionary<string, IList>();
foreach (JProperty model in JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).Properties())
{
    Type type = typeof(utuser).Assembly.GetType("UT.Models." + model.Name);
    records[model.Name] = (IList)model.Value.ToObject(typeof(List<>).MakeGenericType(type));
}
object gate = new object();

WebApplication app = WebApplication.CreateBuilder(args).Build();
app.Map("api/{model}/{**path}", async (HttpContext context, string model, string path) =>
{
    string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
    lock (gate)
    {
        return Handle(context, model, (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries), body);
    }
});
app.Run();

IResult Handle(HttpContext context, string model, string[] path, string body)
{
    HttpRequest request = context.Request;
    bool v2 = request.Headers["api-version"] == "2";
    string route = path.Length > 0 ? path[0] : "";
    if (!records.ContainsKey(model))
        return Results.NotFound();

    IList list = records[model];
    Type type = list.GetType().GetGenericArguments()[0];
    string keyName = ((IStaticModalBase)Activator.CreateInstance(type)).PrimaryKey;

    if (model == "utuser" && route == "login")
    {
        Dtoutuser login = JsonConvert.DeserializeObject<DataTransferObject<DtoLogin>>(body).Data.User;
        utuser user = records["utuser"].Cast<utuser>().FirstOrDefault(o => o.username == login.username && o.password == login.password);
        if (user == null)
            return Failed("Invalid username or password.");

        utsessionhdr newSession = new utsessionhdr() { sessionid = records["utsessionhdr"].Count + 1, userid = user.userid, token = Guid.NewGuid().ToString("N") };
        records["utsessionhdr"].Add(newSession);
        return Envelope(new DtoLogin() { User = new Dtoutuser() { username = user.username }, Session = newSession }, 0, 0);
    }

    utsessionhdr session = records["utsessionhdr"].Cast<utsessionhdr>().FirstOrDefault(o => o.token == request.Headers["token"]);
    if (session == null)
        return v2 ? Failed("Invalid token.") : Results.Unauthorized();

    if (request.Method == "POST" || request.Method == "PUT")
        return Save(JObject.Parse(body));

    if (model == "utsessionhdr" && route == "claim")
        return Json(session);
    if (model == "utuser" && route == "loggedin")
        return Envelope(records["utuser"].Cast<utuser>().FirstOrDefault(o => o.userid == session.userid), 0, 0);
    if (model == "utinstance" && route == "claim")
    {
        utinstance instance = list.Cast<utinstance>().FirstOrDefault(o => o.instanceid.ToString() == path[2]);
        if (instance != null && instance.appcode != path[1])
            return Failed(string.Format("Instance {0} is not of application {1}.", path[2], path[1]));
        return Envelope(instance, 0, 0);
    }
    if (model == "utmenu" && route == "Menus")
        return Json(list.Cast<utmenu>().Where(o => o.appcode == request.Query["appCode"]).ToList());
    if (route.StartsWith("By"))
        return Single(list.Cast<object>().FirstOrDefault(o => type.GetProperty(route.Substring(2).ToLower()).GetValue(o).ToString() == path[1]), list.Cast<object>().ToList());

    List<object> set = Filtered(list, request.Headers["attributes"]).OrderBy(keyName).Cast<object>().ToList();
    long lastKey = request.Query["lastkeyvalue"].ToString() == "" ? 0 : long.Parse(request.Query["lastkeyvalue"]);
    switch (route)
    {
        case "":
        case "All":
            Attributes(set.Count, 0);
            if (request.Query.ContainsKey("select"))
            {
                string[] fields = request.Query["select"].ToString().Split(',');
                return Json(set.Select(o => new JObject(JObject.FromObject(o).Properties().Where(p => fields.Contains(p.Name)))).ToList());
            }
            return Json(set);
        case "First":
            return Single(set.FirstOrDefault(), set);
        case "Last":
            return Single(set.LastOrDefault(), set);
        case "Next":
            return Single(set.FirstOrDefault(o => Key(o) > lastKey), set);
        case "Previous":
            return Single(set.LastOrDefault(o => lastKey == 0 || Key(o) < lastKey), set);
        default:
            return Single(list.Cast<object>().FirstOrDefault(o => Key(o).ToString() == route), set);
    }

    IResult Single(object record, List<object> of)
    {
        int position = of.IndexOf(record) + 1;
        if (v2)
            return Envelope(record, of.Count, position);
        if (record == null)
            return Results.NotFound();
        Attributes(of.Count, position);
        return Json(record);
    }

    IResult Save(JObject dto)
    {
        object record = dto["Data"].ToObject(type);
        int index = list.Cast<object>().ToList().FindIndex(o => Key(o) == Key(record));
        if (dto["Mode"].ToObject<TranMode>() == TranMode.Add)
        {
            if (Key(record) == 0)
                type.GetProperty(keyName).SetValue(record, list.Count == 0 ? 1 : (int)list.Cast<object>().Max(o => Key(o)) + 1);
            list.Add(record);
        }
        else if (index < 0)
            return Failed(string.Format("{0} {1} does not exist.", model, Key(record)));
        else
            list[index] = record;
        return Envelope(record, list.Count, list.IndexOf(record) + 1);
    }

    IResult Envelope(object data, long count, long position)
    {
        return Json(new DataTransferObject<object, object>(data) { IsSuccess = true, RecordCount = count, RecordPosition = position, ServerDateTime = DateTime.Now, NumberField = keyName });
    }

    IResult Failed(string error)
    {
        return Json(new DataTransferObject<object, object>() { Errors = new List<string>() { error } });
    }

    void Attributes(long count, long position)
    {
        context.Response.Headers["attributes"] = JsonConvert.SerializeObject(new ResponseHeader() { RecordCount = count, RecordPosition = position, ServerDateTime = DateTime.Now, NumberField = keyName });
    }
}

IQueryable Filtered(IList list, string attributes)
{
    IQueryable query = list.AsQueryable();
    RequestHeader header = string.IsNullOrEmpty(attributes) ? new RequestHeader() : JsonConvert.DeserializeObject<RequestHeader>(attributes);
    foreach (Dictionary<string, object[]> conditions in new[] { header.DefaultConditions, header.FilterConditions })
        foreach (KeyValuePair<string, object[]> condition in conditions ?? new Dictionary<string, object[]>())
            query = query.Where(condition.Key, condition.Value);
    return query;
}

long Key(object record)
{
    return Convert.ToInt64(((IStaticModalBase)record).PrimaryKeyValue);
}

IResult Json(object data)
{
    return Results.Text(JsonConvert.SerializeObject(data), "application/json");
}
