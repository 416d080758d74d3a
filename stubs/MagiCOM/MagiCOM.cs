// Stand-in for the building-services host plug-in's COM object (see README). It keeps in memory
// what it is given: the attributes of parts and of the project (handle "") by path, the parts
// it is asked to create (each an entity of the active drawing of the CAD host stand-in, whose
// request's XML becomes the part's attributes), binary variables, and the product data and duct
// series added to the project; and it answers from them. Paths are compared
// without case. A test or the example sets the version, whether the plug-in is loaded and the
// handles the next part selections answer with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

public class MagiCOM
{
    private static readonly Dictionary<string, Dictionary<string, string>> parts = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<int, byte[]> binVariables = new Dictionary<int, byte[]>();
    private static string lastCall = string.Empty;
    private static string lastError = string.Empty;

    /// <summary>
    /// The host plug-in's version, yyyymm00.
    /// </summary>
    public static int Version { get; set; } = 20200800;

    public static bool Loaded { get; set; } = true;

    /// <summary>
    /// What the next SelectPart calls answer: space-separated handles, one entry a call.
    /// </summary>
    public static Queue<string> Selections { get; } = new Queue<string>();

    /// <summary>
    /// Every request sent as XML, with the name of the call.
    /// </summary>
    public static List<KeyValuePair<string, string>> Requests { get; } = new List<KeyValuePair<string, string>>();

    /// <summary>
    /// Forgets every part, attribute, variable and request.
    /// </summary>
    public static void Reset()
    {
        parts.Clear();
        binVariables.Clear();
        Selections.Clear();
        Requests.Clear();
    }

    public bool McComInstanceCreated => true;

    public bool TrackCalls { get; set; }

    public bool LogErrors { get; set; }

    public bool LogEverything { get; set; }

    public string GetLastCallString() => lastCall;

    public string GetLastError() => lastError;

    public int GetVersion() => Version;

    public bool IsLoaded() => Loaded;

    private static Dictionary<string, string> Part(string handle)
    {
        if (!parts.TryGetValue(handle ?? string.Empty, out var attributes))
            parts[handle ?? string.Empty] = attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        return attributes;
    }

    private static int Fail(string error)
    {
        lastError = error;
        return 1;
    }

    /// <summary>
    /// Reads an attribute; count(path) counts the indexed entries stored under path.
    /// </summary>
    public int GetPartAtt(string handle, string path, out string value)
    {
        lastCall = "GetPartAtt(" + handle + ", " + path + ")";
        value = null;
        if (!parts.TryGetValue(handle ?? string.Empty, out var attributes))
            return Fail("No part " + handle);
        Match count = Regex.Match(path, @"^count\((.*)\)$", RegexOptions.IgnoreCase);
        if (count.Success)
        {
            string prefix = count.Groups[1].Value + "[";
            value = attributes.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(k => k.Substring(prefix.Length, k.IndexOf(']', prefix.Length) - prefix.Length)).Distinct().Count()
                .ToString(CultureInfo.InvariantCulture);
            return 0;
        }
        return attributes.TryGetValue(path, out value) ? 0 : Fail("No attribute " + path);
    }

    public int SetPartAtt(string handle, string path, string value)
    {
        lastCall = "SetPartAtt(" + handle + ", " + path + ", " + value + ")";
        Part(handle)[path] = value;
        return 0;
    }

