// Stand-in for the DXF library netDxf, which the package registry does not serve (see README).
// It reads an ASCII DXF file: the blocks and the model-space entities that ModelConverter uses
// (INSERT, LWPOLYLINE, POLYLINE, LINE, SPLINE, 3DFACE, CIRCLE), with the members it calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using netDxf.Blocks;
using netDxf.Entities;

namespace netDxf
{
    public struct Vector2
    {
        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct Vector3
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public static Vector3 Zero => new Vector3(0, 0, 0);

        public static Vector3 UnitZ => new Vector3(0, 0, 1);
    }

    public class DxfDocument
    {
        private readonly List<EntityObject> entities = new List<EntityObject>();

        public IEnumerable<Insert> Inserts => entities.OfType<Insert>();

        public IEnumerable<Face3d> Faces3d => entities.OfType<Face3d>();

        public IEnumerable<Line> Lines => entities.OfType<Line>();

        public IEnumerable<Spline> Splines => entities.OfType<Spline>();

        public IEnumerable<Circle> Circles => entities.OfType<Circle>();

        /// <summary>
        /// Reads an ASCII DXF file; null when the file cannot be read or is not DXF.
        /// </summary>
        public static DxfDocument Load(string file)
        {
            try
            {
                // Only ASCII DXF is read: a binary DXF file starts with a line that int.Parse
                // rejects, so it gives null here, whereas netDxf also reads binary DXF.
                return Read(File.ReadAllLines(file));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is FormatException)
            {
                return null;
            }
        }

        private static DxfDocument Read(string[] lines)
        {
            var pairs = new List<DxfPair>();
            for (int i = 0; i + 1 < lines.Length; i += 2)
                pairs.Add(new DxfPair(int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture), lines[i + 1].Trim()));
            if (!pairs.Any(p => p.Code == 0 && p.Value == "SECTION"))
                return null;

            var document = new DxfDocument();
            var blocks = new Dictionary<string, Block>(StringComparer.OrdinalIgnoreCase);
            var inserts = new List<Insert>();
            string section = null;
            Block block = null;
            for (int i = 0; i < pairs.Count;)
            {
                DxfPair pair = pairs[i];
                if (pair.Code != 0)
                {
                    if (pair.Code == 2 && section == string.Empty)
                        section = pair.Value;
                    i++;
                    continue;
                }
                switch (pair.Value)
                {
                    case "SECTION":
                        section = string.Empty;
                        i++;
                        continue;
                    case "ENDSEC":
                        section = null;
                        i++;
                        continue;
                    case "BLOCK":
                        List<DxfPair> header = Group(pairs, ref i);
                        block = new Block(header.FirstOrDefault(p => p.Code == 2)?.Value ?? string.Empty);
                        blocks[block.Name] = block;
                        continue;
                    case "ENDBLK":
                        block = null;
                        Group(pairs, ref i);
                        continue;
                }
                EntityObject entity = ReadEntity(pairs, ref i);
                if (entity == null || (section != "ENTITIES" && block == null))
                    continue;
                if (entity is Insert insert)
                    inserts.Add(insert);
                if (block != null)
                    block.Add(entity);
                else
                    document.entities.Add(entity);
            }
            foreach (Insert insert in inserts)
                insert.Block = blocks.TryGetValue(insert.BlockName, out Block b) ? b : null;
            return document;
        }

        /// <summary>
        /// The pairs from the 0 code at i up to the next 0 code; i moves past them.
        /// </summary>
        private static List<DxfPair> Group(List<DxfPair> pairs, ref int i)
        {
            int start = i++;
            while (i < pairs.Count && pairs[i].Code != 0)
                i++;
            return pairs.GetRange(start, i - start);
        }

