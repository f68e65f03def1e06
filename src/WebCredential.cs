using System;

/// <summary>
/// 网页授权凭证: the WeChat OAuth token answer that Phone/Default reads the visitor's openid from.
/// </summary>
public class WebCredential
{
    public string openid { get; set; }
    public int expires_in { get; set; }
    public string refresh_token { get; set; }
    public DateTime add_time { get; set; }
    public ReturnCode error { get; set; }
}
