// Stand-in for Revit's API (not Revit): the geometry and analysis-visualisation members that the
// add-in calls: box solids made by extrusion, their faces, and a field manager that keeps what it
// is given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public static readonly XYZ Zero = new XYZ(0, 0, 0), BasisX = new XYZ(1, 0, 0), BasisY = new XYZ(0, 1, 0), BasisZ = new XYZ(0, 0, 1);
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; } public double Y { get; } public double Z { get; }
        public XYZ Add(XYZ o) { return new XYZ(X + o.X, Y + o.Y, Z + o.Z); }
        public XYZ Multiply(double f) { return new XYZ(X * f, Y * f, Z * f); }
        public override string ToString() { return "(" + X + ", " + Y + ", " + Z + ")"; }
    }

    public class UV
    {
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; } public double V { get; }
    }

    public class BoundingBoxUV { public BoundingBoxUV(UV min, UV max) { Min = min; Max = max; } public UV Min { get; } public UV Max { get; } }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; } = Transform.Identity;
    }

    public class Transform
    {
        public static Transform Identity { get { return new Transform { Origin = XYZ.Zero }; } }
        public XYZ Origin { get; set; }
        /// <summary>
        /// This stub's transform is only a translation: OfPoint adds the origin and nothing else.
        /// Revit's Transform also carries BasisX, BasisY and BasisZ, and its OfPoint applies the
        /// rotation and scale they hold.
        /// </summary>
        public XYZ OfPoint(XYZ p) { return p.Add(Origin); }
        public static Transform CreateTranslation(XYZ v) { return new Transform { Origin = v }; }
    }

    public abstract class Curve
    {
        public abstract XYZ GetEndPoint(int index);
    }

    public class Line : Curve
    {
        private readonly XYZ start, end;
        private Line(XYZ s, XYZ e) { start = s; end = e; }
        public static Line CreateBound(XYZ s, XYZ e) { return new Line(s, e); }
        public override XYZ GetEndPoint(int index) { return index == 0 ? start : end; }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves;
        private CurveLoop(IEnumerable<Curve> c) { curves = c.ToList(); }
        public static CurveLoop Create(IList<Curve> curves)
        {
            for (int i = 0; i < curves.Count; i++)
            {
                XYZ a = curves[i].GetEndPoint(1), b = curves[(i + 1) % curves.Count].GetEndPoint(0);
                if (Math.Abs(a.X - b.X) + Math.Abs(a.Y - b.Y) + Math.Abs(a.Z - b.Z) > 1e-9) throw new ArgumentException("The curves do not form a closed loop.");
            }
            return new CurveLoop(curves);
        }
        public IEnumerator<Curve> GetEnumerator() { return curves.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A planar face given by its corner points.</summary>
    public class Face
    {
        public Face(IList<XYZ> points) { Points = points; }
        public IList<XYZ> Points { get; }
        public BoundingBoxUV GetBoundingBox()
        {
            XYZ o = Points[0], u = Points[1], v = Points[Points.Count - 1];
            return new BoundingBoxUV(new UV(0, 0), new UV(Distance(o, u), Distance(o, v)));
        }
        private static double Distance(XYZ a, XYZ b) { return Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2) + Math.Pow(a.Z - b.Z, 2)); }
    }

    public class FaceArray : List<Face> { public int Size { get { return Count; } } }

    public class Solid
    {
        public Solid(FaceArray faces) { Faces = faces; }
        public FaceArray Faces { get; }
    }

    public static class GeometryCreationUtilities
    {
        /// <summary>Extrudes each loop along the direction: two caps and one side face per curve.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> loops, XYZ direction, double distance)
        {
            FaceArray faces = new FaceArray();
            XYZ offset = direction.Multiply(distance);
            // Each loop here gets its own two caps and its own sides, so a second loop becomes a
            // separate prism. In Revit, loops that lie inside the outer loop of one extrusion are
            // cut through its caps as holes.
            foreach (CurveLoop loop in loops)
            {
                List<XYZ> bottom = loop.Select(c => c.GetEndPoint(0)).ToList();
                faces.Add(new Face(bottom));
                faces.Add(new Face(bottom.Select(p => p.Add(offset)).ToList()));
                foreach (Curve c in loop)
                    faces.Add(new Face(new List<XYZ> { c.GetEndPoint(0), c.GetEndPoint(1), c.GetEndPoint(1).Add(offset), c.GetEndPoint(0).Add(offset) }));
            }
            return new Solid(faces);
        }
    }

    public static class SolidUtils
    {
        public static Solid CreateTransformed(Solid s, Transform t)
        {
            FaceArray faces = new FaceArray();
            faces.AddRange(s.Faces.Select(f => new Face(f.Points.Select(t.OfPoint).ToList())));
            return new Solid(faces);
        }
    }
}

