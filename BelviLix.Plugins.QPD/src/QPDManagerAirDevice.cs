using System;
using System.IO;
using System.Reflection;

using Qbase;

using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.QPD
{
    public partial class QPDManager
    {
        /// <summary>
        /// Copies an air device that exists in the product databases of the plugin folder
        /// (Databases) into the temp database: family, variants and model.
        /// </summary>
        public void CopyAirDeviceRecords(ref AirDevice airDevice)
        {
            CopyAirDeviceRecords(ref airDevice, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Databases\");
        }

        /// <summary>
        /// Copies an air device from the first product database in databasePath into the temp
        /// database. The family is found by the device's "ALL" product code and the selected
        /// variant by its own; the device gets their ids, the variant's size index and model
        /// parameters, and the temp database as its stream.
        /// </summary>
        public void CopyAirDeviceRecords(ref AirDevice airDevice, string databasePath)
        {
            try
            {
                OpenDb(databasePath);
                var sourceDatabase = this.qbaseSourceFile;
                uint qpdClass = dictProductClassCID[airDevice.Class];

                lock (ThreadLock)
                {
                    LockDatabaseForRead(ref sourceDatabase);

                    string qmodelId = string.Empty;
                    string qmodelId13 = string.Empty;
                    string[] familySizeList = null;
                    GetAtdFamilyRecordInfoWithProductCode(ref sourceDatabase, qpdClass, ref airDevice, ref qmodelId, ref qmodelId13, ref familySizeList);
                    CopyRecord(ref sourceDatabase, ref qbaseTempFile);

                    GetVariantRecordInfoWithProductCode(ref sourceDatabase, ref airDevice, qpdClass, familySizeList);
                    CopyVariantRecords(ref sourceDatabase, ref qbaseTempFile, qpdClass, familySizeList);

                    // The _13 model is preferred, as GetQmodelStreamForRecord does.
                    CreateModelRecord(String.IsNullOrEmpty(qmodelId13) ? qmodelId : qmodelId13);

                    UnlockDatabase(ref sourceDatabase);
                }
                sourceDatabase.closeDatabase();
                CreateFamilyStreamFromDatabase(airDevice);
            }
            catch (Exception ex)
            {
                throw new Exception("Database handling error. " + ex.Message);
            }
        }

        /// <summary>
        /// Puts the temp database, as it now stands, on the air device as its stream.
        /// </summary>
        private void CreateFamilyStreamFromDatabase(AirDevice airDevice)
        {
            MemoryStream stream = new MemoryStream();
            if (!qbaseTempFile.writeStreamBuffer(ref stream))
            {
                throw new Exception(string.Empty);
            }
            airDevice.QpdMemoryStream = stream;
        }
    }
}
