/// <summary>
/// 钉钉企业应用的凭证, from the settings ECorpId and ECorpSecret.
/// </summary>
public class DingConfig
{
    public static string ECorpId
    {
        get { return ConfigHelper.GetValue("ECorpId"); }
    }

    public static string ECorpSecret
    {
        get { return ConfigHelper.GetValue("ECorpSecret"); }
    }
}