namespace Autodesk.Revit.DB.Analysis
{
    public class AnalysisResultSchema { public AnalysisResultSchema(string name, string description) { Name = name; Description = description; } public string Name { get; } public string Description { get; } }
    public class ValueAtPoint { public ValueAtPoint(IList<double> values) { Values = values.ToList(); } public IList<double> Values { get; } }
    public class FieldDomainPointsByUV { public FieldDomainPointsByUV(IList<UV> points) { Points = points.ToList(); } public IList<UV> Points { get; } }
    public class FieldValues { public FieldValues(IList<ValueAtPoint> values) { Values = values.ToList(); } public IList<ValueAtPoint> Values { get; } }

    /// <summary>Keeps the primitives and values it was given, per view.</summary>
    public class SpatialFieldManager
    {
        private readonly List<AnalysisResultSchema> results = new List<AnalysisResultSchema>();
        public Dictionary<int, Tuple<Face, FieldValues>> Primitives { get; } = new Dictionary<int, Tuple<Face, FieldValues>>();
        private int nextPrimitive;
        private SpatialFieldManager(int measurements) { NumberOfMeasurements = measurements; }
        public int NumberOfMeasurements { get; }
        public static SpatialFieldManager GetSpatialFieldManager(View view) { return view.fieldManager; }
        public static SpatialFieldManager CreateSpatialFieldManager(View view, int measurements)
        {
            if (view.fieldManager != null) throw new InvalidOperationException("The view already has a spatial field manager.");
            return view.fieldManager = new SpatialFieldManager(measurements);
        }
        public IList<int> GetRegisteredResults() { return Enumerable.Range(0, results.Count).ToList(); }
        public int RegisterResult(AnalysisResultSchema schema) { results.Add(schema); return results.Count - 1; }
        public int AddSpatialFieldPrimitive(Face face, Transform transform)
        {
            Primitives[nextPrimitive] = Tuple.Create(new Face(face.Points.Select(transform.OfPoint).ToList()), (FieldValues)null);
            return nextPrimitive++;
        }
        public void UpdateSpatialFieldPrimitive(int index, FieldDomainPointsByUV points, FieldValues values, int resultIndex)
        {
            if (!Primitives.ContainsKey(index)) throw new ArgumentException("No such primitive.");
            if (resultIndex < 0 || resultIndex >= results.Count) throw new ArgumentException("No such result schema.");
            if (points.Points.Count != values.Values.Count) throw new ArgumentException("Points and values differ in number.");
            Primitives[index] = Tuple.Create(Primitives[index].Item1, values);
        }
        public void Clear() { Primitives.Clear(); }
    }

    public class AnalysisDisplayColoredSurfaceSettings { public bool ShowContourLines { get; set; } public int Transparency { get; set; } }
    public class AnalysisDisplayColorSettings { public Color MaxColor { get; set; } }
    public class AnalysisDisplayLegendSettings { public bool ShowLegend { get; set; } }

    public class AnalysisDisplayStyle : Element
    {
        private AnalysisDisplayStyle(string name) : base(BuiltInCategory.INVALID, name) { }
        public AnalysisDisplayColorSettings ColorSettings { get; private set; }
        /// <summary>
        /// This stub ignores the surface and legend settings and keeps only the color settings.
        /// Revit's style also stores the other two, which GetColoredSurfaceSettings and
        /// GetLegendSettings return.
        /// </summary>
        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document doc, string name, AnalysisDisplayColoredSurfaceSettings surface, AnalysisDisplayColorSettings color, AnalysisDisplayLegendSettings legend)
        {
            doc.CheckModifiable();
            return doc.Add(new AnalysisDisplayStyle(name) { ColorSettings = color });
        }
    }
}
