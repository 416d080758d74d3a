/*
 * Builds and edits product records in Qbase database files through the Magiqpd wrapper, and
 * returns the result to callers as a MemoryStream. Air devices get a family record, one record per
 * variant and a geometry model record, all built from model objects. Hood modules get extract and
 * supply records copied from a source database, renamed and cut down to one adjustment setting.
 * Shunts get one record with pipe connections. Each read or write acts on the wrapper's current
 * record, so a fetch or create comes first and a save last. OpenTempDb must open the temp file,
 * and OpenDb or OpenDatabase the source, before any of this runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using TorviLix;
using Qbase;
using Magiqpd;
using partClassId = Magiqpd.partClassId;

using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Models.Hood;
using BelviLix.Plugins.Models.Shunt;


namespace BelviLix.Plugins.QPD
{
    public partial class QPDManager
    {
        /// <summary>
        /// Selects how CreateOpenDatabase opens a file. NewDB passes the extra true argument to
        /// openDatabase; OpenDB uses the two-argument call.
        /// </summary>
        public enum Mode
        {
            NewDB = 0,
            OpenDB,
        };
        /// <summary>
        /// Tells InsertAirDeviceDimData what kind of record it is writing. A family record gets its
        /// connection sizes zeroed; a variant record takes its own dimensions or the family's.
        /// </summary>
        public enum RecordType
        {
            Family = 0,
            Variant
        };
        /// <summary>
        /// Its values are the numbers CreateShuntRecords writes as functionId for the four pipe
        /// connections: 10 and 11 for the first pair, 20 and 21 for the second.
        /// </summary>
        public enum PipeConnFunctID
        {
            primSupply = 10,
            primReturn = 11,
            secSupply = 20,
            secReturn = 21
        };

        /// <summary>
        /// Static, so every QPDManager instance shares it. CopyHoodRecords holds it across the
        /// whole copy and the stream read, so only one hood copy runs at a time in the process.
        /// </summary>
        private static readonly object ThreadLock = new object();

        //supply names
        private const string Wall = "W";
        private const string Ceiling = "C";
        private const string Floor = "F";
        private const string Sill = "S";

        //extract names
        private const string DuctBack = "B";
        private const string DuctHoriz = "H";
        private const string DuctDown = "D";
        private const string DuctUp = "U";
        private const string DuctLeft = "L";
        private const string DuctRight = "R";

        /// <summary>
        /// Maps a language code such as FIN or GBR to its description attribute id. All five maps
        /// are filled only by the parameterless constructor.
        /// </summary>
        private Dictionary<string, short> dictLanguageDescriptionAID;
        /// <summary>
        /// Maps a class name such as dSupplyType to the Magiqpd class number that CreateRecord and
        /// FindRecord use.
        /// </summary>
        private Dictionary<string, uint> dictProductClassCID;
        /// <summary>
        /// Maps a market area to its product-code attribute id. ALL maps to the plain product-code
        /// attribute that FetchDatabaseRecord filters on first.
        /// </summary>
        private Dictionary<string, short> dictProductCodeAID;
        /// <summary>
        /// Maps a market area to its web link attribute id; ALL maps to the master link.
        /// </summary>
        private Dictionary<string, short> dictWeblinkAID;
        /// <summary>
        /// Maps a class name to the name of the matching Magiqpd partClassId enum member.
        /// </summary>
        private Dictionary<string, string> dictPartClass;

        /// <summary>
        /// The database this class writes into. OpenTempDb creates it fresh in the system temp
        /// folder and CloseDB closes it.
        /// </summary>
        private CQbaseFile qbaseTempFile;
        /// <summary>
        /// The database records are read from. OpenDb or OpenDatabase opens it and CloseDatabase
        /// closes it.
        /// </summary>
        private CQbaseFile qbaseSourceFile;

        /// <summary>
        /// For each hood module, reads the module's source record and derives new extract and
        /// supply device ids. It then copies those device records and their model records into the
        /// temp file under the new ids, and trims their curve and sound data to the module's
        /// settings. The temp file must already be open; the source is opened here. Finally the
        /// filled temp file is serialised into hood.QpdMemoryStream.
        /// </summary>
        public void CopyHoodRecords(ref Hood hood)
        {
            try
            {
                // Path.GetDirectoryName returns no trailing separator, so a backslash is added
                // before Databases. The source is the first .qpd file found in that folder.
                OpenDb(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Databases\");

                // This is a local copy of the field reference, so passing it by ref to the lock
                // helpers can never reassign qbaseSourceFile itself.
                var sourceDatabase = this.qbaseSourceFile;


                // The static lock is taken before the database read lock, so two hood copies in
                // one process cannot interleave on these files.
                lock (ThreadLock)
                {
                    // The read lock covers the whole loop. It is released after every module is
                    // copied, or when an exception leaves the loop.
                    LockDatabaseForRead(ref sourceDatabase);
                    try
                    {

                    foreach (var module in hood.HoodModules)
                    {
                        // Finds the module's source record by its ProductId. The empty second
                        // criterion adds a sizing-mode filter with an empty operator. The record
                        // stays current for the attribute reads that follow.
                        FetchDatabaseRecord(ref sourceDatabase, new List<string>() { module.ProductId, string.Empty }, 5264463u);

                        // Get all device info
                        string hoodDevices = GetDbStringAttribute(sourceDatabase, (short)QPDAttributeId.qAID_HOOD_DEVICES);
                        // hoodDevices holds the extract device id before the first ';' and the
                        // supply device id after it. Both reads throw if the attribute is missing.
                        string model = GetDbStringAttribute(sourceDatabase, (short)QPDAttributeId.qAID_QMODEL_ID);
                        // Picks the first separator whose type is not FS. First throws if every
                        // separator is FS, and the outer catch rewraps that exception.
                        var separator = module.HoodSeparators.First(item => item.SeparatorType != "FS");

                        // Any <erotin type> placeholder in the extract part is replaced by the
                        // chosen separator's type.
                        string extractDeviceIdSource = ParseExtractDeviceId(separator.SeparatorType, hoodDevices);
                        // The new id is plain concatenation. For example, source id X-P with
                        // DbIdExtract E1 and DbIdExtension 01 becomes X-PE101.
                        module.ExtractDeviceId = extractDeviceIdSource + module.DbIdExtract + module.DbIdExtension;

                        // These stay empty when the module has no supply device; only the later
                        // HasSupplyDevice branches read them.
                        string supplyDeviceIdSource = string.Empty;
                        string supplyDeviceIdNew = string.Empty;
                        string supplyFamilyId = string.Empty;
                        string qmodelIdSupply = string.Empty;

                        if (module.HasSupplyDevice)
                        {
                            // Get supply device id
                            qmodelIdSupply = GetDbStringAttribute(sourceDatabase, (short)QPDAttributeId.qAID_QMODEL_ID_SUPPLY);
                            // Height replaces any <height> placeholder in the supply part.
                            // supplyFamilyId receives the id with the placeholder removed.
                            supplyDeviceIdSource = ParseSupplyDeviceId(module.Height.ToString(), hoodDevices, out supplyFamilyId);
                            module.SupplyDeviceId = supplyDeviceIdSource + module.DbIdSupply + module.DbIdExtension;
                        }

                        // Copy extract device record
                        short extractSizingModeTemp;
                        // The source sizing mode is stored on the module before
                        // ModifyExtractDeviceRecord forces the copy's mode to off.
                        CopyExtractDeviceRecord(extractDeviceIdSource, out extractSizingModeTemp, module.ExtractDeviceId);
                        module.ExtractDeviceSizingMode = extractSizingModeTemp;

                        // Create model record in temp file
                        CreateModelRecord(model);

                        if (module.HasSupplyDevice)
                        {
                            // Copy supply device record
                            short supplySizingModeTemp;
                            // Copies the family record and then the variant into temp.
                            // ModifySupplyDeviceRecord later reads the family's attributes and
                            // deletes that family copy.
                            CopySupplyDeviceRecords(supplyDeviceIdSource, supplyFamilyId, out supplySizingModeTemp, module.SupplyDeviceId);
                            module.SupplyDeviceSizingMode = supplySizingModeTemp;

                            // Create supply device model record in temp file
                            CreateModelRecord(qmodelIdSupply);
                        }

                        // Modify records
                        ModifyExtractDeviceRecord(module.ExtractDeviceId, separator.Number, model, module.QModelParameters, module.ExtractConnSize);

                        if (module.HasSupplyDevice)
                        {
                            // For the supply device, the module width selects the adjustment
                            // curve, where the extract device uses the separator number.
                            ModifySupplyDeviceRecord(supplyFamilyId, module.SupplyDeviceId, module.Width, qmodelIdSupply, module.QModelParameters, module.SupplyConnSize);
                        }
                    }

                    }
                    finally
                    {
                        // Unlock source database
                        UnlockDatabase(ref sourceDatabase);
                    }

                    // Get database stream to be used in Adt model
                    hood.QpdMemoryStream = GetDatabaseStream(TempQpdFileName);
                }
            }
            catch (Exception ex)
            {
                // Only the inner message survives; the inner exception and its stack trace are not
                // attached.
                throw new Exception("Database handling error. " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the copied extract record in temp under an update lock. It keeps only the
        /// adjustment curve whose a equals separatorNumber, plus the two matching sound rows, and
        /// sets the duct size. It then writes the product code, model id and parameters, turns
        /// sizing off, drops the variant size list, saves and unlocks.
        /// </summary>
        private void ModifyExtractDeviceRecord(string extractDeviceId, int separatorNumber, string qmodelId, string qmodelParams, int ductSize)
        {
            // A local copy of the field reference, so the by-ref helper calls never reassign
            // qbaseTempFile.
            var database = qbaseTempFile;

            UInt32 QPDClass = (uint)MagiqpdClass.MAGIQPD_EXTRACT;

            // Lock database
            LockDatabaseForUpdate(ref database);

            // Fetch record
            FetchDatabaseRecord(ref database, new List<string>() { extractDeviceId, string.Empty }, QPDClass);

            // Adp data modifications
            int index = ModifyRecordAdpCurvesData(database, separatorNumber);

            // Qdplw data modifications
            ModifyRecordQvDpLwPointsData(database, index);

            //CAirDeviceDimData dataModifications
            ModifyAirDeviceDimData(database, ductSize);

            // Modify record
            SetDbStringAttribute(database, (short)QPDAttributeId.qAID_PRODUCT_CODE, extractDeviceId);
            SetDbStringAttribute(database, (short)QPDAttributeId.qAID_QMODEL_ID, qmodelId);
            SetDbStringAttribute(database, (short)QPDAttributeId.qAID_QMODEL_PARAMS, qmodelParams);
            // Sizing mode is written as SIZING_MODE_OFF whatever the source held. The original
            // value was already returned to the module by CopyExtractDeviceRecord.
            SetDbShortAttribute(database, (short)QPDAttributeId.qAID_SIZING_MODE, (short)(enSizingMode.SIZING_MODE_OFF));
            // The variant size list is removed from the copied record; the result of
            // removeAttribute is not checked.
            database.removeAttribute((short)QPDAttributeId.qAID_WIP_ATD_SIZE_LIST);
            SaveRecord(ref database);

            // Unlock database
            UnlockDatabase(ref database);
        }

        /// <summary>
        /// Reads the dimension array, overwrites only the first element's d1 with the duct size,
        /// and writes the array back. d2 and any other elements keep their stored values, and an
        /// empty array makes the index throw.
        /// </summary>
        private void ModifyAirDeviceDimData(CQbaseFile file, int ductSize)
        {
            CAirDeviceDimData[] airDeviceDimDataArr = (CAirDeviceDimData[])file.getStructArray((short)QPDAttributeId.qAID_AIR_DEV_DIM_DATA, typeof(CAirDeviceDimData));
            airDeviceDimDataArr[0].d1 = (short)ductSize;
            file.setStructArray((short)QPDAttributeId.qAID_AIR_DEV_DIM_DATA, airDeviceDimDataArr);
        }

        /// <summary>
        /// Works on the temp file under an update lock. It reads several attributes from the supply
        /// family record, then deletes that family. Next it opens the variant under its new id and
        /// trims its curve and sound data to the entry whose a equals width. Finally it sets the
        /// duct size and writes the saved family values, product code, model id and parameters onto
        /// the variant.
        /// </summary>
        private void ModifySupplyDeviceRecord(string supplyFamilyId, string supplyDeviceId, int width, string qmodelId, string qmodelParams, int ductSize)
        {
            var database = qbaseTempFile;

            UInt32 QPDClass = (uint)MagiqpdClass.MAGIQPD_SUPPLY;

            // Lock database
            LockDatabaseForUpdate(ref database);

            // Fetch from family
            FetchDatabaseRecord(ref database, new List<string> { supplyFamilyId, string.Empty }, QPDClass);

            // Get family attributes
            string manufacturer = GetDbStringAttributeSilent(database, (short)QPDAttributeId.qAID_MANUFACTURER);
            // Silent reads return an empty string when an attribute is missing, so absent family
            // values are later written back as empty strings.
            string description = GetDbStringAttributeSilent(database, 1555);
            string wipQPDExcludeApplication = GetDbStringAttributeSilent(database, (short)QPDAttributeId.qAID_WIP_QPD_EXCLUDE_APPLICATION);
            // The product code written to the variant is its new id, not a value read from the
            // family.
            string productCode = supplyDeviceId;
            string appId = GetDbStringAttributeSilent(database, (short)QPDAttributeId.qAID_APPLICATION_ID);
            string pos = GetDbStringAttributeSilent(database, (short)QPDAttributeId.qAID_POSITION);
            string extraFamilyAttribute = GetDbStringAttributeSilent(database, 1504);

            // Remove family
            database.deleteRec((uint)MagiqpdClass.MAGIQPD_SUPPLY, supplyFamilyId);

            // Fetch from family
            FetchDatabaseRecord(ref database, new List<string> { supplyDeviceId, string.Empty }, QPDClass);

            // Adp data modifications
            int index = ModifyRecordAdpCurvesData(database, width);

            // Qdplw data modifications
            ModifyRecordQvDpLwPointsData(database, index);

            //CAirDeviceDimData dataModifications
            ModifyAirDeviceDimData(database, ductSize);

            // Modify family attributes which was removed when variant created.
            SetDbStringAttribute(database, (short)QPDAttributeId.qAID_MANUFACTURER, manufacturer);
            // Each family value read above, including the two numbered attributes, is copied onto
            // the variant. SetDbStringAttribute throws if any write fails.
            SetDbStringAttribute(database, 1555, description);
            SetDbStringAttribute(database, (short)QPDAttributeId.qAID_WIP_QPD_EXCLUDE_APPLICATION, wipQPDExcludeApplication);
            SetDbStringAttribute(database, (short)QPDAttributeId.qAID_PRODUCT_CODE, productCode);
            SetDbStringAttribute(database, (short)QPDAttributeId.qAID_APPLICATION_ID, appId);
            SetDbStringAttribute(database, (short)QPDAttributeId.qAID_POSITION, pos);

            // Disable sizing
            SetDbShortAttribute(database, (short)QPDAttributeId.qAID_SIZING_MODE, (short)(enSizingMode.SIZING_MODE_OFF));

            SetDbStringAttribute(database, 1504, extraFamilyAttribute);

            // Modify record
            SetDbStringAttribute(database, (short)QPDAttributeId.qAID_QMODEL_ID, qmodelId);
            SetDbStringAttribute(database, (short)QPDAttributeId.qAID_QMODEL_PARAMS, qmodelParams);

            // One save commits the curve, dimension and attribute changes together.
            SaveRecord(ref database);

            // Unlock database
            UnlockDatabase(ref database);
        }

        /// <returns>Index of record in modified CaDpCurves array</returns>
        private int ModifyRecordAdpCurvesData(CQbaseFile file, int value)
        {
            // Rebuilds the curve array as the first curve plus the first curve whose adjustment a
            // equals value. Example: a values 0, 300 and 400 with value 400 give index 2 and the
            // array {curve0, curve2}. The method returns 2 for ModifyRecordQvDpLwPointsData.
            CaDpCurves[] adpCurves = (CaDpCurves[])file.getStructArray((short)QPDAttributeId.qAID_ADP_CURVES, typeof(CaDpCurves));

            // TakeWhile counts the curves before the first match, so the count equals Length only
            // when nothing matches.
            int index = adpCurves.TakeWhile(curve => curve.a != value).Count();
            if (index >= adpCurves.Length)
            {
                throw new Exception("Product not found");
            }

            CaDpCurves[] adpCurvesNew = new CaDpCurves[2] { adpCurves[0], adpCurves[index] };
            // The old attribute is removed before the shorter array is set. A false from
            // setStructArray then throws.
            file.removeAttribute((short)QPDAttributeId.qAID_ADP_CURVES);

            if (!file.setStructArray((short)QPDAttributeId.qAID_ADP_CURVES, adpCurvesNew))
            {
                throw new Exception(String.Empty);
            }

            return index;
        }

        /// <param name="index">Index of record in CaDpCurves array</param>
        private void ModifyRecordQvDpLwPointsData(CQbaseFile file, int index)
        {
            // Modify QvDpLwPoints array
            CQvDpLwPoints[] QdPlws = (CQvDpLwPoints[])file.getStructArray((short)QPDAttributeId.qAID_QDPLW, typeof(CQvDpLwPoints));
            // Keeps sound rows 0 and 1 and the pair at 2*index and 2*index+1, so each curve index
            // stands for two consecutive rows. With index 2 the new array is rows 0, 1, 4 and 5;
            // too few stored rows make the indexing throw.
            CQvDpLwPoints[] QdPlwsNew = new CQvDpLwPoints[4]; // 4 for atd
            QdPlwsNew[0] = QdPlws[0];
            QdPlwsNew[1] = QdPlws[1];
            QdPlwsNew[2] = QdPlws[index * 2];
            QdPlwsNew[3] = QdPlws[index * 2 + 1];
            file.removeAttribute((short)QPDAttributeId.qAID_QDPLW);

            if (!file.setStructArray((short)QPDAttributeId.qAID_QDPLW, QdPlwsNew))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Copies one extract record from source to temp under a new id and returns the source
        /// sizing mode. The order matters: the source is fetched before it is read and copied. The
        /// copy is then refetched in temp by its old id, renamed and saved by ChangeRecordId, and
        /// only after that is the old id deleted from temp.
        /// </summary>
        private void CopyExtractDeviceRecord(string extractDeviceId, out short sizingMode, string extractDeviceIdNew)
        {
            // Fetch source
            FetchDatabaseRecord(ref qbaseSourceFile, new List<string>() { extractDeviceId, string.Empty }, (uint)MagiqpdClass.MAGIQPD_EXTRACT);

            // Get sizing mode
            sizingMode = GetDbShortAttribute(qbaseSourceFile, (short)QPDAttributeId.qAID_SIZING_MODE);  

            // Copy from source to temp
            CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);

            // Fetch from temp
            FetchDatabaseRecord(ref qbaseTempFile, new List<string>() { extractDeviceId, string.Empty }, (uint)MagiqpdClass.MAGIQPD_EXTRACT);

            // Change ID
            ChangeRecordId(ref qbaseTempFile, extractDeviceIdNew);

            // Remove the CopyRecord result here because we need to copy same thing again in method CopySupplyDeviceRecords.
            // Otherwise product data is not found in implementation.
            DeleteRecord(ref qbaseTempFile, (uint)MagiqpdClass.MAGIQPD_EXTRACT, extractDeviceId);
        }

        /// <summary>
        /// Follows the same sequence as CopyExtractDeviceRecord. The difference is that the supply
        /// family record is copied into temp first, under its own id, and the sizing mode returned
        /// is the family's.
        /// </summary>
        private void CopySupplyDeviceRecords(string supplyDeviceId, string supplyFamilyId, out short sizingMode, string supplyDeviceIdNew)
        {
            // Fetch and copy family
            FetchDatabaseRecord(ref qbaseSourceFile, new List<string>() { supplyFamilyId, string.Empty }, (uint)MagiqpdClass.MAGIQPD_SUPPLY);

            // Get sizing mode
            sizingMode = GetDbShortAttribute(qbaseSourceFile, (short)QPDAttributeId.qAID_SIZING_MODE);

            // The family copy keeps its source id in temp, which is the id
            // ModifySupplyDeviceRecord later fetches and deletes.
            CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);

            // Fetch and copy variant we created with editor
            FetchDatabaseRecord(ref qbaseSourceFile, new List<string>() { supplyDeviceId, string.Empty }, (uint)MagiqpdClass.MAGIQPD_SUPPLY);
            CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);

            // Fetch from temp
            FetchDatabaseRecord(ref qbaseTempFile, new List<string>() { supplyDeviceId, string.Empty }, (uint)MagiqpdClass.MAGIQPD_SUPPLY);

            // Change id to variant 
            ChangeRecordId(ref qbaseTempFile, supplyDeviceIdNew);

            // Remove the CopyRecord result here because we need to copy same thing again in method CopySupplyDeviceRecords.
            // Otherwise product data is not found in implementation.
            DeleteRecord(ref qbaseTempFile, (uint)MagiqpdClass.MAGIQPD_SUPPLY, supplyDeviceId);
        }

        /// <summary>
        /// Copies the model record with the given id from source to temp, then copies its
        /// attachment. CopyRecord and CopyAttachment each save the target record, and a missing
        /// model id throws Model not found.
        /// </summary>
        private void CreateModelRecord(string qmodelId)
        {
            // Fetch source
            FetchQmodelRecord(ref qbaseSourceFile, qmodelId);

            // Copy record
            CopyRecord(ref qbaseSourceFile, ref qbaseTempFile);

            // Copy attachment
            CopyAttachment(ref qbaseSourceFile, ref qbaseTempFile);
        }

        // General parse method, extract id has supply device id -> exctract->supply
        private string ParseSupplyDeviceId(string height, string hoodDevices, out string supplyFamilyId)
        {
            // Returns the supply device id, the text after the first ';' of hoodDevices. Example:
            // A;B-<height> with height 300 gives B-300 and family id B. Without a placeholder, the
            // id and the family id are the same text.
            string supplyDeviceType;

            // Get family id for finding family from database later
            if (hoodDevices.Contains("<height>"))
            {
                // With no ';' IndexOf gives -1, so startIndex + 1 is 0 and the whole string is
                // used.
                int startIndex = hoodDevices.IndexOf(';');
                string family = hoodDevices.Substring(startIndex + 1, hoodDevices.Length - (startIndex + 1));
                supplyFamilyId = family;
                supplyDeviceType = family.Replace("<height>", height);
                // Only the exact text -<height> is removed, so a placeholder without a leading
                // hyphen stays in the family id.
                supplyFamilyId = supplyFamilyId.Replace("-<height>", string.Empty);
            }
            else
            {
                int supplyStartIndex = hoodDevices.IndexOf(';');
                // Here a ';' at position 0, or no ';' at all, gives an empty id and an empty
                // family id.
                string temp = supplyStartIndex > 0 ? hoodDevices.Substring(supplyStartIndex + 1, hoodDevices.Length - (supplyStartIndex + 1)) : string.Empty;
                supplyDeviceType = temp;
                supplyFamilyId = temp;
            }

            return supplyDeviceType;
        }

        // General parse method, extract id has supply device id -> exctract->supply
        private string ParseExtractDeviceId(string separatorType, string hoodDevices)
        {
            // Returns the text before the first ';', or all of hoodDevices when there is none,
            // with <erotin type> replaced by separatorType. Example: X-<erotin type>;Y with
            // separator P gives X-P.
            string extractDeviceType;

            if (hoodDevices.Contains("<erotin type>"))
            {
                extractDeviceType = hoodDevices.Contains(";") ? hoodDevices.Substring(0, hoodDevices.IndexOf(';')) : hoodDevices;
                extractDeviceType = extractDeviceType.Replace("<erotin type>", separatorType);
            }
            else
            {
                extractDeviceType = hoodDevices.Contains(";") ? hoodDevices.Substring(0, hoodDevices.IndexOf(';')) : hoodDevices;
            }

            return extractDeviceType;
        }

        /// <summary>
        /// Sets PartClassName from dictPartClass using the device's Class. An unknown class leaves
        /// the name unchanged.
        /// </summary>
        public void SetAirDevicePartClassName(ref AirDevice airDevice)
        {
            string partClass = string.Empty;
            if (dictPartClass.TryGetValue(airDevice.Class, out partClass))
            {
                airDevice.PartClassName = partClass;
            }
        }

        /// <summary>
        /// Writes one air device into the temp file in a fixed order: the family record, each
        /// variant record, the geometry model record, then CreateFamilyStreamFromDatabase. A null
        /// device or any failure is reported with the same message, and the cause is dropped.
        /// </summary>
        public void CreateAirDeviceRecords(AirDevice airDevice)
        {
            try
            {
                // create records for air device and its variants
                if (airDevice == null)
                {
                    throw new Exception(string.Empty);
                }
                CreateAirDeviceFamilyRecord(airDevice);
                CreateAirDeviceVariantRecords(airDevice);
                // Create QModel record to temp file
                CreateQModelRecord(airDevice.GeometryModelID, airDevice.GeometryModel64bitEncoded);

                CreateFamilyStreamFromDatabase(airDevice);
            }
            catch (Exception)
            {
                throw new Exception("Database handling error.");
            }
        }

        /// <summary>
        /// Fills QpdMemoryStream from TempQpdFileName only while it is null, so a second call keeps
        /// the first stream.
        /// </summary>
        public void GetDatabaseStream(ref AirDevice airDevice)
        {
            if (airDevice.QpdMemoryStream == null)
            {
                airDevice.QpdMemoryStream = GetDatabaseStream(TempQpdFileName);
            }
        }

        /// <summary>
        /// Creates the family record under the device's ID and class, then fills it.
        /// InsertAirDeviceProductCodes and InsertVariantIDsToSizeList throw on empty input, so a
        /// family needs an ALL product code and at least one variant. The single save at the end
        /// commits every attribute.
        /// </summary>
        private void CreateAirDeviceFamilyRecord(AirDevice airDevice)
        {
            CreateRecord(ref qbaseTempFile, airDevice.Class, airDevice.ID);
            InsertAirDeviceModelId(airDevice.GeometryModelID);
            InsertAirDeviceProductCodes(airDevice.ProductCodes);
            InsertAirDeviceDimData(RecordType.Family, airDevice.AirDeviceDimData, null);
            InsertAirDeviceWebLinks(airDevice.WebLinks);
            InsertAirDeviceDescriptions(airDevice.Descriptions);
            InsertVariantIDsToSizeList(airDevice.Variants);
            InsertAirDeviceFamilySingleFields(airDevice);
            SaveRecord(ref qbaseTempFile);
        }

        /// <summary>
        /// Creates one record per variant, each under its own ID in the family's class and linked
        /// back to the family by the family-id attribute. Optional data such as curves, sound data
        /// and electrical data is skipped when it is null or empty.
        /// </summary>
        private void CreateAirDeviceVariantRecords(AirDevice airDevice)
        {
            foreach (AirDeviceVariant airDeviceVariant in airDevice.Variants)
            {
                CreateRecord(ref qbaseTempFile, airDevice.Class, airDeviceVariant.ID);
                InsertAirDeviceQpdFamilyId(airDevice.ID);
                InsertAirDeviceProductCodes(airDeviceVariant.ProductCodes);

                InsertAirDeviceDimData(RecordType.Variant, airDevice.AirDeviceDimData, airDeviceVariant.AirDeviceDimData);
                InsertAirDeviceDpCurve(airDeviceVariant.DpCurve);
                InsertAirDeviceADpCurves(airDeviceVariant.ADpCurves);
                // The exponent check uses the variant's dimension data when it has some, and the
                // family's otherwise.
                InsertAirDpExponent(airDeviceVariant.AirDpExponent, (airDeviceVariant.AirDeviceDimData == null) ? airDevice.AirDeviceDimData : airDeviceVariant.AirDeviceDimData);

                InsertAirDeviceQvDpLwPoints(airDeviceVariant.SoundGeneration);
                InsertSoundAttenuation(airDeviceVariant.Dlw);
                InsertAdjustableSoundAttenuation(airDeviceVariant.Adlw);
                InsertElectConnDimData(airDeviceVariant.ElectConnData);

                InsertAirDeviceVariantSingleFields(airDeviceVariant);
                SaveRecord(ref qbaseTempFile);
            }
        }

        /// <summary>
        /// Zero or a negative value writes nothing. A positive value throws when the dimension
        /// data's Function is below MODEL_FUNCTION_DYNAMIC_PRESSURE_DROP, and is stored as a float
        /// otherwise.
        /// </summary>
        private void InsertAirDpExponent(float airDpExponent, AirDeviceDimData dimData)
        {
            // air dp exponent can be given only when dp curved modeled with dynamic pressure drop
            if (airDpExponent <= 0)
            {
                return;
            }

            if (dimData.Function < (int)enModelFunction.MODEL_FUNCTION_DYNAMIC_PRESSURE_DROP)
            {
                throw new Exception("air dp exponent can't be given when dp curved modeled with static pressure drop.'");
            }

            if (!qbaseTempFile.setFloat((short)QPDAttributeId.qAID_AIR_DP_EXPONENT, airDpExponent))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Writes every variant ID, in list order, as the family's size list.
        /// GetVariantRecordInfoWithProductCode later turns a position in this list into
        /// VariantSizeIndex. A null or empty list throws.
        /// </summary>
        private void InsertVariantIDsToSizeList(List<AirDeviceVariant> airDeviceVariantsList)
        {
            if (airDeviceVariantsList == null || airDeviceVariantsList.Count == 0)
            {
                throw new Exception(string.Empty);
            }

            string[] variantSizeList = new string[airDeviceVariantsList.Count];
            int cnt = 0;
            foreach (AirDeviceVariant variant in airDeviceVariantsList)
            {
                variantSizeList[cnt] = variant.ID;
                cnt++;
            }

            if (!qbaseTempFile.setStrArray((short)QPDAttributeId.qAID_WIP_ATD_SIZE_LIST, variantSizeList))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Stores the single reference point, FlowRef and DpRef, as a one-element array. A null
        /// curve writes nothing.
        /// </summary>
        private void InsertAirDeviceDpCurve(DpCurve pressureCurveIn)
        {
            if (pressureCurveIn == null)
            {
                return;
            }

            CDpCurve[] dpCurveArr = new CDpCurve[1];
            CDpCurve dpCurve = new CDpCurve();
            dpCurve.Qv = pressureCurveIn.FlowRef;
            dpCurve.Dp = pressureCurveIn.DpRef;
            dpCurveArr[0] = dpCurve;
            if (!qbaseTempFile.setStructArray((short)QPDAttributeId.qAID_DP_CURVE, (Array)dpCurveArr))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Each adjustment setting becomes one CaDpCurves entry, in list order, with its reference
        /// flow and pressure. ModifyRecordAdpCurvesData later searches these entries by a.
        /// </summary>
        private void InsertAirDeviceADpCurves(List<ADpCurve> aDpCurves)
        {
            if (aDpCurves == null || aDpCurves.Count == 0)
            {
                return;
            }

            CaDpCurves[] aDpCurvesArr = new CaDpCurves[aDpCurves.Count];
            for (int index = 0; index < aDpCurves.Count; index++)
            {
                aDpCurvesArr[index] = new CaDpCurves
                {
                    a = aDpCurves[index].Adjustment,
                    Dp = aDpCurves[index].DpRef,
                    Qv = aDpCurves[index].FlowRef,
                };
            }

            if (!qbaseTempFile.setStructArray((short)QPDAttributeId.qAID_ADP_CURVES, (Array)aDpCurvesArr))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Stores the sound generation points in list order as the QDPLW array. Each point carries
        /// flow, pressure drop and the eight band levels from 63 to 8000.
        /// </summary>
        private void InsertAirDeviceQvDpLwPoints(List<QvDpLwPoint> soundGenPointsList)
        {
            if (soundGenPointsList == null || soundGenPointsList.Count == 0)
            {
                return;
            }

            CQvDpLwPoints[] soundGenPointsArr = new CQvDpLwPoints[soundGenPointsList.Count];
            int index = 0;
            foreach (QvDpLwPoint soundGenPoint in soundGenPointsList)
            {
                soundGenPointsArr[index] = new CQvDpLwPoints
                {
                    Qv = soundGenPoint.Flow,
                    Dp = soundGenPoint.Dp,
                    Lw63 = soundGenPoint.Lw63,
                    Lw125 = soundGenPoint.Lw125,
                    Lw250 = soundGenPoint.Lw250,
                    Lw500 = soundGenPoint.Lw500,
                    Lw1000 = soundGenPoint.Lw1000,
                    Lw2000 = soundGenPoint.Lw2000,
                    Lw4000 = soundGenPoint.Lw4000,
                    Lw8000 = soundGenPoint.Lw8000
                };
                index++;
            }

            if (!qbaseTempFile.setStructArray((short)QPDAttributeId.qAID_QDPLW, (Array)soundGenPointsArr))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Writes the eight attenuation values as one struct, taking the point's Lw fields as the
        /// dLw values. Null writes nothing.
        /// </summary>
        private void InsertSoundAttenuation(QvDpLwPoint dLw)
        {
            if (dLw == null)
            {
                return;
            }

            CdLw soundAttenuation = new CdLw();
            soundAttenuation.dLw63 = dLw.Lw63;
            soundAttenuation.dLw125 = dLw.Lw125;
            soundAttenuation.dLw250 = dLw.Lw250;
            soundAttenuation.dLw500 = dLw.Lw500;
            soundAttenuation.dLw1000 = dLw.Lw1000;
            soundAttenuation.dLw2000 = dLw.Lw2000;
            soundAttenuation.dLw4000 = dLw.Lw4000;
            soundAttenuation.dLw8000 = dLw.Lw8000;

            if (!qbaseTempFile.setStruct((short)QPDAttributeId.qAID_DLW, (object)soundAttenuation))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Writes one CadLw entry per adjustment setting, each holding a and eight band values.
        /// Null or empty writes nothing.
        /// </summary>
        private void InsertAdjustableSoundAttenuation(List<ADlw> soundAttenuationList)
        {
            if (soundAttenuationList == null || soundAttenuationList.Count == 0)
            {
                return;
            }

            CadLw[] soundAttenuationArr = new CadLw[soundAttenuationList.Count];
            int index = 0;
            foreach (ADlw soundAttenuation in soundAttenuationList)
            {
                soundAttenuationArr[index] = new CadLw
                {
                    a = soundAttenuation.Adjustment,
                    dLw63 = soundAttenuation.Lw63,
                    dLw125 = soundAttenuation.Lw125,
                    dLw250 = soundAttenuation.Lw250,
                    dLw500 = soundAttenuation.Lw500,
                    dLw1000 = soundAttenuation.Lw1000,
                    dLw2000 = soundAttenuation.Lw2000,
                    dLw4000 = soundAttenuation.Lw4000,
                    dLw8000 = soundAttenuation.Lw8000
                };
                index++;
            }

            if (!qbaseTempFile.setStructArray((short)QPDAttributeId.qAID_ADLW, (Array)soundAttenuationArr))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Writes the family-only strings plus a fixed SIZING_MODE_AUTO. The || chain stops at the
        /// first failed write and throws.
        /// </summary>
        private void InsertAirDeviceFamilySingleFields(AirDevice airDevice)
        {
            if (!qbaseTempFile.setStr((short)QPDAttributeId.qAID_INSTALLATION_DEFINITION, airDevice.InstallationDefinition) ||
                !qbaseTempFile.setStr((short)QPDAttributeId.qAID_MANUFACTURER, airDevice.Manufacturer) ||
                !qbaseTempFile.setStr((short)QPDAttributeId.qAID_WIP_QPD_EXCLUDE_APPLICATION, airDevice.MarketAreas) ||
                !qbaseTempFile.setShort((short)QPDAttributeId.qAID_SIZING_MODE, (short)(enSizingMode.SIZING_MODE_AUTO)))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// The variant's geometry model parameters are its only required single field.
        /// </summary>
        private void InsertAirDeviceVariantSingleFields(AirDeviceVariant airDeviceVariant)
        {
            if (!qbaseTempFile.setStr((short)QPDAttributeId.qAID_QMODEL_PARAMS, airDeviceVariant.GeometryModelParams))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Family records get the family dimensions with D1 and D2 set to 0. Variant records get a
        /// copy of their own dimensions, or of the family's when they have none. Nothing is written
        /// when both are null, and the result is stored as a one-element array.
        /// </summary>
        private void InsertAirDeviceDimData(RecordType recordType, AirDeviceDimData familyDimData, AirDeviceDimData variantDimData)
        {
            if (familyDimData == null &&
                variantDimData == null)
            {
                return;
            }

            AirDeviceDimData dimData = null;
            if (recordType == RecordType.Family)
            {
                dimData = new AirDeviceDimData(familyDimData)
                {
                    D1 = 0,
                    D2 = 0
                };
            }
            else if (recordType == RecordType.Variant)
            {
                if (variantDimData == null)
                {
                    dimData = new AirDeviceDimData(familyDimData);
                }
                else
                {
                    dimData = new AirDeviceDimData(variantDimData);
                }
            }

            CAirDeviceDimData[] airDeviceDimData = new CAirDeviceDimData[1];
            var cWrapperEntity = new CAirDeviceDimData
            {
                Fnc = dimData.Function,
                d1 = dimData.D1,
                d2 = dimData.D2,
                qvmin = dimData.FlowMin,
                qvmax = dimData.FlowMax,
                dpmin = dimData.DpMin,
                dpmax = dimData.DpMax
            };
            airDeviceDimData[0] = cWrapperEntity;
            if (!qbaseTempFile.setStructArray((short)QPDAttributeId.qAID_AIR_DEV_DIM_DATA, airDeviceDimData))
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Writes one link per market area found in dictWeblinkAID; unknown areas are skipped, and
        /// only a failed ALL write throws. A non-null list without an ALL entry throws after the
        /// loop. A null list writes nothing.
        /// </summary>
        private void InsertAirDeviceWebLinks(List<MarketAreaWebLink> webLinkList)
        {
            if (webLinkList == null)
            {
                return;
            }

            bool marketAreAllFound = false;

            foreach (MarketAreaWebLink webLink in webLinkList)
            {
                if (webLink.MarketArea == "ALL")
                {
                    marketAreAllFound = true;
                }

                short qpdAID = 0;

                if (dictWeblinkAID.TryGetValue(webLink.MarketArea, out qpdAID))
                {
                    bool isPartialOk = qbaseTempFile.setStr(qpdAID, webLink.WebLink);

                    if (webLink.MarketArea == "ALL" && !isPartialOk)
                    {
                        throw new Exception(string.Empty);
                    }
                }
            }
            if (!marketAreAllFound)
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Writes the same model id to both QMODEL_ID and QMODEL_ID_13. GetQmodelStreamForRecord
        /// reads the _13 attribute first.
        /// </summary>
        private void InsertAirDeviceModelId(string geomModelId)
        {
            if (!qbaseTempFile.setStr((short)QPDAttributeId.qAID_QMODEL_ID, geomModelId))
            {
                throw new Exception(String.Empty);
            }

            if (!qbaseTempFile.setStr((short)QPDAttributeId.qAID_QMODEL_ID_13, geomModelId))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Links a variant record to its family through the family ID.
        /// </summary>
        private void InsertAirDeviceQpdFamilyId(string qpdId)
        {
            if (!qbaseTempFile.setStr((short)QPDAttributeId.qAID_FAMILY_ID, qpdId))
            {
                throw new Exception(String.Empty);
            }
        }

        /// <summary>
        /// Requires at least one entry with Area ALL and throws before writing anything otherwise.
        /// Codes whose area is not in dictProductCodeAID are skipped.
        /// </summary>
        private void InsertAirDeviceProductCodes(List<ProductCode> productCodeList)
        {
            if (productCodeList == null ||
                productCodeList.Count == 0 ||
                !productCodeList.Exists(pCode => pCode.Area == "ALL"))
            {
                throw new Exception(string.Empty);
            }

            foreach (ProductCode pCode in productCodeList)
            {
                short productAttrId = 0;
                if (dictProductCodeAID.TryGetValue(pCode.Area, out productAttrId))
                {
                    // All market areas product code must be written to record
                    if (pCode.Area == "ALL")
                    {
                        // The ALL code is written twice: here to PRODUCT_CODE_ALL, and below to
                        // PRODUCT_CODE through the dictionary.
                        if (!qbaseTempFile.setStr((short)QPDAttributeId.qAID_PRODUCT_CODE_ALL, pCode.Value))
                        {
                            throw new Exception();
                        }
                    }
                    // All market areas included product codes must be written to record, 
                    //  because record searching and copying context is depend on qAID_PRODUCT_CODE and it's family id
                    if (!qbaseTempFile.setStr(productAttrId, pCode.Value))
                    {
                        throw new Exception();
                    }
                }
            }
        }

        /// <summary>
        /// Writes descriptions only for languages in dictLanguageDescriptionAID. Write results are
        /// ignored, so a failed description does not stop record creation.
        /// </summary>
        private void InsertAirDeviceDescriptions(List<ProductDescription> descriptionList)
        {
            if (descriptionList == null || descriptionList.Count == 0)
            {
                return;
            }

            // not all descriptions are required
            foreach (ProductDescription descr in descriptionList)
            {
                short descrAttrId = 0;
                if (dictLanguageDescriptionAID.TryGetValue(descr.Language, out descrAttrId))
                {
                    qbaseTempFile.setStr(descrAttrId, descr.Description);
                }
            }
        }

        /// <summary>
        /// Finds the family record in source by the device's ALL product code. It copies the
        /// family's ID, installation definition, model ids, size list and sizing mode into the
        /// device and the ref parameters. A missing installation definition falls back to CH. Other
        /// missing values throw, and the model ids throw only when both are empty.
        /// </summary>
        private void GetAtdFamilyRecordInfoWithProductCode(ref CQbaseFile source,
                                                           uint qpdClass,
                                                           ref AirDevice airDevice,
                                                           ref string qmodelId,
                                                           ref string qmodelId13,
                                                           ref string[] familySizeList)
        {
            // The empty second criterion adds a sizing-mode filter with an empty operator, as in
            // CopyHoodRecords.
            var criterias = new List<string> { airDevice.GetAirDeviceProductCodeAll(), string.Empty };
            FetchDatabaseRecord(ref source, criterias, qpdClass);

            // Get id
            string id = string.Empty;
            if (!source.getObjId(ref id))
            {
                throw new Exception("Product not found.");
            }
            airDevice.ID = id;

            // Get family size list
            if (!source.getStrArray((short)QPDAttributeId.qAID_WIP_ATD_SIZE_LIST, ref familySizeList))
            {
                throw new Exception("Family variant list not found.");
            }

            string family_insDef = string.Empty;
            // Get IDF
            if (!source.getStr((short)QPDAttributeId.qAID_INSTALLATION_DEFINITION, ref family_insDef))
            {
                airDevice.InstallationDefinition = "CH";
            }
            else
            {
                airDevice.InstallationDefinition = family_insDef;
            }

            // Get qmodel ids
            source.getStr((short)QPDAttributeId.qAID_QMODEL_ID_13, ref qmodelId13);
            source.getStr((short)QPDAttributeId.qAID_QMODEL_ID, ref qmodelId);
            if (String.IsNullOrEmpty(qmodelId13) && String.IsNullOrEmpty(qmodelId))
            {
                throw new Exception("Model not found.");
            }

            // Get sizing mode
            short sizingMode = 0;
            if (!source.getShort((short)QPDAttributeId.qAID_SIZING_MODE, ref sizingMode))
            {
                throw new Exception("Sizing mode not found.");
            }
            airDevice.SizingMode = sizingMode;
        }

        /// <summary>
        /// Fetches the selected variant by its ALL product code, with "!" as the sizing-mode filter
        /// operator. It stores the variant's ID and model parameters on the device, copies any
        /// device type, then sets VariantSizeIndex to the ID's position in sizeList. Example:
        /// sizeList A, B, C with ID B gives index 1; an ID not in the list throws.
        /// </summary>
        private void GetVariantRecordInfoWithProductCode(ref CQbaseFile source, ref AirDevice airDevice, uint qpdClass, string[] sizeList)
        {
            List<string> criterias = new List<string> { airDevice.GetSelectedVariantProductCodeAll(), "!" };
            FetchDatabaseRecord(ref source, criterias, qpdClass);

            // Get id
            string id = string.Empty;
            if (!source.getObjId(ref id))
            {
                throw new Exception("Product not found.");
            }
            airDevice.SetSelectedVariantId(id);

            // Get qmodel params
            string qmodelParameters = string.Empty;
            if (!source.getStr((short)QPDAttributeId.qAID_QMODEL_PARAMS, ref qmodelParameters))
            {
                throw new Exception("Model parameters not found.");
            }
            airDevice.Variants[airDevice.GetSelectedVariantIndex()].GeometryModelParams = qmodelParameters;

            string family_devType = null;
            // The device type is optional; a failed read leaves DeviceType unchanged.
            if (source.getStr((short)QPDAttributeId.qAID_DEVICE_TYPE, ref family_devType))
            {
                     airDevice.DeviceType = family_devType;
            }

            // Compare id to sizelist to get index
            bool sizeListSearchOk = false;
            uint index = 0;
            foreach (string size in sizeList)
            {
                if (id == size)
                {
                    sizeListSearchOk = true;
                    airDevice.VariantSizeIndex = index;
                    break;
                }
                ++index;
            }

            if (!sizeListSearchOk)
            {
                throw new Exception("Product not found.");
            }
        }

        /// <summary>
        /// Looks for MagiQPD.ddq and the Models folder next to the running assembly. Every lookup
        /// dictionary is filled before QpdSrv.init is called with that folder.
        /// </summary>
        public QPDManager()
        {
            var runLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // GetDirectoryName returns no trailing separator, so one is added before file names
            // are appended.
            if (runLocation.EndsWith(@"\") == false)
            {
                runLocation += @"\";
            }

            DdqFileName = runLocation + @"MagiQPD.ddq";
            QmdPath =  runLocation + @"Models\";

            InitLanguageDescriptionAidDictionary();
            InitProductClassCidDictionary();
            InitPartClassDictionary();
            InitProductCodeAIDDictionary();
            InitWeblinkAIDDictionary();

            QpdSrv.init(runLocation, string.Empty, string.Empty);
        }

        /// <summary>
        /// Records only the two file names used by OpenDatabase. The lookup dictionaries, QmdPath
        /// and QpdSrv.init stay unset, so methods that read those maps need an instance from the
        /// parameterless constructor.
        /// </summary>
        public QPDManager(string ddqFileName, string qpdFileName)
        {
            DdqFileName = ddqFileName;
            QpdFileName = qpdFileName;
        }

        /// <summary>
        /// Set only by the constructors; every openDatabase call in this class passes it together
        /// with the .qpd path.
        /// </summary>
        public string DdqFileName { get; private set; }
        /// <summary>
        /// Each OpenTempDb call replaces it, so only the latest temp file is reachable through this
        /// instance.
        /// </summary>
        public string TempQpdFileName { get; set; }
        public string SourceQpdFileName { get; set; }
        public string QpdFileName { get; set; }
        public string QmdPath { get; set; }        

        /// <summary>
        /// GetTempFileName creates an empty .tmp file. That name with a .qpd extension becomes a
        /// new database, and the .tmp file is then deleted. The new path is stored both on this
        /// instance and on the device.
        /// </summary>
        public void OpenTempDb(ref AirDevice airDevice)
        {
            try
            {
                // Create temporary file
                string tempFile = Path.GetTempFileName();
                TempQpdFileName = Path.ChangeExtension(tempFile, ".qpd");
                CreateOpenDatabase(Mode.NewDB, ref qbaseTempFile, TempQpdFileName);
                File.Delete(tempFile);
                airDevice.QpdTempFileName = TempQpdFileName;
            }
            catch
            {
                throw new Exception("Database handling error (1).");
            }
        }

        /// <summary>
        /// Same steps as the air device overload, but the path goes to the shunt's QpdFileName. A
        /// failure here is reported as error (2).
        /// </summary>
        public void OpenTempDb(ref Shunt shunt)
        {
            try
            {
                // Create temporary file
                string tempFile = Path.GetTempFileName();
                TempQpdFileName = Path.ChangeExtension(tempFile, ".qpd");
                CreateOpenDatabase(Mode.NewDB, ref qbaseTempFile, TempQpdFileName);
                File.Delete(tempFile);
                shunt.QpdFileName = TempQpdFileName;
            }
            catch
            {
                throw new Exception("Database handling error (2).");
            }
        }

        /// <summary>
        /// Matches typeof(T) exactly against Shunt, AirDevice and Hood. A derived type, or any
        /// other T, still gets a temp database, but no file name is set on the object.
        /// </summary>
        public void OpenTempDb<T>(ref T obj)
        {
            try
            {
                // Create temporary file
                var tempFile = Path.GetTempFileName();
                TempQpdFileName = Path.ChangeExtension(tempFile, ".qpd");
                CreateOpenDatabase(Mode.NewDB, ref qbaseTempFile, TempQpdFileName);
                File.Delete(tempFile);

                // Protective way to set qpd file names
                if (typeof(T) == typeof(Shunt))
                {
                    var shunt = obj as Shunt;
                    if (shunt != null)
                    {
                        shunt.QpdFileName = TempQpdFileName;
                    }
                }
                else if (typeof(T) == typeof(AirDevice))
                {
                    var airDev = obj as AirDevice;
                    if (airDev != null)
                    {
                        airDev.QpdTempFileName = TempQpdFileName;
                    }
                }
                else if (typeof(T) == typeof(Hood))
                {
                    var hood = obj as Hood;
                    if (hood != null)
                    {
                        hood.QpdFileName = TempQpdFileName;
                    }
                }
            }
            catch
            {
                throw new Exception("Database handling error (3).");
            }
        }

        /// <summary>
        /// Opens a separate handle on the file, serialises it into a new MemoryStream and closes
        /// it. The non-short-circuit &amp; runs all three calls even when one fails, and any false
        /// result then throws.
        /// </summary>
        public MemoryStream GetDatabaseStream(string fileName)
        {
            MemoryStream writeStream = new MemoryStream();
            CQbaseFile database = new CQbaseFile();
            if (!(database.openDatabase(DdqFileName, fileName) & database.writeStreamBuffer(ref writeStream) & database.closeDatabase()))
            {
                throw new Exception();
            }
            return writeStream;
        }

        /// <summary>
        /// Opens as the source the first .qpd file that GetFiles returns from the top level of
        /// databasePath. An empty folder makes files[0] throw, and a missing folder throws too;
        /// both are reported as the source database error.
        /// </summary>
        public void OpenDb(string databasePath)
        {
            try
            {
                string[] files = Directory.GetFiles(databasePath, "*.qpd", SearchOption.TopDirectoryOnly);
                if (!string.IsNullOrEmpty(files[0]))
                {
                    SourceQpdFileName = files[0];
                    CreateOpenDatabase(Mode.OpenDB, ref qbaseSourceFile, SourceQpdFileName);
                }
                else
                {
                    throw new Exception();
                }   
            }
            catch
            {
                throw new Exception("Error in source database handling.");
            }
        }

        /// <summary>
        /// Closes only the temp database. A null temp file throws inside the try and is reported as
        /// error (4).
        /// </summary>
        public void CloseDB()
        {
            try
            {
                if (!qbaseTempFile.closeDatabase())
                {
                    throw new Exception(String.Empty);
                }
            }
            catch(Exception)
            {
                throw new Exception("Database handling error (4).");
            }
        }

        /// <summary>
        /// A null name is ignored, and File.Delete does nothing for a file that does not exist.
        /// </summary>
        public void DeleteDB(string qpdFileName)
        {
            try
            {
                if (qpdFileName != null)
                {
                    File.Delete(qpdFileName);
                }
            }
            catch
            {
                throw new Exception("Database handling error (5).");
            }
        }

        /// <summary>
        /// Opens QpdFileName as the source and returns the wrapper's result instead of throwing.
        /// </summary>
        public bool OpenDatabase()
        {
            qbaseSourceFile = new CQbaseFile();
            return qbaseSourceFile.openDatabase(DdqFileName, QpdFileName);
        }

        /// <summary>
        /// Searches by product code, adding the application id when qpdExcludeApplication is not
        /// empty. Returns the record ID, or an empty string.
        /// </summary>
        public string FindRecordIDWithProductCode(string productCode, string className, bool isVariant = false, string qpdExcludeApplication = "")
        {
            Dictionary<short, string> searchCriteria = new Dictionary<short, string>();
            searchCriteria.Add((short)QPDAttributeId.qAID_PRODUCT_CODE, productCode);

            if (qpdExcludeApplication != string.Empty)
            {
               searchCriteria.Add((short)QPDAttributeId.qAID_APPLICATION_ID, qpdExcludeApplication);
            }

            return FindRecord(searchCriteria, className);
        }

        /// <summary>
        /// Runs an equality search in the class named className and returns the ID of the record it
        /// finds. An unknown class name, no match or any exception gives an empty string, so
        /// callers cannot tell these cases apart. The found record stays current for later
        /// attribute and struct reads.
        /// </summary>
        public string FindRecord(Dictionary<short, string> searchCriteria, string className)
        {
            UInt32 classId = 0;
            try
            {
                if (dictProductClassCID.TryGetValue(className, out classId))
                {
                    if (!FetchDatabaseRecord(ref qbaseSourceFile, searchCriteria, classId))
                    {
                        throw new Exception("Product not found.");
                    }

                    string id = string.Empty;
                    if (!qbaseSourceFile.getObjId(ref id))
                    {
                        throw new Exception("Product not found.");
                    }

                    return id;
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Makes the record with this class and ID current in the source, ready for the getters
        /// below.
        /// </summary>
        public bool FetchEqualRec(uint partClassId, string id)
        {
            return qbaseSourceFile.fetchEqualRec(partClassId, id);
        }

        public bool GetClassId(ref UInt32 classId)
        {
            return qbaseSourceFile.getClassId(ref classId);
        }

        public bool CloseDatabase()
        {
            return qbaseSourceFile.closeDatabase();
        }

        /// <summary>
        /// Parses the name against TorviLix.partClassId, not the Magiqpd enum aliased at the top.
        /// An unknown name makes Enum.Parse throw ArgumentException.
        /// </summary>
        public int GetPartClassId(string partClassId)
        {
            return (int)Enum.Parse(typeof(TorviLix.partClassId), partClassId);
        }

        /// <summary>
        /// Reads from the source's current record; a missing attribute gives an empty string.
        /// </summary>
        public string GetStringAttribute(short attributeId)
        {
            return GetDbStringAttributeSilent(qbaseSourceFile, attributeId);
        }

        /// <summary>
        /// Fetches the record and takes its model id from QMODEL_ID_13, or from QMODEL_ID when that
        /// is empty. It then returns the attachment of that model record, leaving the model record
        /// current. Any miss returns the empty stream created at the start.
        /// </summary>
        public MemoryStream GetQmodelStreamForRecord(UInt32 classId, string recordID)
        {
            var streamResult = new MemoryStream();
            if (FetchEqualRec(classId, recordID))
            {
                string qmodelId = string.Empty;
                qmodelId = GetDbStringAttributeSilent(qbaseSourceFile, (short)QPDAttributeId.qAID_QMODEL_ID_13);
                if (qmodelId == string.Empty)
                {
                    qmodelId = GetDbStringAttributeSilent(qbaseSourceFile, (short)QPDAttributeId.qAID_QMODEL_ID);
                }
                if (qmodelId != string.Empty)
                {
                    if (FetchEqualRec((uint)MagiqpdClass.MAGIQPD_QMODEL, qmodelId))
                    {
                        qbaseSourceFile.getAttachment(ref streamResult);
                        return streamResult;
                    }
                }
            }
            return streamResult;
        }

        /// <summary>
        /// Reads the dimension data of the current source record. A d2 of 0 gives shape 0 with dim1
        /// = d1 and dim2 untouched; otherwise shape 1 with both sizes. Example: d1 160 and d2 0
        /// give shape 0 and dim1 160. Returns true even when there is no data, leaving the ref
        /// values as passed.
        /// </summary>
        public bool GetConnectionInfoFromAirDeviceDimData(ref int shapeID, ref double dim1, ref double dim2)
        {
            CAirDeviceDimData airDevDimData = (CAirDeviceDimData)qbaseSourceFile.getStruct((short)QPDAttributeId.qAID_AIR_DEV_DIM_DATA,
                                                                        typeof(Magiqpd.CAirDeviceDimData));
            if (airDevDimData != null)
            {
                if (airDevDimData.d2 == 0)
                {
                    shapeID = 0; // Circular
                    dim1 = airDevDimData.d1;
                }
                else
                {
                    shapeID = 1; // Rectangular
                    dim1 = airDevDimData.d1;
                    dim2 = airDevDimData.d2;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a DpCurve holding the current record's reference flow and pressure, or a default
        /// DpCurve when the attribute is absent.
        /// </summary>
        public DpCurve GetDpCurveAttribute()
        {
            DpCurve aResult = new DpCurve();
            CDpCurve dpCurve = (CDpCurve)qbaseSourceFile.getStruct((short)QPDAttributeId.qAID_DP_CURVE, typeof(CDpCurve));
            if (dpCurve != null)
            {
                aResult.FlowRef = dpCurve.Qv;
                aResult.DpRef = dpCurve.Dp;
            }
            return aResult;
        }

        /// <summary>
        /// Returns the eight attenuation values in band order, 63 to 8000, or null when the current
        /// record has none.
        /// </summary>
        public List<double> GetAttenuationAttribute()
        {
            List<double> aResult = new List<double>();
            CdLw attenuation = (CdLw)qbaseSourceFile.getStruct((short)QPDAttributeId.qAID_DLW, typeof(CdLw));
            if (attenuation != null)
            {
                aResult.Add(attenuation.dLw63);
                aResult.Add(attenuation.dLw125);
                aResult.Add(attenuation.dLw250);
                aResult.Add(attenuation.dLw500);
                aResult.Add(attenuation.dLw1000);
                aResult.Add(attenuation.dLw2000);
                aResult.Add(attenuation.dLw4000);
                aResult.Add(attenuation.dLw8000);
                return aResult;
            }
            return null;
        }

        /// <summary>
        /// Converts every QDPLW entry of the current record into a QvDpLwPoint, in stored order.
        /// </summary>
        public List<QvDpLwPoint> GetSoundGenerationAttribute()
        {

            List<double> aResult = new List<double>();
            List<QvDpLwPoint> qvDpLw = new List<QvDpLwPoint>();
            CQvDpLwPoints[] soundArr =
                (CQvDpLwPoints[])qbaseSourceFile.getStructArray((short)QPDAttributeId.qAID_QDPLW, typeof(CQvDpLwPoints));
            foreach (CQvDpLwPoints qvdplw in soundArr)
            {
                QvDpLwPoint aQvdplw = new QvDpLwPoint();
                aQvdplw.Flow = qvdplw.Qv;
                aQvdplw.Dp = qvdplw.Dp;
                aQvdplw.Lw63 = qvdplw.Lw63;
                aQvdplw.Lw125 = qvdplw.Lw125;
                aQvdplw.Lw250 = qvdplw.Lw250;
                aQvdplw.Lw500 = qvdplw.Lw500;
                aQvdplw.Lw1000 = qvdplw.Lw1000;
                aQvdplw.Lw2000 = qvdplw.Lw2000;
                aQvdplw.Lw4000 = qvdplw.Lw4000;
                aQvdplw.Lw8000 = qvdplw.Lw8000;
                qvDpLw.Add(aQvdplw);
            }
            return qvDpLw;
        }

        /// <summary>
        /// An unknown class name gives null, the Value of the default KeyValuePair.
        /// </summary>
        public string GetPartClassIdString(string partClass)
        {
            return this.dictPartClass.FirstOrDefault(p => p.Key == partClass).Value;
        }

        /// <summary>
        /// Replaces qbaseFile with a new CQbaseFile before opening, so the caller's field holds the
        /// new handle even when opening fails. Any failure is reported as error (6).
        /// </summary>
        private void CreateOpenDatabase(Mode mode, ref CQbaseFile qbaseFile, string qbaseFileName)
        {
            try
            {
                qbaseFile = new CQbaseFile();

                if (mode == Mode.NewDB)
                {
                    if (!qbaseFile.openDatabase(DdqFileName, qbaseFileName, true))
                    {
                        throw new Exception();
                    }
                }
                else //Mode.OpenDB
                {
                    if (!qbaseFile.openDatabase(DdqFileName, qbaseFileName))
                    {
                        throw new Exception();
                    }
                }
            }
            catch
            {
                throw new Exception("Database handling error (6).");
            }
        }

        /// <summary>
        /// Builds a model record in temp with the model bytes as its attachment. An empty
        /// model64BitEncoded reads QmdPath + id + .qmd from disk; any other value is
        /// Base64-decoded.
        /// </summary>
        private void CreateQModelRecord(string qmodelId, string model64BitEncoded="")
        {
           byte[] bytes = null;
            if (model64BitEncoded == string.Empty)
            {
                using (FileStream fileStream = new FileStream(QmdPath + qmodelId + ".qmd", FileMode.Open, FileAccess.Read))
                {
                    bytes = new byte[fileStream.Length];
                    fileStream.Read(bytes, 0, (int)fileStream.Length);
                }
            } 
            else
            {
                bytes = Convert.FromBase64String(model64BitEncoded);
            }
            using (var attachmentStream = new MemoryStream(bytes))
            {
                CreateRecord(ref qbaseTempFile, (uint)MagiqpdClass.MAGIQPD_QMODEL, qmodelId);
                SetAttachment(attachmentStream);
                SaveRecord(ref qbaseTempFile);
            } 
        }

        private void InitWeblinkAIDDictionary()
        {
            dictWeblinkAID = new Dictionary<string, short>
                {
                    {"ALL", (short)QPDAttributeId.qAID_WEBLINK_MASTER},
                    {"FIN", (short)QPDAttributeId.qAID_WEBLINK_FIN},
                    {"SWE", (short)QPDAttributeId.qAID_WEBLINK_SWE},
                    {"NOR", (short)QPDAttributeId.qAID_WEBLINK_NOR},
                    {"DNK", (short)QPDAttributeId.qAID_WEBLINK_DNK},
                    {"GBR", (short)QPDAttributeId.qAID_WEBLINK_GBR}
                };
        }

        private void InitProductCodeAIDDictionary()
        {
            dictProductCodeAID = new Dictionary<string, short>
                {
                    {"ALL", (short)QPDAttributeId.qAID_PRODUCT_CODE},
                    {"FIN", (short)QPDAttributeId.qAID_PRODUCT_CODE_FIN},
                    {"SWE", (short)QPDAttributeId.qAID_PRODUCT_CODE_SWE},
                    {"NOR", (short)QPDAttributeId.qAID_PRODUCT_CODE_NOR},
                    {"DNK", (short)QPDAttributeId.qAID_PRODUCT_CODE_DNK},
                    {"GBR", (short)QPDAttributeId.qAID_PRODUCT_CODE_GBR}
                };
        }

        private void InitProductClassCidDictionary()
        {
            // Keys are the class names that device objects carry. CreateShuntRecords passes
            // hShuntStationType directly.
            dictProductClassCID = new Dictionary<string, uint>
                {
                    {"dOutdoorType", (uint)MagiqpdClass.MAGIQPD_OUTDOOR},
                    {"dExhaustType", (uint)MagiqpdClass.MAGIQPD_EXHAUST},
                    {"dExtractType", (uint)MagiqpdClass.MAGIQPD_EXTRACT},
                    {"dOtherComponentType", (uint)MagiqpdClass.MAGIQPD_OTHER},
                    {"dSupplyType", (uint)MagiqpdClass.MAGIQPD_SUPPLY},
                    {"dSilencerType", (uint)MagiqpdClass.MAGIQPD_SILENCER},
                    {"hShuntStationType", (uint)MagiqpdClass.MAGIQPD_SHUNTSTATION},
                    {"dFlowDamperType", (uint)MagiqpdClass.MAGIQPD_FLOWDAMPER},
                    {"dFireDamperType", (uint)MagiqpdClass.MAGIQPD_FIREDAMPER},
                    {"CoolingBeamType", (uint)MagiqpdClass.MAGIQPD_COOLINGBEAM}
                };
        }

        private void InitPartClassDictionary()
        {
            // Unlike dictProductClassCID, it has no shunt-station or other-component entry, so
            // those classes get no part class name from SetAirDevicePartClassName.
            dictPartClass = new Dictionary<string, string>
                {
                    {"dOutdoorType", Enum.GetName(typeof(partClassId), partClassId.PARTCLASS_MAGIQPD_OUTDOOR)},
                    {"dExhaustType", Enum.GetName(typeof(partClassId), partClassId.PARTCLASS_MAGIQPD_EXHAUST)},
                    {"dExtractType", Enum.GetName(typeof(partClassId), partClassId.PARTCLASS_MAGIQPD_EXTRACT)},
                    {"dSupplyType", Enum.GetName(typeof(partClassId), partClassId.PARTCLASS_MAGIQPD_SUPPLY)},
                    {"dSilencerType", Enum.GetName(typeof(partClassId), partClassId.PARTCLASS_MAGIQPD_SILENCER)},
                    {"dFlowDamperType", Enum.GetName(typeof(partClassId), partClassId.PARTCLASS_MAGIQPD_FLOWDAMPER)},
                    {"dFireDamperType", Enum.GetName(typeof(partClassId), partClassId.PARTCLASS_MAGIQPD_FIREDAMPER)},
                    {"CoolingBeamType", Enum.GetName(typeof(partClassId), partClassId.PARTCLASS_MAGIQPD_COOLINGBEAM)},
                };
        }

        private void InitLanguageDescriptionAidDictionary()
        {
            dictLanguageDescriptionAID = new Dictionary<string, short>
            {
                { "FIN", (short)QPDAttributeId.qAID_DESCRIPTION_FIN },
                { "SWE", (short)QPDAttributeId.qAID_DESCRIPTION_SWE },
                { "NOR", (short)QPDAttributeId.qAID_DESCRIPTION_NOR },
                { "DNK", (short)QPDAttributeId.qAID_DESCRIPTION_DNK },
                { "GBR", (short)QPDAttributeId.qAID_DESCRIPTION_GBR },
            };
        }

        /// <summary>
        /// Resolves a class name through dictProductClassCID and creates a record with that ID in
        /// targetFile; the following inserts then write to it. An unknown name or a failed create
        /// throws.
        /// </summary>
        private void CreateRecord(ref CQbaseFile targetFile, string classId, string recId)
        {
            UInt32 qpdClass = 0;
            if (dictProductClassCID.TryGetValue(classId, out qpdClass))
            {
                if (!targetFile.createRec(qpdClass, recId))
                {
                    throw new Exception(string.Empty);
                }
            }
            else
            {
                // Class id missing
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Same as the name-based overload, but takes the class number directly, as
        /// CreateQModelRecord does for model records.
        /// </summary>
        private void CreateRecord(ref CQbaseFile targetFile, uint classId, string recId)
        {
            if (!targetFile.createRec(classId, recId))
            {
                throw new Exception(string.Empty);
            }
        }

        private void SetAttachment(MemoryStream ms)
        {
            // asetetaan tiedosto
            if (!qbaseTempFile.setAttachment(ms))
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Commits the current record and throws if the wrapper reports failure.
        /// </summary>
        private void SaveRecord(ref CQbaseFile qbaseFile)
        {
            if (!qbaseFile.saveRec())
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// The lock helpers throw on failure. CopyHoodRecords pairs its read lock with
        /// UnlockDatabase in a finally block.
        /// </summary>
        private void LockDatabaseForRead(ref CQbaseFile qbaseFile)
        {
            if (!qbaseFile.lockForRead())
            {
                throw new Exception();
            }
        }

        private void LockDatabaseForUpdate(ref CQbaseFile qbaseFile)
        {
            if (!qbaseFile.lockForUpdate())
            {
                throw new Exception();
            }
        }

        private void UnlockDatabase(ref CQbaseFile qbaseFile)
        {
            if (!qbaseFile.endLock())
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Moves the current source record into the target through an intermediate CQbRecord,
        /// resets that record, then saves the target so the copy is kept.
        /// </summary>
        private void CopyRecord(ref CQbaseFile source, ref CQbaseFile target)
        {
            CQbRecord rec = null;

            if (!source.copyRecTo(ref rec))
            {
                throw new Exception(string.Empty);
            }

            if (!target.copyRecFrom(rec))
            {
                throw new Exception(string.Empty);
            }
            rec.reset();
            // Note: copyrec requires save
            SaveRecord(ref target);
        }

        /// <summary>
        /// Renames the target's current record and saves immediately.
        /// </summary>
        private void ChangeRecordId(ref CQbaseFile file, string newId)
        {
            if (!file.setObjId(newId))
            {
                throw new Exception("Database record ID change failed");
            }
            SaveRecord(ref file);
        }

        /// <summary>
        /// Deletes by class and ID rather than the current record, then saves.
        /// </summary>
        private void DeleteRecord(ref CQbaseFile file, uint classId, string id)
        {
            if (!file.deleteRec(classId, id))
            {
                throw new Exception("Database record delete failed");
            }

            // Note: delete requires save.
            SaveRecord(ref file);
        }

        private void FetchQmodelRecord(ref CQbaseFile source, string qmodelId)
        {
            if (!source.fetchEqualRec((uint)MagiqpdClass.MAGIQPD_QMODEL, qmodelId))
            {
                throw new Exception("Model not found.");
            }
        }

        /// <summary>
        /// An empty or missing attachment is not copied, but the target record is saved either way.
        /// </summary>
        private void CopyAttachment(ref CQbaseFile source, ref CQbaseFile target)
        {
            MemoryStream ms = null;
            if (source.getAttachment(ref ms))
            {
                if (ms.Length > 0)
                {
                    if (!target.setAttachment(ms))
                    {
                        throw new Exception(string.Empty);
                    }
                }
            }
            SaveRecord(ref target);
        }

        /// <summary>
        /// Copies each record listed in sizeList by ID. The first missing ID throws and ends the
        /// loop, with the earlier copies already saved.
        /// </summary>
        private void CopyVariantRecords(ref CQbaseFile source, ref CQbaseFile target, uint qpdClass, string[] sizeList)
        {
            foreach (string size in sizeList)
            {
                FetchDatabaseRecordWithID(ref source, size, qpdClass);
                CopyRecord(ref source, ref target);
            }
        }

        /// <summary>
        /// Makes the first matching record current. It filters on product code, plus a sizing-mode
        /// filter with searchCriteria[1] as operator and an empty value. With no match it retries
        /// on PRODUCT_CODE_ALL alone, then by record ID, and throws Product not found when all
        /// three fail. Example: a code that matches no product-code attribute but equals a record
        /// ID is found by the last fetchEqualRec.
        /// </summary>
        private void FetchDatabaseRecord(ref CQbaseFile source,
                                            List<string> searchCriteria,
                                            uint magiqpdClass)
        {
            string exceptionMsg = "Product not found.";

            // Reset filters
            source.resetFilters();

            // Set product code filter
            if (!source.setFilter((short)QPDAttributeId.qAID_PRODUCT_CODE, "=", searchCriteria[0]))
            {
                throw new Exception(exceptionMsg);
            }

            // Set sizing mode filter, searchCriteria[1] is the operator
            if (searchCriteria.Count > 1)
            {
                if (!source.setFilter((short)QPDAttributeId.qAID_SIZING_MODE, searchCriteria[1], string.Empty))
                {
                    throw new Exception(exceptionMsg);
                }
            }

            // Search and fetch product record
            if (!source.fetchFirstMember(magiqpdClass))
            {
                // The sizing-mode filter is not set again for the fallback searches.
                source.resetFilters();
                // If search value is code search from qAID_PRODUCT_CODE_ALL
                if (!source.setFilter((short)QPDAttributeId.qAID_PRODUCT_CODE_ALL, "=", searchCriteria[0]))
                {
                    throw new Exception(exceptionMsg);
                }
                
                if (!source.fetchFirstMember(magiqpdClass) && !source.fetchEqualRec(magiqpdClass, searchCriteria[0]))
                {
                    throw new Exception(exceptionMsg);
                }
            }
        }

        /// <summary>
        /// Each dictionary entry becomes an equality filter, and the first match becomes current.
        /// Returns false when nothing matches, but throws if a filter cannot be set.
        /// </summary>
        private bool FetchDatabaseRecord(ref CQbaseFile source,
                                                   Dictionary<short, string> searchCriterias,
                                                   uint magiqpdClass)
        {
            string exceptionMsg = "Product not found.";

            // Reset filters
            source.resetFilters();

            foreach (var searchCriteria in searchCriterias)
            {
                if (!source.setFilter(searchCriteria.Key, "=", searchCriteria.Value))
                {
                    throw new Exception(exceptionMsg);
                }
            }

            if (source.fetchFirstMember(magiqpdClass))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exact lookup by class and ID; no match throws Product not found.
        /// </summary>
        private void FetchDatabaseRecordWithID(ref CQbaseFile source,
                                                string searchCriteria,
                                               uint magiqpdClass)
        {
            if (!source.fetchEqualRec(magiqpdClass, searchCriteria))
            {
                throw new Exception("Product not found.");
            }
        }

        /// <summary>
        /// The strict getters throw when the attribute is missing; the Silent ones return an empty
        /// string or -1 instead.
        /// </summary>
        private string GetDbStringAttribute(CQbaseFile database, short attributeId)
        {
            string temp = string.Empty;
            if (!database.getStr(attributeId, ref temp))
            {
                throw new Exception(string.Empty);
            }

            return temp;
        }

        private string GetDbStringAttributeSilent(CQbaseFile database, short attributeId)
        {
            string temp = string.Empty;
            if (!database.getStr(attributeId, ref temp))
            {
                return string.Empty;
            }

            return temp;
        }

        private void SetDbStringAttribute(CQbaseFile database, short attributeId, string attributeValue)
        {
            if (!database.setStr(attributeId, attributeValue))
            {
                throw new Exception(string.Empty);
            }
        }

        private void SetDbStringArrayAttribute(CQbaseFile database, short attributeId, string[] array)
        {
            if (!database.setStrArray(attributeId, array))
            {
                throw new Exception(string.Empty);
            }
        }

        private void SetDbShortAttribute(CQbaseFile database, short attributeId, short attributeValue)
        {
            if (!database.setShort(attributeId, attributeValue))
            {
                throw new Exception(string.Empty);
            }
        }

        private short GetDbShortAttribute(CQbaseFile database, short attributeId)
        {
            short temp = 0;
            if (!database.getShort(attributeId, ref temp))
            {
                throw new Exception(string.Empty);
            }

            return temp;
        }

        /// <summary>
        /// -1 stands for a missing value, so a stored -1 looks the same as a missing one.
        /// </summary>
        private short GetDbShortAttributeSilent(CQbaseFile database, short attributeId)
        {
            short temp = 0;
            if (!database.getShort(attributeId, ref temp))
            {
                return -1;
            }
            return temp;
        }

        /// <summary>
        /// Copies the connection id, cos phi, current, phases, power and voltage into one struct.
        /// Null writes nothing.
        /// </summary>
        private void InsertElectConnDimData(ElectConnDimData electData)
        {
            if (electData == null)
            {
                return;
            }
            CqpdElectConnDimData data = new CqpdElectConnDimData();
            data.connId = electData.ConnId;
            data.cosPhi = electData.CosPhi;
            data.current = electData.Current;
            data.phases = electData.Phases;
            data.power = electData.Power;
            data.voltage = electData.Voltage;

            if (!qbaseTempFile.setStruct((short)QPDAttributeId.qAID_ELECT_CONN_DIM_DATA, (object)data))
            {
                throw new Exception(string.Empty);
            }
        }

        /// <summary>
        /// Creates one shunt station record in temp, passing 30 to the shunt's length-limited ID
        /// and code methods. It writes the texts, sizing mode, valve position and four pipe
        /// connections, saves, then adds the model record read from QmdPath. Any failure becomes
        /// error (7).
        /// </summary>
        public void CreateShuntRecords(Shunt shunt_)
        {
            bool isPartialOk = true;
            try
            {
                CreateRecord(ref qbaseTempFile, "hShuntStationType", shunt_.LengthLimitedProductID(30));

                // The single & evaluates every setter, so all attributes are attempted before one
                // combined false throws.
                if (!(isPartialOk & qbaseTempFile.setStr((short) QPDAttributeId.qAID_DESCRIPTION_GBR, shunt_.DescriptionGBR) &
                    qbaseTempFile.setStr((short) QPDAttributeId.qAID_DESCRIPTION_SWE, shunt_.DescriptionSWE) &
                    qbaseTempFile.setStr((short) QPDAttributeId.qAID_MANUFACTURER, shunt_.Manufacturer) &
                    qbaseTempFile.setStr((short) QPDAttributeId.qAID_PRODUCT_CODE, shunt_.LengthLimitedProductCode(30)) &
                    qbaseTempFile.setStr((short) QPDAttributeId.qAID_QMODEL_ID_13, shunt_.QModelID) &
                    qbaseTempFile.setStr((short) QPDAttributeId.qAID_QMODEL_PARAMS, shunt_.QModelParams) &
                    qbaseTempFile.setStr((short) QPDAttributeId.qAID_WIP_QPD_EXCLUDE_APPLICATION, shunt_.MarketArea) &
                    qbaseTempFile.setStr((short) QPDAttributeId.qAID_PRODUCT_URL, shunt_.ProductURL) &
                    qbaseTempFile.setShort((short) QPDAttributeId.qAID_SIZING_MODE, shunt_.SizingMode) &
                    qbaseTempFile.setShort((short) QPDAttributeId.qAID_C_VALVE_POSITION, shunt_.CValve.Position)))
                {
                    throw new Exception();
                }

                var qModelParamsDict = shunt_.CreateQModelParamsDictionary();

                string d = string.Empty;
                string d1 = string.Empty;
                string d2 = string.Empty;
                string d3 = string.Empty;

                // Four connections: connIds 301 to 304 with functionIds 10, 11, 20 and 21 as in
                // PipeConnFunctID. The first two use subItemId 101 and the last two 201.
                CqpdPipeConnectionInfo[] pipeConnInfo = new CqpdPipeConnectionInfo[4];
                // A single D parameter gives every connection the same size. Otherwise D1 to D4
                // must all exist and parse, one per connection, and a missing or unparsable value
                // throws. float.TryParse uses the current culture.
                if (qModelParamsDict.TryGetValue("D", out d))
                {
                    float dn = 0f;
                    if (float.TryParse(d, out dn))
                    {
                        pipeConnInfo[0] = new CqpdPipeConnectionInfo { connId = 301, dn = dn, functionId = 10, subItemId = 101 };
                        pipeConnInfo[1] = new CqpdPipeConnectionInfo { connId = 302, dn = dn, functionId = 11, subItemId = 101 };
                        pipeConnInfo[2] = new CqpdPipeConnectionInfo { connId = 303, dn = dn, functionId = 20, subItemId = 201 };
                        pipeConnInfo[3] = new CqpdPipeConnectionInfo { connId = 304, dn = dn, functionId = 21, subItemId = 201 };
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else if (qModelParamsDict.TryGetValue("D1", out d) && qModelParamsDict.TryGetValue("D2", out d1) &&
                         qModelParamsDict.TryGetValue("D3", out d2) && qModelParamsDict.TryGetValue("D4", out d3))
                {
                    float dn1 = 0f;
                    float dn2 = 0f;
                    float dn3 = 0f;
                    float dn4 = 0f;
                    if (float.TryParse(d, out dn1) && float.TryParse(d1, out dn2) && float.TryParse(d2, out dn3) && float.TryParse(d3, out dn4))
                    {
                        pipeConnInfo[0] = new CqpdPipeConnectionInfo { connId = 301, dn = dn1, functionId = 10, subItemId = 101 };
                        pipeConnInfo[1] = new CqpdPipeConnectionInfo { connId = 302, dn = dn2, functionId = 11, subItemId = 101 };
                        pipeConnInfo[2] = new CqpdPipeConnectionInfo { connId = 303, dn = dn3, functionId = 20, subItemId = 201 };
                        pipeConnInfo[3] = new CqpdPipeConnectionInfo { connId = 304, dn = dn4, functionId = 21, subItemId = 201 };
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    throw new Exception();
                }
                if (!qbaseTempFile.setStructArray((short)QPDAttributeId.qAID_PIPE_CONN_INFO, pipeConnInfo))
                {
                    throw new Exception();
                }
                
                SaveRecord(ref qbaseTempFile);
                // The shunt record is saved before the model record is created in the same file.
                // No encoded model is passed, so the .qmd file is always read from disk.
                CreateQModelRecord(shunt_.QModelID);
                
            }
            catch (Exception)
            {
                throw new Exception("Database handling error (7).");
            }
        }

        /// <summary>
        /// Fills QpdMemoryStream from the shunt's own QpdFileName only while it is still null.
        /// </summary>
        public void GetDatabaseStream(ref Shunt shunt)
        {
            if (shunt.QpdMemoryStream == null)
            {
                shunt.QpdMemoryStream = GetDatabaseStream(shunt.QpdFileName);
            }
        }
    }
}
