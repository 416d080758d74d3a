// Stand-in for the CAD host's managed API (not the real product), kept in memory: the editor
// of a document. Nobody types here: every prompt (GetPoint, GetDistance, GetSelection and the
// jig prompts run by Drag) takes its answer from the public Answers queue, which a test or an
// example program fills before running a command. An empty queue answers Cancel.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        private readonly Document document;
        private ViewTableRecord currentView = new ViewTableRecord
        {
            Height = 100.0, Width = 160.0, Target = Point3d.Origin, ViewDirection = Vector3d.ZAxis, ViewTwist = 0.0
        };

        internal Editor(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Test hook: the answers to the coming prompts, taken in order. An item may be a result
        /// object of the prompt's own type (PromptPointResult, PromptDoubleResult,
        /// PromptSelectionResult), a plain PromptResult (its Status and StringResult are kept, the
        /// value is empty), or a shorthand: a PromptStatus, a string (a Keyword answer with that
        /// StringResult), a Point3d (OK point), a double (OK distance or angle) or an ObjectId[]
        /// (OK selection). An InputPointContext item is a cursor move: the next prompt raises
        /// PointMonitor with it before taking its answer. A jig prompt inside Drag takes its
        /// answer the same way. Any other item, or a keyword the prompt does not offer, makes the
        /// prompt throw InvalidOperationException.
        /// </summary>
        public Queue<object> Answers { get; } = new Queue<object>();

        /// <summary>Test hook: the message of every prompt asked, in order.</summary>
        public List<string> PromptMessages { get; } = new List<string>();

        /// <summary>Test hook: the arguments of every Command call, in order.</summary>
        public List<object[]> Commands { get; } = new List<object[]>();

        /// <summary>Test hook: every WriteMessage text, formatted.</summary>
        public List<string> Messages { get; } = new List<string>();

        /// <summary>Test hook: what the jig drew during the last Drag (null if it drew nothing).</summary>
        public WorldDraw LastPreview { get; private set; }

        /// <summary>Maps UCS coordinates to world coordinates; identity by default.</summary>
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        public event PointMonitorEventHandler PointMonitor;

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            PromptMessages.Add(options.Message);
            return Next(options.Keywords, (s, k) => new PromptPointResult(s, new Point3d(), k),
                a => a is Point3d p ? new PromptPointResult(PromptStatus.OK, p) : null);
        }

        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            PromptMessages.Add(options.Message);
            return Next(options.Keywords, (s, k) => new PromptDoubleResult(s, 0.0, k),
                a => a is double d ? new PromptDoubleResult(PromptStatus.OK, d) : null);
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            PromptMessages.Add(options.MessageForAdding);
            return Next(null, (s, k) => new PromptSelectionResult(s, null, k),
                a => a is ObjectId[] ids ? new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(ids)) : null);
        }

        /// <summary>
        /// Runs the jig once: its Sampler takes one answer from the queue through the jig prompts;
        /// if the Sampler returns OK the jig draws its preview (kept in LastPreview). The result has
        /// the Status and StringResult of the answer the Sampler took (Cancel if it took none and
        /// did not return OK).
        /// </summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            SamplerStatus status = jig.RunSampler(prompts);
            LastPreview = null;
            if (status == SamplerStatus.OK)
            {
                LastPreview = new WorldDraw();
                jig.RunPreview(LastPreview);
            }
            if (prompts.LastResult != null)
                return new PromptResult(prompts.LastResult.Status, prompts.LastResult.StringResult);
            return new PromptResult(status == SamplerStatus.Cancel ? PromptStatus.Cancel : PromptStatus.OK);
        }

        /// <summary>Only records the arguments; no command runs.</summary>
        public void Command(params object[] parameter)
        {
            Commands.Add(parameter == null ? new object[0] : (object[])parameter.Clone());
        }

        public void WriteMessage(string message, params object[] parameter)
        {
            Messages.Add(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));
        }

        /// <summary>Copies the current view into the "*Active" viewport record of the drawing.</summary>
        public void UpdateTiledViewportsInDatabase()
        {
            document.Database.ActiveViewport.CopyView(currentView);
        }

        public ViewTableRecord GetCurrentView() => currentView.Copy();

        /// <summary>Test hook: the view GetCurrentView and UpdateTiledViewportsInDatabase report.</summary>
        public void SetCurrentView(ViewTableRecord view)
        {
            currentView = view.Copy();
        }

        internal T Next<T>(KeywordCollection keywords, Func<PromptStatus, string, T> fromStatus, Func<object, T> fromValue)
            where T : PromptResult
        {
            T result = Take(fromStatus, fromValue);
            if (result.Status == PromptStatus.Keyword && (keywords == null || !keywords.Contains(result.StringResult)))
                throw new InvalidOperationException("The queued keyword \"" + result.StringResult + "\" is not one the prompt offers.");
            return result;
        }

        private T Take<T>(Func<PromptStatus, string, T> fromStatus, Func<object, T> fromValue) where T : PromptResult
        {
            while (Answers.Count > 0 && Answers.Peek() is InputPointContext context)
            {
                Answers.Dequeue();
                PointMonitor?.Invoke(this, new PointMonitorEventArgs(context));
            }
            if (Answers.Count == 0)
                return fromStatus(PromptStatus.Cancel, "");
            object answer = Answers.Dequeue();
            switch (answer)
            {
                case T result:
                    return result;
                case PromptStatus status:
                    return fromStatus(status, "");
                case string keyword:
                    return fromStatus(PromptStatus.Keyword, keyword);
                case PromptResult plain when plain.GetType() == typeof(PromptResult):
                    return fromStatus(plain.Status, plain.StringResult);
            }
            return fromValue(answer) ?? throw new InvalidOperationException(
                "The queued answer " + answer + " does not fit a prompt that needs a " + typeof(T).Name + ".");
        }
    }

    public enum PromptStatus
    {
        None,
        OK,
        Keyword,
        Cancel,
        Error
    }

    public class PromptResult
    {
        public PromptResult(PromptStatus status, string stringResult = "")
        {
            Status = status;
            StringResult = stringResult ?? "";
        }

        public PromptStatus Status { get; }

        /// <summary>The keyword chosen, for a Keyword status.</summary>
        public string StringResult { get; }

        public override string ToString() => Status + (StringResult.Length > 0 ? " " + StringResult : "");
    }

    public sealed class PromptPointResult : PromptResult
    {
        public PromptPointResult(PromptStatus status, Point3d value, string stringResult = "") : base(status, stringResult)
        {
            Value = value;
        }

        /// <summary>In UCS coordinates.</summary>
        public Point3d Value { get; }
    }

    public sealed class PromptDoubleResult : PromptResult
    {
        public PromptDoubleResult(PromptStatus status, double value, string stringResult = "") : base(status, stringResult)
        {
            Value = value;
        }

        public double Value { get; }
    }

    public sealed class PromptSelectionResult : PromptResult
    {
        public PromptSelectionResult(PromptStatus status, SelectionSet value, string stringResult = "") : base(status, stringResult)
        {
            Value = value;
        }

        public SelectionSet Value { get; }
    }

    public sealed class SelectionSet : IEnumerable<SelectedObject>
    {
        private readonly List<SelectedObject> items;

        private SelectionSet(IEnumerable<ObjectId> ids)
        {
            items = new List<SelectedObject>();
            foreach (ObjectId id in ids)
                items.Add(new SelectedObject(id));
        }

        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet(ids);

        public IEnumerator<SelectedObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class SelectedObject
    {
        internal SelectedObject(ObjectId objectId)
        {
            ObjectId = objectId;
        }

        public ObjectId ObjectId { get; }
    }

    /// <summary>The keywords a prompt accepts, by their global names.</summary>
    public class KeywordCollection
    {
        private readonly List<string> globalNames = new List<string>();

        public void Add(string globalName)
        {
            globalNames.Add(globalName);
        }

        public void Add(string globalName, string localName, string displayName, bool visible, bool enabled)
        {
            globalNames.Add(globalName);
        }

        internal bool Contains(string globalName) => globalNames.Contains(globalName);
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message)
        {
        }
    }

    public class PromptDistanceOptions : PromptOptions
    {
        public PromptDistanceOptions(string message) : base(message)
        {
        }

        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "";
        public bool SingleOnly { get; set; }
        public bool SinglePickInSpace { get; set; }
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs(InputPointContext context)
        {
            Context = context;
        }

        public InputPointContext Context { get; }
    }

    /// <summary>Where the cursor is; queue one in Editor.Answers to move the cursor during a prompt.</summary>
    public class InputPointContext
    {
        public InputPointContext(Point3d rawPoint)
        {
            RawPoint = rawPoint;
        }

        /// <summary>In world coordinates.</summary>
        public Point3d RawPoint { get; }
    }

    [Flags]
    public enum UserInputControls
    {
        Accept3dCoordinates = 1,
        GovernedByUCSDetect = 2,
        UseBasePointElevation = 4,
        NullResponseAccepted = 8
    }

    public enum SamplerStatus
    {
        OK,
        NoChange,
        Cancel
    }

    public abstract class JigPromptOptions
    {
        protected JigPromptOptions(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public UserInputControls UserInputControls { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class JigPromptPointOptions : JigPromptOptions
    {
        public JigPromptPointOptions(string message) : base(message)
        {
        }
    }

    public class JigPromptAngleOptions : JigPromptOptions
    {
        public JigPromptAngleOptions(string message) : base(message)
        {
        }
    }

    /// <summary>The prompts a jig's Sampler asks; each takes its answer from Editor.Answers.</summary>
    public sealed class JigPrompts
    {
        private readonly Editor editor;

        internal JigPrompts(Editor editor)
        {
            this.editor = editor;
        }

        internal PromptResult LastResult { get; private set; }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            editor.PromptMessages.Add(options.Message);
            var result = editor.Next(options.Keywords, (s, k) => new PromptPointResult(s, new Point3d(), k),
                a => a is Point3d p ? new PromptPointResult(PromptStatus.OK, p) : null);
            LastResult = result;
            return result;
        }

        /// <summary>The angle is in radians.</summary>
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
        {
            editor.PromptMessages.Add(options.Message);
            var result = editor.Next(options.Keywords, (s, k) => new PromptDoubleResult(s, 0.0, k),
                a => a is double d ? new PromptDoubleResult(PromptStatus.OK, d) : null);
            LastResult = result;
            return result;
        }
    }

    public abstract class Jig
    {
        /// <summary>Reads the input (through the prompts) and updates the jig's state.</summary>
        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        internal SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);

        internal virtual void RunPreview(WorldDraw draw)
        {
        }
    }

    public abstract class DrawJig : Jig
    {
        /// <summary>Draws the preview for the current state.</summary>
        protected abstract bool WorldDraw(WorldDraw draw);

        internal override void RunPreview(WorldDraw draw)
        {
            WorldDraw(draw);
        }
    }
}
