/// <summary>
/// The fields that only the BgType 3 receipt draws: the ID card number and the two comment lines.
/// </summary>
public partial class BillItem
{
    public string IdCard { get; set; }

    public string Comment1 { get; set; }

    public string Comment2 { get; set; }
}
