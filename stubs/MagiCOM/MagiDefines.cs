// Stand-in for the building-services host plug-in's interop types (see README). This file: its
// defines, reached as the global static type MagiDefines.

/// <summary>
/// The host plug-in's defines.
/// </summary>
public static class MagiDefines
{
    /// <summary>
    /// System types of the host plug-in's duct and pipe systems.
    /// </summary>
    public enum EWA_SystemType
    {
        EWA_SUBSYSTEMTYPE_NONE = 0,
        EWA_SUBSYSTEMTYPE_SUPPLY = 1,
        EWA_SUBSYSTEMTYPE_EXHAUST = 2,
        EWA_SUBSYSTEMTYPE_EXTRACT = 3,
        EWA_SUBSYSTEMTYPE_OUTDOOR = 4,
        EWA_SYSTEMTYPE_HEAT = 5,
        EWA_SYSTEMTYPE_HEAT_RETURN = 6,
        EWA_SYSTEMTYPE_SEWER = 7,
        SYSTEM_TYPE_WATER = 8,
    }

    /// <summary>
    /// The part type define of the host plug-in for a product database class; EWAPART_CUSTOM
    /// for a class it has no part type for.
    /// </summary>
    public static string GetTypeDefineByQPDClassName(string qpdClassName)
    {
        switch (qpdClassName)
        {
            case "dSupplyType": return "EWAPART_SUPPLYDEVICE";
            case "dExtractType": return "EWAPART_EXTRACTDEVICE";
            case "dExhaustType": return "EWAPART_EXHAUSTDEVICE";
            case "dOutdoorType": return "EWAPART_OUTDOORDEVICE";
            case "dSilencerType": return "EWAPART_SILENCER";
            case "dFlowDamperType": return "EWAPART_FLOWDAMPER";
            case "dFireDamperType": return "EWAPART_FIREDAMPER";
            case "hShuntStationType": return "EWAPART_SHUNT";
            default: return "EWAPART_CUSTOM";
        }
    }
}
