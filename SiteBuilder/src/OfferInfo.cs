/*
 * Plain data holder for one supply-or-demand offer; the offer page fills one from each row of the
 * gateway's XML reply, and its fields carry no checks or defaults beyond the C# ones.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;


public class OfferInfo
{
    private int _oid;
    /// <summary>
    /// Oid
    /// </summary>
    public int Oid
    {
        get { return _oid; }
        set { _oid = value; }
    }
    private int _mid;
    /// <summary>
    /// Mid
    /// </summary>
    public int Mid
    {
        get { return _mid; }
        set { _mid = value; }
    }
    /// <summary>
    /// ParentId and Cid are kept as the raw element text, not parsed to numbers.
    /// </summary>
    private string _parentid;
    /// <summary>
    /// ParentId
    /// </summary>
    public string ParentId
    {
        get { return _parentid; }
        set { _parentid = value; }
    }
    private string _cid;
    /// <summary>
    /// Cid
    /// </summary>
    public string Cid
    {
        get { return _cid; }
        set { _cid = value; }
    }
    private int _otype;
    /// <summary>
    /// OType
    /// </summary>
    public int OType
    {
        get { return _otype; }
        set { _otype = value; }
    }
    private string _otitle;
    /// <summary>
    /// OTitle
    /// </summary>
    public string OTitle
    {
        get { return _otitle; }
        set { _otitle = value; }
    }
    private string _ocontent;
    /// <summary>
    /// OContent
    /// </summary>
    public string OContent
    {
        get { return _ocontent; }
        set { _ocontent = value; }
    }
    /// <summary>
    /// Holds text, not a date: the offer page stores a whole-day count such as "30" here, or "0"
    /// when the reply has no expiry.
    /// </summary>
    private string _otimeout;
    /// <summary>
    /// OTimeOut
    /// </summary>
    public string OTimeOut
    {
        get { return _otimeout; }
        set { _otimeout = value; }
    }
    /// <summary>
    /// Publish date; the offer page also uses it as the start point for the OTimeOut day count.
    /// </summary>
    private DateTime _cdate;
    /// <summary>
    /// CDate
    /// </summary>
    public DateTime CDate
    {
        get { return _cdate; }
        set { _cdate = value; }
    }
}