        private static EntityObject ReadEntity(List<DxfPair> pairs, ref int i)
        {
            string type = pairs[i].Value;
            List<DxfPair> data = Group(pairs, ref i);
            switch (type)
            {
                case "INSERT":
                    // Only the block name, insertion point and normal are read; the rotation (code
                    // 50) and scale factors (codes 41 to 43) are ignored, whereas netDxf's Insert
                    // carries them.
                    return new Insert
                    {
                        BlockName = data.FirstOrDefault(p => p.Code == 2)?.Value ?? string.Empty,
                        Position = DxfPair.Point(data, 10),
                        Normal = DxfPair.Point(data, 210, Vector3.UnitZ),
                    };
                case "LWPOLYLINE":
                    var lw = new LwPolyline();
                    // Bulges (code 42), widths and the closed flag (code 70) are not read, so each
                    // vertex keeps only its position, whereas netDxf's LwPolyline keeps them.
                    for (int k = 0; k < data.Count; k++)
                        if (data[k].Code == 10)
                            lw.Vertexes.Add(new LwPolylineVertex(new Vector2(data[k].Number, DxfPair.Next(data, k, 20))));
                    return lw;
                case "POLYLINE":
                    // The polyline flags (code 70) are not read, so a polyface mesh becomes a
                    // plain vertex list here, whereas netDxf reads it as a PolyfaceMesh.
                    var polyline = new Polyline();
                    while (i < pairs.Count && pairs[i].Value == "VERTEX")
                        polyline.Vertexes.Add(new PolylineVertex(DxfPair.Point(Group(pairs, ref i), 10)));
                    if (i < pairs.Count && pairs[i].Value == "SEQEND")
                        Group(pairs, ref i);
                    return polyline;
                case "LINE":
                    return new Line(DxfPair.Point(data, 10), DxfPair.Point(data, 11));
                case "SPLINE":
                    return new Spline(
                        DxfPair.Points(data, 10),
                        DxfPair.Points(data, 11),
                        data.Where(p => p.Code == 40).Select(p => p.Number).ToList(),
                        (int)(data.FirstOrDefault(p => p.Code == 71)?.Number ?? 3));
                case "3DFACE":
                    return new Face3d
                    {
                        FirstVertex = DxfPair.Point(data, 10),
                        SecondVertex = DxfPair.Point(data, 11),
                        ThirdVertex = DxfPair.Point(data, 12),
                        FourthVertex = DxfPair.Point(data, 13, DxfPair.Point(data, 12)),
                    };
                case "CIRCLE":
                    return new Circle
                    {
                        Center = DxfPair.Point(data, 10),
                        Radius = data.FirstOrDefault(p => p.Code == 40)?.Number ?? 0,
                        Normal = DxfPair.Point(data, 210, Vector3.UnitZ),
                    };
                // Any other entity type, such as ARC, ELLIPSE or TEXT, gives null and is dropped,
                // whereas netDxf reads those as well.
                default:
                    return null;
            }
        }
    }

    internal sealed class DxfPair
    {
        public DxfPair(int code, string value)
        {
            Code = code;
            Value = value;
        }

        public int Code { get; }

        public string Value { get; }

        public double Number => double.Parse(Value, NumberStyles.Float, CultureInfo.InvariantCulture);

        /// <summary>
        /// The value of the first pair with the given code after index k, or 0.
        /// </summary>
        public static double Next(List<DxfPair> data, int k, int code)
        {
            for (int j = k + 1; j < data.Count && data[j].Code != data[k].Code; j++)
                if (data[j].Code == code)
                    return data[j].Number;
            return 0;
        }

        /// <summary>
        /// The point whose x has group code code (y and z follow as code + 10 and + 20).
        /// </summary>
        public static Vector3 Point(List<DxfPair> data, int code, Vector3 missing = default(Vector3))
        {
            int k = data.FindIndex(p => p.Code == code);
            return k < 0 ? missing : new Vector3(data[k].Number, Next(data, k, code + 10), Next(data, k, code + 20));
        }

        public static List<Vector3> Points(List<DxfPair> data, int code)
        {
            var points = new List<Vector3>();
            for (int k = 0; k < data.Count; k++)
                if (data[k].Code == code)
                    points.Add(new Vector3(data[k].Number, Next(data, k, code + 10), Next(data, k, code + 20)));
            return points;
        }
    }
}

namespace netDxf.Blocks
{
    public class Block
    {
        private readonly List<EntityObject> entities = new List<EntityObject>();

        public Block(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IEnumerable<EntityObject> Entities => entities;

        internal void Add(EntityObject entity) => entities.Add(entity);
    }
}

namespace netDxf.Entities
{
    public abstract class EntityObject
    {
    }

