// Stand-in for the CAD host's managed API (not the real product), kept in memory: the host
// application, its documents and their locks. A test or an example program starts with
// Application.DocumentManager.Add("") to get a fresh, empty, active document, fills
// doc.Editor.Answers, runs the code, then reads doc.SentStrings, doc.Editor.Commands,
// doc.Editor.Messages and the objects in doc.Database.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The same host application as Core.Application.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static Version Version => Core.Application.Version;
    }

    public class DocumentCollection
    {
        internal DocumentCollection()
        {
            Add("");
        }

        public Document MdiActiveDocument { get; private set; }

        /// <summary>Creates a new empty drawing (the template name is not used) and makes it active.</summary>
        public Document Add(string templateFileName)
        {
            MdiActiveDocument = new Document();
            return MdiActiveDocument;
        }
    }

    public class Document
    {
        internal Document()
        {
            Database = new Database(true, false);
            Editor = new Editor(this);
        }

        public Database Database { get; }

        public Editor Editor { get; }

        public DatabaseServices.TransactionManager TransactionManager => Database.TransactionManager;

        /// <summary>Test hook: every string passed to SendStringToExecute, in order.</summary>
        public List<string> SentStrings { get; } = new List<string>();

        /// <summary>Test hook: the number of locks taken and not yet disposed.</summary>
        public int LockCount { get; internal set; }

        public DocumentLock LockDocument() => new DocumentLock(this);

        public DocumentLock LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFails) =>
            new DocumentLock(this);

        /// <summary>Only records the string; nothing is executed.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            SentStrings.Add(command);
        }
    }

    public enum DocumentLockMode
    {
        ProtectedAutoWrite
    }

    /// <summary>A lock on a document, released by Dispose.</summary>
    public class DocumentLockSwitch : IDisposable
    {
        private Document document;

        internal DocumentLockSwitch(Document document)
        {
            this.document = document;
            document.LockCount++;
        }

        public void Dispose()
        {
            if (document == null)
                return;
            document.LockCount--;
            document = null;
        }
    }

    public sealed class DocumentLock : DocumentLockSwitch
    {
        internal DocumentLock(Document document) : base(document)
        {
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static Version Version { get; } = new Version(24, 1);

        /// <summary>Test hook: the system variables GetSystemVariable reads (names ignore case).</summary>
        public static IDictionary<string, object> SystemVariables { get; } =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "ORTHOMODE", 0 } };

        public static object GetSystemVariable(string name)
        {
            if (!SystemVariables.TryGetValue(name, out object value))
                throw new ArgumentException("Unknown system variable: " + name, nameof(name));
            return value;
        }
    }
}
