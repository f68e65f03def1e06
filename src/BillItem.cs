/*
 * Holds one bill's header fields and its name-amount line items; Total is set separately and is
 * never computed from Items here.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class BillItem
{
    public DateTime Date { get; set; }
    public string BillNo { get; set; }
    public string Tip { get; set; }
    public List<Tuple<string, decimal>> Items { get; set; }
    public decimal Total { get; set; }
    public string School { get; set; }
    public string Oper1 { get; set; }
    public string Oper2 { get; set; }
    public int Num { get; set; }

    public BillItem()
    {
        // Starts Items empty so lines can be added without a null check.
        Items = new List<Tuple<string, decimal>>();
    }
}