    public class Insert : EntityObject
    {
        internal string BlockName { get; set; }

        public Block Block { get; internal set; }

        public Vector3 Position { get; set; }

        public Vector3 Normal { get; set; }
    }

    public class LwPolylineVertex
    {
        public LwPolylineVertex(Vector2 position)
        {
            Position = position;
        }

        public Vector2 Position { get; set; }
    }

    public class LwPolyline : EntityObject
    {
        public List<LwPolylineVertex> Vertexes { get; } = new List<LwPolylineVertex>();
    }

    public class PolylineVertex
    {
        public PolylineVertex(Vector3 position)
        {
            Position = position;
        }

        public Vector3 Position { get; set; }
    }

    public class Polyline : EntityObject
    {
        public List<PolylineVertex> Vertexes { get; } = new List<PolylineVertex>();
    }

    public class Line : EntityObject
    {
        public Line(Vector3 startPoint, Vector3 endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Vector3 StartPoint { get; set; }

        public Vector3 EndPoint { get; set; }
    }

    public class Face3d : EntityObject
    {
        public Vector3 FirstVertex { get; set; }

        public Vector3 SecondVertex { get; set; }

        public Vector3 ThirdVertex { get; set; }

        public Vector3 FourthVertex { get; set; }
    }

    public class Circle : EntityObject
    {
        public Vector3 Center { get; set; }

        public Vector3 Normal { get; set; }

        public double Radius { get; set; }
    }

    public class Spline : EntityObject
    {
        private readonly List<Vector3> controlPoints;
        private readonly List<Vector3> fitPoints;
        private readonly List<double> knots;
        private readonly int degree;

        public Spline(List<Vector3> controlPoints, List<Vector3> fitPoints, List<double> knots, int degree)
        {
            this.controlPoints = controlPoints;
            this.fitPoints = fitPoints;
            this.knots = knots;
            this.degree = degree;
        }

        /// <summary>
        /// The spline as a polyline of precision points along it (the fit points when the spline
        /// has no control points).
        /// </summary>
        public Polyline ToPolyline(int precision)
        {
            var polyline = new Polyline();
            if (controlPoints.Count == 0)
            {
                fitPoints.ForEach(p => polyline.Vertexes.Add(new PolylineVertex(p)));
                return polyline;
            }
            int p = Math.Max(1, Math.Min(degree, controlPoints.Count - 1));
            // Control-point weights (code 41) are never read, so a rational spline is evaluated as
            // a plain B-spline, unlike netDxf, which applies the weights.
            List<double> u = knots.Count == controlPoints.Count + p + 1 ? knots : ClampedKnots(controlPoints.Count, p);
            int n = Math.Max(2, precision);
            for (int i = 0; i < n; i++)
            {
                double t = u[p] + (u[controlPoints.Count] - u[p]) * i / (n - 1);
                polyline.Vertexes.Add(new PolylineVertex(DeBoor(t, p, u)));
            }
            return polyline;
        }

        private static List<double> ClampedKnots(int count, int p)
        {
            var u = new List<double>();
            for (int i = 0; i < count + p + 1; i++)
                u.Add(Math.Min(Math.Max(i - p, 0), count - p));
            return u;
        }

        private Vector3 DeBoor(double t, int p, List<double> u)
        {
            int k = p;
            while (k < controlPoints.Count - 1 && t >= u[k + 1])
                k++;
            var d = new Vector3[p + 1];
            for (int j = 0; j <= p; j++)
                d[j] = controlPoints[j + k - p];
            for (int r = 1; r <= p; r++)
            {
                for (int j = p; j >= r; j--)
                {
                    double span = u[j + 1 + k - r] - u[j + k - p];
                    double a = span == 0 ? 0 : (t - u[j + k - p]) / span;
                    d[j] = new Vector3(
                        (1 - a) * d[j - 1].X + a * d[j].X,
                        (1 - a) * d[j - 1].Y + a * d[j].Y,
                        (1 - a) * d[j - 1].Z + a * d[j].Z);
                }
            }
            return d[p];
        }
    }
}