    public int SetPartAttPoint(string handle, string path, double x, double y, double z)
    {
        return SetPartAtt(handle, path, string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", x, y, z));
    }

    public int SetBinVariableSize(int variable, int size)
    {
        binVariables[variable] = new byte[size];
        return 0;
    }

    /// <summary>
    /// Writes bytes given as hexadecimal text into the variable from offset on.
    /// </summary>
    public int SetBinVariableData(int variable, int offset, string hex)
    {
        if (!binVariables.TryGetValue(variable, out byte[] data) || offset + hex.Length / 2 > data.Length)
            return Fail("Binary variable " + variable + " is too small");
        for (int i = 0; i < hex.Length / 2; i++)
            data[offset + i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return 0;
    }

    public int FreeBinVariable(int variable)
    {
        return binVariables.Remove(variable) ? 0 : Fail("No binary variable " + variable);
    }

    /// <summary>
    /// The bytes of a binary variable, or null.
    /// </summary>
    public static byte[] BinVariable(int variable) => binVariables.TryGetValue(variable, out byte[] data) ? data : null;

    /// <summary>
    /// Creates a part, an entity of the active drawing with that entity's handle, from the
    /// request: its elements below the root become its attributes
    /// (CreatePart/Part/Type/Define as /part/type/define; repeated elements get indexes).
    /// </summary>
    public int CreatePart(string xml, out string handle)
    {
        return Create("CreatePart", xml, out handle);
    }

    public int CreateConnectionStub(string xml, out string handle)
    {
        return Create("CreateConnectionStub", xml, out handle);
    }

    private int Create(string call, string xml, out string handle)
    {
        lastCall = call;
        Requests.Add(new KeyValuePair<string, string>(call, xml));
        handle = null;
        Document doc = Application.DocumentManager.MdiActiveDocument;
        if (doc == null)
            return Fail("No drawing is open");
        using (Transaction tr = doc.TransactionManager.StartTransaction())
        {
            var blocks = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead);
            var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            var part = new Solid3d();
            model.AppendEntity(part);
            tr.AddNewlyCreatedDBObject(part, true);
            tr.Commit();
            handle = part.Handle.ToString();
        }
        var attributes = Part(handle);
        foreach (XElement element in XElement.Parse(xml).Elements())
            Flatten(element, "/" + element.Name.LocalName, attributes);
        // Connections of a stub answer as the part's connections.
        foreach (var pair in attributes.Where(a => a.Key.StartsWith("/connections/connection", StringComparison.OrdinalIgnoreCase)).ToList())
            attributes["/part/connection" + pair.Key.Substring("/connections/connection".Length)] = pair.Value;
        return 0;
    }

    private static void Flatten(XElement element, string path, Dictionary<string, string> attributes)
    {
        if (!element.HasElements)
        {
            attributes[path] = element.Value.Trim();
            return;
        }
        foreach (var group in element.Elements().GroupBy(e => e.Name.LocalName))
        {
            int i = 0;
            foreach (XElement child in group)
            {
                string childPath = path + "/" + group.Key + (group.Count() > 1 || group.Key.Equals("Connection", StringComparison.OrdinalIgnoreCase) ? "[" + i++ + "]" : string.Empty);
                Flatten(child, childPath, attributes);
            }
        }
    }

    public int MovePart(string xml)
    {
        lastCall = "MovePart";
        Requests.Add(new KeyValuePair<string, string>("MovePart", xml));
        return 0;
    }

    /// <summary>
    /// Erases the parts the request lists (its PartList, space-separated) and their entities in
    /// the active drawing; a handle that names no entity there is an error.
    /// </summary>
    public int ErasePart(string xml)
    {
        lastCall = "ErasePart";
        Requests.Add(new KeyValuePair<string, string>("ErasePart", xml));
        Document doc = Application.DocumentManager.MdiActiveDocument;
        if (doc == null)
            return Fail("No drawing is open");
        using (Transaction tr = doc.TransactionManager.StartTransaction())
        {
            foreach (string handle in XElement.Parse(xml).Descendants().Where(e => !e.HasElements).SelectMany(e => e.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)))
            {
                parts.Remove(handle);
                try
                {
                    tr.GetObject(doc.Database.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0), OpenMode.ForWrite).Erase();
                }
                catch (Exception e)
                {
                    return Fail("Part " + handle + " is not in the drawing: " + e.Message);
                }
            }
            tr.Commit();
        }
        return 0;
    }

    public int SelectPart(string xml, out string list)
    {
        lastCall = "SelectPart";
        Requests.Add(new KeyValuePair<string, string>("SelectPart", xml));
        list = Selections.Count > 0 ? Selections.Dequeue() : string.Empty;
        return 0;
    }

    /// <summary>
    /// Does what a product-data request asks: Add with a QPDClass and a Productfamilykey records
    /// the family, its user code and the size given (Productkey) under
    /// /project/qpdclass[class]/part[i]; Add with a Serie adds that series (ID) to the project's
    /// duct series for a duct class (its name starts with d) and to its pipe series otherwise;
    /// AddDuctSerieSize adds the Size (its Name) to the duct series of that ID. Any other request,
    /// or one naming no such series, answers -1.
    /// </summary>
    public int ManageProductData(string xml)
    {
        lastCall = "ManageProductData";
        Requests.Add(new KeyValuePair<string, string>("ManageProductData", xml));
        XElement request = XElement.Parse(xml);
        string function = (string)request.Element("Function")?.Element("Name");
        string className = (string)request.Element("QPDClass")?.Element("Name");
        string family = (string)request.Element("Productfamilykey");
        string serie = (string)request.Element("Serie")?.Element("ID");
        var project = Part(string.Empty);
        if (function == "Add" && !string.IsNullOrEmpty(className) && !string.IsNullOrEmpty(family))
        {
            string partPath = Entry(project, "/project/qpdclass[" + className + "]/part", "productkey", family, StringComparison.OrdinalIgnoreCase);
            project[partPath + "/usercode"] = (string)request.Element("Usercode") ?? string.Empty;
            string size = (string)request.Element("Productkey");
            if (!string.IsNullOrEmpty(size))
                Entry(project, partPath + "/size", "productkey", size, StringComparison.Ordinal);
            return 0;
        }
        if (function == "Add" && !string.IsNullOrEmpty(className) && !string.IsNullOrEmpty(serie))
        {
            Entry(project, className.StartsWith("d") ? "/project/ductwork/ductserie" : "/project/piping/pipeserie", "ID", serie, StringComparison.Ordinal);
            return 0;
        }
        string sizeName = (string)request.Element("Serie")?.Element("Size")?.Element("Name");
        if (function == "AddDuctSerieSize" && !string.IsNullOrEmpty(sizeName))
        {
            string seriePath = Find(project, "/project/ductwork/ductserie", "ID", serie, StringComparison.Ordinal);
            if (!project.ContainsKey(seriePath + "/ID"))
                return -Fail("No duct series " + serie);
            Entry(project, seriePath + "/size", "name", sizeName, StringComparison.Ordinal);
            return 0;
        }
        return -Fail("Unknown product data request " + function);
    }

    /// <summary>
    /// The path of the entry listPath[i] whose key holds value, or of the next free entry when
    /// none does.
    /// </summary>
    private static string Find(Dictionary<string, string> project, string listPath, string key, string value, StringComparison comparison)
    {
        int index = 0;
        while (project.TryGetValue(listPath + "[" + index + "]/" + key, out string known) && !string.Equals(known, value, comparison))
            index++;
        return listPath + "[" + index + "]";
    }

    /// <summary>
    /// The path of the entry listPath[i] whose key holds value; a new entry when none does.
    /// </summary>
    private static string Entry(Dictionary<string, string> project, string listPath, string key, string value, StringComparison comparison)
    {
        string path = Find(project, listPath, key, value, comparison);
        project[path + "/" + key] = value;
        return path;
    }
}
