// Stand-in for the building-services host plug-in's interop types (see README). This file: its
// product-database definitions in namespace Magiqpd (attribute ids, record classes, part
// classes, sizing modes, model functions) and the marshalled records the plug-ins store in
// attributes. The numbers are this stand-in's own; only the names are the host plug-in's.
using System.Runtime.InteropServices;

namespace Magiqpd
{
    public enum QPDAttributeId : short
    {
        qAID_PRODUCT_CODE = 1001,
        qAID_PRODUCT_CODE_ALL,
        qAID_PRODUCT_CODE_FIN,
        qAID_PRODUCT_CODE_SWE,
        qAID_PRODUCT_CODE_NOR,
        qAID_PRODUCT_CODE_DNK,
        qAID_PRODUCT_CODE_GBR,
        qAID_DESCRIPTION_FIN = 1101,
        qAID_DESCRIPTION_SWE,
        qAID_DESCRIPTION_NOR,
        qAID_DESCRIPTION_DNK,
        qAID_DESCRIPTION_GBR,
        qAID_WEBLINK_MASTER = 1201,
        qAID_WEBLINK_FIN,
        qAID_WEBLINK_SWE,
        qAID_WEBLINK_NOR,
        qAID_WEBLINK_DNK,
        qAID_WEBLINK_GBR,
        qAID_QMODEL_ID = 1301,
        qAID_QMODEL_ID_13,
        qAID_QMODEL_ID_SUPPLY,
        qAID_QMODEL_PARAMS,
        qAID_FAMILY_ID = 1401,
        qAID_WIP_ATD_SIZE_LIST,
        qAID_WIP_QPD_EXCLUDE_APPLICATION,
        qAID_APPLICATION_ID,
        qAID_INSTALLATION_DEFINITION,
        qAID_MANUFACTURER,
        qAID_DEVICE_TYPE,
        qAID_SIZING_MODE,
        qAID_POSITION,
        qAID_PRODUCT_URL,
        qAID_C_VALVE_POSITION,
        qAID_HOOD_DEVICES,
        qAID_AIR_DEV_DIM_DATA = 1601,
        qAID_DP_CURVE,
        qAID_ADP_CURVES,
        qAID_AIR_DP_EXPONENT,
        qAID_QDPLW,
        qAID_DLW,
        qAID_ADLW,
        qAID_ELECT_CONN_DIM_DATA,
        qAID_PIPE_CONN_INFO,
    }

    public enum MagiqpdClass : uint
    {
        MAGIQPD_QMODEL = 1,
        MAGIQPD_SUPPLY,
        MAGIQPD_EXTRACT,
        MAGIQPD_EXHAUST,
        MAGIQPD_OUTDOOR,
        MAGIQPD_OTHER,
        MAGIQPD_SILENCER,
        MAGIQPD_SHUNTSTATION,
        MAGIQPD_FLOWDAMPER,
        MAGIQPD_FIREDAMPER,
        MAGIQPD_COOLINGBEAM,
    }

    /// <summary>
    /// The host plug-in's part classes for products from its product databases.
    /// </summary>
    public enum partClassId
    {
        PARTCLASS_MAGIQPD_SUPPLY = 5001,
        PARTCLASS_MAGIQPD_EXTRACT,
        PARTCLASS_MAGIQPD_EXHAUST,
        PARTCLASS_MAGIQPD_OUTDOOR,
        PARTCLASS_MAGIQPD_SILENCER,
        PARTCLASS_MAGIQPD_FLOWDAMPER,
        PARTCLASS_MAGIQPD_FIREDAMPER,
        PARTCLASS_MAGIQPD_COOLINGBEAM,
    }

    public enum enSizingMode : short
    {
        SIZING_MODE_OFF = 0,
        SIZING_MODE_AUTO = 1,
    }

    /// <summary>
    /// Model functions of air device dimension data; from this value on, the pressure drop is
    /// modelled as dynamic.
    /// </summary>
    public enum enModelFunction : short
    {
        MODEL_FUNCTION_DYNAMIC_PRESSURE_DROP = 3,
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CAirDeviceDimData
    {
        public short Fnc;
        public short d1;
        public short d2;
        public float qvmin;
        public float qvmax;
        public float dpmin;
        public float dpmax;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CDpCurve
    {
        public float Qv;
        public float Dp;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CaDpCurves
    {
        public float a;
        public float Qv;
        public float Dp;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CQvDpLwPoints
    {
        public float Qv;
        public float Dp;
        public byte Lw63;
        public byte Lw125;
        public byte Lw250;
        public byte Lw500;
        public byte Lw1000;
        public byte Lw2000;
        public byte Lw4000;
        public byte Lw8000;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CdLw
    {
        public byte dLw63;
        public byte dLw125;
        public byte dLw250;
        public byte dLw500;
        public byte dLw1000;
        public byte dLw2000;
        public byte dLw4000;
        public byte dLw8000;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CadLw
    {
        public float a;
        public byte dLw63;
        public byte dLw125;
        public byte dLw250;
        public byte dLw500;
        public byte dLw1000;
        public byte dLw2000;
        public byte dLw4000;
        public byte dLw8000;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CqpdElectConnDimData
    {
        public short connId;
        public short phases;
        public float voltage;
        public float power;
        public float current;
        public float cosPhi;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class CqpdPipeConnectionInfo
    {
        public short connId;
        public short functionId;
        public short subItemId;
        public float dn;
    }
}
