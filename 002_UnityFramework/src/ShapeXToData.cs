/*
 * Holds one shape record per XML node, with its shape name, resource path and numeric id, and
 * collects these records in ShapeXToData, which starts loading the "shape" XML through its base
 * class. The collector also keeps a small attempt counter and a caller-supplied list of ids.
 */
using System.Collections.Generic;
using System.Xml;

public class Shapedata
{
    private int _id;
    // 模型名称
    private string _shape = "";
    // 资源路径
    private string _path = "";

    /// <summary>
    /// A null node, or a missing shape, path or id element, leaves that field at its default: "",
    /// "" or 0.
    /// </summary>
    public Shapedata(XmlNode vXml = null)
    {
        if (vXml == null) return;

        if (vXml.SelectSingleNode("shape") != null)
        {
            _shape = vXml.SelectSingleNode("shape").InnerText;
        }

        if (vXml.SelectSingleNode("path") != null)
        {
            _path = vXml.SelectSingleNode("path").InnerText;
        }
        if (vXml.SelectSingleNode("id") != null)
        {
            // If the id text does not parse, TryParse sets _id to 0.
            int.TryParse(vXml.SelectSingleNode("id").InnerText, out _id);
        }

    }


    public string Shape
    {
        get
        {
            return _shape;
        }
    }

    public int Id
    {
        get
        {
            return _id;
        }
    }

    public string Path
    {
        get
        {
            return _path;
        }
    }
}

public class ShapeXToData : UnityFramework.DataBasicXml
{

    List<Shapedata> _list;
    public List<Shapedata> List
    {
        get
        {
            return _list;
        }
    }


    public ShapeXToData() : base()
    {
        // _list is created before GetXmlFromPath, since DataToMyClass appends to it.
        _list = new List<Shapedata>();

        GetXmlFromPath("shape");
    }

    protected override void DataToMyClass(XmlNode childxml)
    {
        base.DataToMyClass(childxml);

        Shapedata t = new Shapedata(childxml);

        _list.Add(t);
    }

    /// <summary>
    /// _CNT is static and shared by all instances, while count is kept per instance.
    /// </summary>
    private static int _CNT = 3;
    private int count = 0;

    public void ResetCount()
    {
        count = 0;
    }
    /// <summary>
    /// Increments before comparing, so the first two calls after a reset return false and the third
    /// and later calls return true.
    /// </summary>
    public bool IsOverCount()
    {
        count += 1;
        if (count < _CNT)
        {
            return false;
        }

        return true;
    }

    #region

    List<int> _LastID;

    /// <summary>
    /// Stores the caller's list itself, so later changes to it show through LastID.
    /// </summary>
    public void SetList(List<int> LastID)
    {
        _LastID = LastID;
    }

    public List<int> LastID
    {
        get
        {
            return _LastID;
        }
    }

    #endregion
}
