/*
 * A data-contract device for the AutoCAD platform whose Install adds its database record to the
 * project through MagiComUtils, runs an AutoCAD command with its family key and user code, and
 * reports completion on the command line. MagiPartType comes from InitializeProperties, which runs
 * from both the constructor and the deserializing callback, because data-contract deserialization
 * does not run constructors.
 */
using BelviLix.Plugins.AutoCAD.BL.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Autodesk.AutoCAD.EditorInput;

namespace BelviLix.Plugins.Models.Device
{
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class BelviLixDevice : PluginDevice
    {
        public override bool Install()
        {
            MagiComUtils magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
            magiComUtils.AddDeviceToBelviLixProject(CustomerData.GetApplicationTempFilePath(DatabaseFileName), ClassName, UserCode, FamilyKey, ID);
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            editor.Command("_MAGISILX", FamilyKey, UserCode);
            editor.WriteMessage("\n" + Name + " device installation has finished.");
            return true;
        }

        public override string GetPlatform()
        {
            return "AutoCAD";
        }

        public override string GetPlatformVersion()
        {
            return string.Format("{0}.{1}", Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major, Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Minor);
        }

        public BelviLixDevice()
            : base()
        {
            InitializeProperties();
        }

        new public static List<Type> GetKnownTypes()
        {
            List<Type> knowTypes = PluginDevice.GetKnownTypes();
            knowTypes.Add(typeof(BelviLixDevice));
            return knowTypes;
        }

        public void InitializeProperties()
        {
            // Without customer data the fixed label is used; otherwise a customer "X" gives "X
            // device".
            if (CustomerData != null)
            {
                MagiPartType = string.Format("{0} device", CustomerData.Customer);
            }
            else
            {
                MagiPartType = "BelviLix Device";
            }
        }

        [OnDeserializing()]
        void OnDeserializingMethod(StreamingContext context)
        {
            InitializeProperties();
        }
    }
}
