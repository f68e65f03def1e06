using Newtonsoft.Json.Linq;

/// <summary>
/// A JSON answer whose top-level values are read by key.
/// </summary>
public class CommonJsonModel
{
    private readonly JObject json;

    public CommonJsonModel(string rawjson)
    {
        json = JObject.Parse(rawjson);
    }

    public string GetValue(string key)
    {
        JToken value = json[key];
        return value == null ? null : value.ToString();
    }
}
