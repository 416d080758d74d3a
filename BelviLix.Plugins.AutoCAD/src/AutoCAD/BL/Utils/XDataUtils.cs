/*
 * Stores, reads and removes string values on drawing entities that are found by hexadecimal handle
 * strings in the active document. A value is cut into chunks, each written as an ASCII string of
 * the form name:index="chunk". The chunks go either into extended data under a registered
 * application name or into an Xrecord in the entity's extension dictionary. The readers rebuild
 * the value by finding chunks 1, 2, 3 and so on by prefix and joining the text between the prefix
 * and the closing quote. Writers lock the document and commit one transaction; readers never
 * commit.
 */
using System;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    public class XDataUtils
    {
        #region Public_Methods

        /// <summary>
        /// Replaces the chunks stored under stringName for appName and keeps the chunks of other
        /// names. If any step throws, the transaction is aborted, so no part of the change is kept.
        /// </summary>
        public static void SetXData(string objectHandle, string appName, string stringName, string stringValue)
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                using (doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
                {
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            long number = Convert.ToInt64(objectHandle, 16);
                            Handle objhandle = new Handle(number);
                            ObjectId oid = db.GetObjectId(false, objhandle, 0);

                            Entity ent = (Entity) tr.GetObject(oid, OpenMode.ForWrite);

                            // An application name must be in the registered-application table
                            // before XData under it can be attached; this call adds the name when
                            // it is missing.
                            AddRegAppTableRecord(tr, db, appName);

                            ResultBuffer rb = new ResultBuffer(new TypedValue(1001, appName));
                            // Assigning XData replaces all of the application's XData, so the
                            // parts stored under other names are carried over.
                            using (ResultBuffer storedRb = ent.GetXDataForApplication(appName))
                            {
                                foreach (TypedValue stored in storedRb?.AsArray() ?? new TypedValue[0])
                                {
                                    // Only ASCII strings that do not start with "stringName:" are
                                    // kept. Old chunks of this name are dropped, so a shorter new
                                    // value leaves no stale tail. The stored 1001 name entry and
                                    // any non-string entries are skipped, so the buffer ends up
                                    // with a single name entry.
                                    if (stored.TypeCode == (Int16) DxfCode.ExtendedDataAsciiString &&
                                        ((string) stored.Value).IndexOf(stringName + ":") != 0)
                                    {
                                        rb.Add(stored);
                                    }
                                }
                            }
                            // Each chunk's length is 32768 minus the name's length and six more
                            // characters. For a 4-character name a chunk holds 32758 characters,
                            // so a 70000-character value becomes three chunks of 32758, 32758 and
                            // 4484. An empty value gives zero chunks and only removes this name's
                            // old data.
                            int xDataLength = 32768 - stringName.Length - 2 - 4;
                            int xDataCount = stringValue.Length % xDataLength == 0
                                ? stringValue.Length / xDataLength
                                : stringValue.Length / xDataLength + 1;

                            // Chunks are numbered from 1, and the last one takes whatever remains,
                            // so the chunk lengths add up to the value's length.
                            for (int i = 1; i < (1 + xDataCount); i++)
                            {
                                rb.Add(new TypedValue((Int32) DxfCode.ExtendedDataAsciiString,
                                    String.Format("{0}:{1}=\"{2}\"", stringName, i,
                                        stringValue.Substring(
                                            (i - 1) * xDataLength,
                                            (i * xDataLength < stringValue.Length)
                                                ? xDataLength
                                                : stringValue.Length - (i - 1) * xDataLength))));
                            }

                            using (rb)
                            {
                                //Set XData for the selected entity
                                ent.XData = rb;
                            }

                            tr.Commit();
                        }
                        catch (Exception exsdb)
                        {
                            tr.Abort();
                            ApplicationException exc = new ApplicationException(exsdb.ToString());
                        }
                    }
                }
            }
            catch (Exception exsxd)
            {
                ApplicationException exc = new ApplicationException(exsxd.ToString());
            }
        }

        /// <summary>
        /// Returns the joined chunks of stringName, or an empty string when the entity, its XData
        /// or chunk 1 is missing or an error occurs. No lock is taken, and the transaction is
        /// always aborted in the finally block because nothing is changed.
        /// </summary>
        public static string GetXData(string objectHandle, string appName, string stringName)
        {
            StringBuilder result = new StringBuilder();
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    try
                    {
                        long number = Convert.ToInt64(objectHandle, 16);
                        Handle objhandle = new Handle(number);
                        ObjectId oid = db.GetObjectId(false, objhandle, 0);

                        //Retrieve XData for selection entity
                        Entity ent = (Entity) tr.GetObject(oid, OpenMode.ForRead);
                        if (ent != null)
                        {
                            using (ResultBuffer rb = ent.GetXDataForApplication(appName))
                            {
                                if (rb != null)
                                {
                                    TypedValue[] tarr = rb.AsArray();
                                    bool other_available = true;
                                    // Chunk numbers are tried in order from 1, and the search
                                    // stops at the first missing number. There can be no more
                                    // chunks than entries, which bounds the loop, and each number
                                    // rescans the whole array, so entries may be stored in any
                                    // order.
                                    for (int i = 0; i < tarr.Length && other_available == true; i++)
                                    {
                                        StringBuilder should_continue = new StringBuilder();
                                        should_continue.AppendFormat("{0}:{1}=\"", stringName, i + 1);
                                        other_available = false;
                                        for (int j = 0; j < tarr.Length; j++)
                                        {
                                            if (((tarr[j].TypeCode == (Int16) DxfCode.ExtendedDataAsciiString)) &&
                                                ((string) tarr[j].Value).IndexOf(should_continue.ToString()) == 0)
                                            {
                                                // Drops the prefix and the closing quote: for the
                                                // entry Conn:2="cd" the appended text is cd, and
                                                // with chunk 1 holding ab the result is abcd.
                                                result.Append(((string) tarr[j].Value).Substring(should_continue.Length,
                                                    ((string) tarr[j].Value).Length - should_continue.Length - 1));
                                                other_available = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exsfdb)
                    {
                        ApplicationException exc = new ApplicationException(exsfdb.ToString());
                    }
                    finally
                    {
                        tr.Abort();
                    }
                }
            }
            catch (Exception exsfxd)
            {
                ApplicationException exc = new ApplicationException(exsfxd.ToString());
            }

            return result.ToString();
        }

        /// <summary>
        /// Deletes all of appName's XData from the entity by assigning a buffer that holds only the
        /// application name. The entity is upgraded to write, and the transaction committed, only
        /// when XData for that application exists; otherwise the transaction is disposed with no
        /// change.
        /// </summary>
        public static void RemoveXData(string objectHandle, string appName)
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                using (doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
                {
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            long number = Convert.ToInt64(objectHandle, 16);
                            Handle objhandle = new Handle(number);
                            ObjectId oid = db.GetObjectId(false, objhandle, 0);

                            //Retrieve XData for selection entity
                            Entity ent = (Entity) tr.GetObject(oid, OpenMode.ForRead);
                            using (ResultBuffer rb = ent.GetXDataForApplication(appName))
                            {
                                if (rb != null)
                                {
                                    //Remove XData
                                    ent.UpgradeOpen();
                                    ent.XData = new ResultBuffer(new TypedValue(1001, appName));

                                    rb.Dispose();
                                    tr.Commit();
                                }
                            }
                        }
                        catch (Exception exsfdb)
                        {
                            tr.Abort();
                            ApplicationException exc = new ApplicationException(exsfdb.ToString());
                        }
                    }
                }
            }
            catch (Exception exsfxd)
            {
                ApplicationException exc = new ApplicationException(exsfxd.ToString());
            }
        }

        /// <summary>
        /// Writes the chunked value as an Xrecord under key in the entity's extension dictionary
        /// and creates the dictionary when the entity has none. There is no try/catch here, so any
        /// failure reaches the caller and the transaction is disposed without a commit.
        /// </summary>
        public static void SetXrecord(string objectHandle, string appName, string key, string stringValue)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (DocumentLockSwitch lockSwitch = doc.LockDocument(DocumentLockMode.ProtectedAutoWrite, null, null, true))
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    long number = Convert.ToInt64(objectHandle, 16);
                    Handle objhandle = new Handle(number);
                    ObjectId oid = db.GetObjectId(false, objhandle, 0);

                    Entity ent = (Entity) tr.GetObject(oid, OpenMode.ForRead);
                    AddRegAppTableRecord(tr, doc.Database, appName);
                    // The buffer starts with the application name as an ASCII string entry,
                    // followed by the key's chunks in ascending order, which is the order
                    // ResultBufferToString scans in.
                    ResultBuffer rb = new ResultBuffer(new TypedValue((Int32) DxfCode.ExtendedDataAsciiString,
                        appName));

                    int xDataLength = 32768 - key.Length - 2 - 4;
                    int xDataCount = key.Length % xDataLength == 0
                        ? stringValue.Length / xDataLength
                        : stringValue.Length / xDataLength + 1;

                    for (int i = 1; i < (1 + xDataCount); i++)
                    {
                        rb.Add(new TypedValue((Int32) DxfCode.ExtendedDataAsciiString,
                            String.Format("{0}:{1}=\"{2}\"", key, i,
                                stringValue.Substring(
                                    (i - 1) * xDataLength,
                                    (i * xDataLength < stringValue.Length)
                                        ? xDataLength
                                        : stringValue.Length - (i - 1) * xDataLength))));
                    }

                    //setting dictionary object data
                    if (ent != null)
                    {
                        // The entity was opened for read, and creating an extension dictionary
                        // changes it, so it must be upgraded to write first.
                        ent.UpgradeOpen();
                        if (ent.ExtensionDictionary.IsNull)
                            ent.CreateExtensionDictionary();

                        DBDictionary dic = (DBDictionary) tr.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite);

                        Xrecord xrec = new Xrecord();
                        {
                            xrec.Data = rb;
                        }

                        // SetAt stores the record under key and replaces any entry already held
                        // under that key. The new Xrecord is then added to the transaction so the
                        // commit keeps it.
                        dic.SetAt(key, xrec);
                        tr.AddNewlyCreatedDBObject(xrec, true);
                    }

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Returns the value rebuilt from the Xrecord under key. It returns null when the handle
        /// does not name an entity, or when the dictionary or key lookup throws, for example
        /// because the entity has no extension dictionary or no such entry. The transaction is
        /// never committed.
        /// </summary>
        public static string GetXrecord(string objectHandle, string appName, string key)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database acDb = doc.Database;
            ResultBuffer values = new ResultBuffer();

            using (Transaction tr = acDb.TransactionManager.StartTransaction())
            {
                long number = Convert.ToInt64(objectHandle, 16);
                Handle objhandle = new Handle(number);

                Xrecord objectData = new Xrecord();

                Entity entity = tr.GetObject(doc.Database.GetObjectId(false, objhandle, 0), OpenMode.ForRead, false) as
                    Entity;
                if (entity != null)
                {
                    try
                    {
                        DBDictionary dicObj =
                            (DBDictionary) tr.GetObject(entity.ExtensionDictionary, OpenMode.ForRead, false);
                        ObjectId id = dicObj.GetAt(key);
                        objectData = (Xrecord) tr.GetObject(id, OpenMode.ForRead, false);

                        return ResultBufferToString(objectData.Data, key);
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }

            return null;
        }

        #endregion //of Public_Methods

        #region Private_Methods

        /// <summary>
        /// Opens the table for read and upgrades it only when the name is missing, so calls with an
        /// already registered name change nothing.
        /// </summary>
        private static void AddRegAppTableRecord(Transaction tr, Database db, string name)
        {
            RegAppTable acRegAppTbl;
            acRegAppTbl = (RegAppTable) tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
            if (acRegAppTbl.Has(name) == false)
            {
                acRegAppTbl.UpgradeOpen();
                RegAppTableRecord acRegAppTblRec = new RegAppTableRecord();
                acRegAppTblRec.Name = name;
                acRegAppTbl.Add(acRegAppTblRec);
                tr.AddNewlyCreatedDBObject(acRegAppTblRec, true);
            }
        }

        /// <summary>
        /// Rebuilds a value from the chunk strings in rb, and a null buffer gives an empty string.
        /// The first pass only counts entries, which bounds the number of chunk numbers tried.
        /// </summary>
        private static string ResultBufferToString(ResultBuffer rb, string stringName)
        {
            StringBuilder result = new StringBuilder();

            if (rb != null)
            {
                ResultBufferEnumerator enumerator = rb.GetEnumerator();
                int count = 0;
                while (enumerator.MoveNext())
                {
                    count++;
                }

                enumerator.Reset();
                for (int i = 0; i < count; i++)
                {
                    StringBuilder should_continue = new StringBuilder();
                    should_continue.AppendFormat("{0}:{1}=\"", stringName, i + 1);

                    // The enumerator is not reset between chunk numbers, so the scan for chunk n
                    // continues after where chunk n-1 was found. Chunks are therefore matched only
                    // in buffer order, as SetXrecord writes them, and once the buffer is exhausted
                    // later numbers add nothing.
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.TypeCode ==
                            (Int16) DxfCode.ExtendedDataAsciiString)
                        {
                            if (((string) enumerator.Current.Value).IndexOf(should_continue.ToString()) == 0)
                            {
                                result.Append(((string) enumerator.Current.Value).Substring(should_continue.Length,
                                    ((string) enumerator.Current.Value).Length - should_continue.Length - 1));
                                break;
                            }
                        }
                    }
                }
            }

            return result.ToString();
        }

        #endregion //of Private_Methods
    }
}
