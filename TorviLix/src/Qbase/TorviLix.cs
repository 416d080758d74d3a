/*
 * Defines the integer-backed identifier sets used across four namespaces: data types and character
 * sets, drawing options, solid-model profile and build settings, and product catalogue codes. The
 * file holds only enum declarations, with no methods or shared state. Code elsewhere selects
 * members by name, but the explicit numbers are what an int cast yields. Some enums are masks
 * built from powers of two and are meant to be combined with bitwise OR. The rest are plain lists
 * whose numbers fall into bands by topic.
 */
namespace Qbase
{
    /// <summary>
    /// Members are banded by kind: one text type at 200, numeric and date types from 210 to 216, a
    /// point at 217 and raw binary at 220; 213 and 217 to 219 are unused apart from ty_point.
    /// </summary>
    public enum qbDatatypeId
    {
        ty_unknown = 0,

        ty_string = 200, 

        ty_byte = 210, 
        ty_short = 211, 
        ty_long = 212, 
        ty_date = 214,

        ty_float = 215, 
        ty_double = 216, 

        ty_point = 217, 

        ty_binary = 220
    }

    /// <summary>
    /// The only negative member is cs_byddq at -1; the others run without gaps from 0 to 9, with
    /// cs_current as the highest value.
    /// </summary>
    public enum qbCharsetId
    {
        cs_byddq = -1, 

        cs_ansi = 0,
        cs_utf8 = 1,
        cs_greek = 2,
        cs_turkish = 3,
        cs_hebrew = 4,
        cs_arabic = 5,
        cs_baltic = 6,
        cs_easteu = 7,
        cs_russian = 8,

        cs_current = 9,
    }
}
namespace Qdraw
{
    /// <summary>
    /// Bits 0 and 1 carry horizontal alignment, bits 2 to 4 carry vertical alignment and bit 5 is
    /// taViewSwap, so one horizontal and one vertical choice combine with OR; for example taRight |
    /// taTop gives 2 | 16 = 18. taLeft and taBaseline are both 0 and are what remains when no bit
    /// of their group is set, so a bitwise test against either of them always yields zero.
    /// </summary>
    public enum taFlags
    {
        taLeft = 0,
        taHcenter = 1,
        taRight = 2,
        taBaseline = 0,
        taVcenter = 8,
        taBottom = 4,
        taTop = 16,
        taViewSwap = 1 << 5,
    }
    /// <summary>
    /// For line1 to line15 the number equals the pen index, from 1 to 15; the dimension, hidden and
    /// center pens sit apart at 1001, 1002 and 1004, and the dimension side line at 40.
    /// </summary>
    public enum penNmb
    {
        dimensionSideLine = 40,
        hiddenLine = 1002,
        centerLine = 1004,
        line1 = 1,
        line2 = 2,
        line3 = 3,
        line4 = 4,
        line5 = 5,
        line6 = 6,
        line7 = 7,
        line8 = 8,
        line9 = 9,
        line10 = 10,
        line11 = 11,
        line12 = 12,
        line13 = 13,
        line14 = 14,
        line15 = 15,
        dimensionMainLine = 1001
    }

    public enum penStyle
    {
        solid = 0,
        dash = 1,
        dot = 2,
        dashDot = 3,
        dashDotDot = 4,
    }

    /// <summary>
    /// A larger number means finer resolution (crLow 0, crMedium 1, crHi 2), so resolutions can be
    /// ordered by comparing their values.
    /// </summary>
    public enum calculationResolution
    {
        crHi = 2,
        crMedium = 1,
        crLow = 0,
    }

    /// <summary>
    /// The numbers run from 0 to 5; the first two members carry the vm prefix and the other four
    /// the wm prefix.
    /// </summary>
    public enum viewMode
    {
        vmRendered = 0,
        vmWireframe = 1,
        vmWireframeDimValues = 2,
        wmWireframeDimLabels = 3,
        wmRenderedDimValues = 4,
        wmRenderedDimLabels = 5,
    }

    public enum wndClassModeId
    {
        wcmUseDefault = 0,
        wcmUseGiven = 1,
        wcmUseNone = 2,
    }
}
namespace Qmodel
{
    /// <summary>
    /// The numbers run from 0 to 3, with ppSharpCorner at 0 as the member an uninitialised field of
    /// this type holds.
    /// </summary>
    public enum profilePointTypeId
    {
        ppSharpCorner = 0,
        ppArcByRadius = 1,
        ppArcByHeight = 2,
        ppCenterPoint = 3,
    }

    public enum profileTypeId
    {
        prCurve = 0,
        prCircle = 1,
        prPolygon = 2,
        prRectangle = 3,
    }

    /// <summary>
    /// solidUnknown is 0, so a default-initialised field of this type reads as unknown rather than
    /// as one of the four construction kinds.
    /// </summary>
    public enum solidTypeId
    {
        solidUnknown = 0,
        solidExtrusion = 1,
        solidBlend = 2,
        solidRevolve = 3,
        solidSweep = 4,
    }

    /// <summary>
    /// Each member is a distinct power of two, so several options can be combined into one value;
    /// for example bfPurgeUnreferencedVariables | bfDropAllNotExistingItems gives 1 | 4 = 5.
    /// </summary>
    public enum solidBuildFlags
    {
        bfPurgeUnreferencedVariables = 1,
        bfDropAllCatUserItems = 2,
        bfDropAllNotExistingItems = 4,
    }
}
namespace TorviLix
{
    public enum dataSourceIds
    {
        srcContentFolder = 0,
        srcWebFolder = 1,
        srcUserDb = 2,
    }

    /// <summary>
    /// The codes are grouped by hundreds rather than by declaration order: general product data in
    /// the tens, dimensions and placement from 100 to 172, air data in the 200s, liquid data in the
    /// 300s, sprinkler data in the 400s and electrical data in the 600s. A unit suffix such as _mm,
    /// _ls, _pa, _kpa or _deg gives the unit of the stored value. Reordering the members leaves
    /// every code unchanged, while renumbering one changes what an int cast gives.
    /// </summary>
    public enum propertyId
    {
        none = 0, 

        productCode = 10, 
        productCodeAndMarketArea = 11, 
        productDescription = 12, 
        productDescriptionAndLng = 13, 
        marketArea = 15, 
        manufacturerName = 20, 
        resellerName = 21, 

        /// <summary>
        /// width_mm is declared before length_mm but has the higher code, 102 against 101.
        /// </summary>
        width_mm = 102, 

        length_mm = 101, 
        height_mm = 103, 

        dimensionsAsText = 100, 

        bendAnglesAsText = 110, 
        
        bendAngle_deg = 111, 

        countOfBranchConnections = 120, 

        installationPlacementsAsText = 150, 
        installationPlacement = 151, 

        dpAdjustmentTypeId = 155, 

        airQvMin_ls = 201, 
        airQvMax_ls = 202, 

        ductConnectionSizesAsText = 220, 
        ductConnectionShapeId = 221, 
        ductConnectionNominalWidth_mm = 222, 
        ductConnectionNominalHeight_mm = 223, 

        ductConnectionTypesAsText = 215, 
        ductConnectionTypeId = 216, 

        soundAttenuationAsText = 230, 
        /// <summary>
        /// The eight soundAttenuationMin members cover the octave bands from 63 Hz to 8 kHz in
        /// order, with codes rising from 231 to 238.
        /// </summary>
        soundAttenuationMin_63 = 231, 
        soundAttenuationMin_125 = 232, 
        soundAttenuationMin_250 = 233, 
        soundAttenuationMin_500 = 234, 
        soundAttenuationMin_1k = 235, 
        soundAttenuationMin_2k = 236, 
        soundAttenuationMin_4k = 237, 
        soundAttenuationMin_8k = 238, 

        liqQvNom_ls = 300, 
        liqQvMin_ls = 301, 
        liqQvMax_ls = 302, 

        liqDpNom_pa = 310, 
        waterHeaterDp_kpa = 311, 
        heatingUnitDp_kpa = 312, 
        coolingUnitDp_kpa = 313, 

        pipeConnectionSizesAsText = 320, 
        pipeConnectionNominalDiameter_mm = 321, 

        electricActivePower_W = 610, 
        electricVoltage_V = 611, 
        electricCurrent_A = 612, 

        /// <summary>
        /// Codes 601 to 603 are declared after the 610 group but have the lower numbers.
        /// </summary>
        lightSourceName = 601, 

        IPclassesAsText = 602, 
        IPclass = 603, 

        sprinklerResponseClass = 401, 
        sprinklerReleaseTemperature_C = 402, 
        sprinklerKfactor = 403, 

        lengthClass = 170, 
        alignmentClass = 171, 
        shapeClass = 172
}

    /// <summary>
    /// The ventilation subtypes 11 and 12 sit just above processVentilation at 10, and heating and
    /// cooling each have their own tens band.
    /// </summary>
    public enum processId
    {
        processNone = 0,
        processVentilation = 10,
        processVentilation_overPressure = 11,
        processVentilation_underPressure = 12,
        processHeating = 20,
        processCooling = 30,
    }

    /// <summary>
    /// Fluid systems are at 10 to 12, water and hydrant systems at 21 to 24, sprinkler at 31, sewer
    /// at 40 and air systems at 50 to 54; members are not declared in numeric order.
    /// </summary>
    public enum systemTypeId
    {
        stUnknown = 0,
        stAnyFluid = 10,
        stSupplyFluid = 11,
        stReturnFluid = 12,
        stAnyAir = 50,
        stSupplyAir = 51,
        stExtractAir = 52,
        stOutdoorSupply = 53,
        stOutdoorExhaust = 54,
        stColdWater = 21,
        stHotWater = 22,
        stSprinkler = 31,
        stFireHydrant = 23,
        stHotSupplyFluid = 24,
        stSewer = 40,
    }

    /// <summary>
    /// Apart from dl_none at 0, each discipline is a separate power of two from 1 to 128, so
    /// several disciplines fit in one value; for example dl_ventilation | dl_piping gives 1 | 2 =
    /// 3.
    /// </summary>
    public enum disciplineId
    {
        dl_none = 0,
        dl_ventilation = 1,
        dl_piping = 2,
        dl_sewerage = 4,
        dl_electrical = 8,
        dl_tele_data = 16,
        dl_building_automation = 32,
        dl_cable_route = 64,
        dl_accessories = 128,
    }

    /// <summary>
    /// The numbers run without gaps from 0 to 19, with scUnknown at 0.
    /// </summary>
    public enum searchCriteriaId
    {
        scUnknown = 0,
        scProductCode = 1,
        scDescription = 2,
        scCodeOrDesc = 3,
        scAirQv = 4,
        scAirDp = 5,
        scAirLpA = 6,
        scInstallationPlace = 7,
        scConnectionSize = 8,
        scIsDpAdjustable = 9,
        scSoundAttenuation = 10,
        scIPclass = 11,
        scLength = 12,
        scWidth = 13,
        scHeight = 14,
        scLiqQv = 15,
        scLiqDp = 16,
        scManufacturer = 17,
        scFamilyHasAttribute = 18,
        scFamilyHasTextValue = 19
    }

    /// <summary>
    /// The hundreds digit gives the area: 100s for duct parts, 200s for air devices, 300s for pipe
    /// and sewer parts, 400s for coil and gas units, 500s for electrical, 600s for telecom and
    /// automation, 700s for cable trays and general items, 800s for the remaining groups. Within
    /// the 300s, the sewer points at 351 to 353 are declared after the sewer fittings at 361 to 368
    /// but have lower numbers.
    /// </summary>
    public enum partClassId
    {
        pcUnknown = 0,
        pcRoot = 10,

        pcdDuct = 101,
        pcdElbow = 102,
        pcdUnion = 103,
        pcdReducer = 104,
        pcdPlug = 105,
        pcdTbranch = 106,
        pcdXbranch = 107,
        pcdTap = 108,
        pcdTransition = 109,
        pcdYbranch = 110,
        pcdSpart = 111,
        /// <summary>
        /// The angle-specific elbows start a separate run at 120 instead of following pcdSpart at
        /// 111.
        /// </summary>
        pcdElbow15 = 120,
        pcdElbow30 = 121,
        pcdElbow45 = 122,
        pcdElbow60 = 123,
        pcdElbow90 = 124,

        pcdAirSupplyDevice = 201,
        pcdAirExctractDevice = 202,
        pcdAirFlowDamper = 203,
        pcdAirFireDamper = 204,
        pcdAirSoundDamper = 205,
        pcdAirOtherComponent = 206,
        pcdAirOutdoorSupplyDevice = 207,
        pcdAirOutdoorExhaustDevice = 208,
        pcdOtherPart = 209,
        pcdFan = 210,
        pcdCleaningCover = 211,
        pcdManifold = 212,

        pcpHeatRadiator = 301,
        pcpWaterRadiator = 302,
        pcpRadiatorValve = 303,
        pcpZoneValve = 304,
        pcpStopValve = 305,
        pcpOtherValve = 306,
        pcpOtherComponent = 307,
        pcpOtherDevice = 308,
        pcpWaterPoint = 309,
        pcpSprinkler = 310,
        pcpTank = 311,
        pcpRevitDevice = 312,
        pcpRevitComponent = 313,
        pcpReturnPoint = 314,
        pcpWaterHeater = 315,
        pcpFloorHeating = 316,
        pcpSubStation = 317,
        pcpManifold = 318,
        pcpPump = 319,
        pcpPipe = 321,
        pcpElbow = 322,
        pcpUnion = 323,
        pcpReducer = 324,
        pcpPlug = 325,
        pcpTbranch = 326,
        pcpXbranch = 327,
        pcpTap = 328,
        pcpFlange = 329,

        pcsPipe = 361,
        pcsElbow = 362,
        pcsUnion = 363,
        pcsReducer = 364,
        pcsPlug = 365,
        pcsTbranch = 366,
        pcsXbranch = 367,
        pcsTap = 368,
        pcsSewerPoint = 351,
        pcsSewerComponent = 352,
        pcsOtherDevice = 353,

        pcxCoolingBeam = 401,
        pcxFanCoilUnit = 402,

        pcgasDevice = 421,
        pcgasComponent = 422,

        pceConnectionBox = 501,
        pceSocket = 502,
        pceSwitch = 503,
        pceLuminaire = 504,
        pceHeater = 505,
        pceEquipment = 506,
        pceOtherDevice = 507,
        pceSwitchboard = 508,
        pceCombinationBox = 509,

        pctMainUnits = 601,
        pctSubUnits = 602,
        pctSockets = 603,
        pctDevices = 604,
        pctAudioVideo = 605,
        pctSignal = 606,
        pctFireAlarm = 607,
        pctSecurity = 608,
        pctOthers = 609,

        pcbaSubStation = 650,
        pcbaController = 651,
        pcbaProbe = 652,
        pcbaActuator = 653,
        pcbaOther = 654,

        pcrTraySegment = 701,
        pcrTrayBend = 702,
        pcrTrayReducer = 703,
        pcrTrayTBranch = 704,
        pcrTrayXBranch = 705,
        pcrTrayUnion = 706,

        pcgOthers = 750,
        pcgSupportAndHanger = 751,

        pcvInstCodes = 801,
        pcvRITextGroups = 802,
        pcvRITextFormats = 803,

        pcSprinklerDesignArea = 851,
        pcProvisionOfVoid = 852
    }
    /// <summary>
    /// gmfDxf is the only member, at 0, which is also the default value of this type.
    /// </summary>
    public enum geometryFormatId
    {
        gmfDxf = 0
    }

    /// <summary>
    /// Units are grouped in tens by quantity, and within a group the lowest number is usually the
    /// base metric unit; for example mm is 11 and m is 12.
    /// </summary>
    public enum unitId
    {
        unit_none = 0,
        unit_default = 1,
        unit_percent = 5,

        unit_dim_mm = 11,
        unit_dim_m = 12,
        unit_dim_in = 13,
        unit_dim_ft = 14,

        unit_qv_ls = 21,
        unit_qv_m3s = 22,
        unit_qv_m3h = 23,
        unit_qv_cfm = 24,
        unit_qv_cfs = 25,
        unit_qv_lmin = 26,
        unit_qv_lh = 27,

        unit_v_ms = 31,
        unit_v_fpm = 32,
        unit_v_fps = 33,
        unit_v_ipm = 34,
        unit_v_ips = 35,
        unit_v_mm_min = 36,

        unit_dp_pa = 41,
        unit_dp_kpa = 42,
        unit_dp_bar = 43,
        unit_dp_mbar = 44,
        unit_dp_psi = 45,
        unit_dp_inH2O = 46,
        unit_dp_inHg = 47,
        unit_dp_revit = 48,
        unit_dp_Mpa = 49,

        unit_power_W = 51,
        unit_power_kW = 52,
        unit_power_btuh = 53,
        unit_power_revit = 54,

        unit_lp_dbA_10sab = 62,
        unit_lw_db = 61,

        unit_area_mm2 = 71,
        unit_area_m2 = 72,
        unit_area_in2 = 73,
        unit_area_ft2 = 74,

        unit_vol_mm3 = 81,
        unit_vol_m3 = 82,
        unit_vol_in3 = 83,
        unit_vol_ft3 = 84,
        unit_vol_dm3 = 85,

        /// <summary>
        /// Absolute temperatures take 101 to 103 and temperature differences 91 to 93, so a reading
        /// and a difference in the same scale get different ids.
        /// </summary>
        unit_T_C = 101,
        unit_T_K = 102,
        unit_T_F = 103,

        unit_dT_C = 91,
        unit_dT_K = 92,
        unit_dT_F = 93,

        unit_enthalpy_J_kg = 111,
        unit_enthalpy_kJ_kg = 112,
        unit_enthalpy_btu_lbm = 113,

        unit_mass_g = 121,
        unit_mass_kg = 122,
        unit_mass_lb = 123,

        unit_massflow_kg_s = 131,
        unit_massflow_kg_h = 132,
        unit_massflow_lb_h = 133,

        unit_voltage_V = 141,
        unit_voltage_kV = 142,
        unit_voltage_mV = 143,

        /// <summary>
        /// Amperes are 152 while milliamperes are 151, so the numbers in this group do not follow
        /// the order of declaration.
        /// </summary>
        unit_current_A = 152,
        unit_current_kA = 153,
        unit_current_mA = 151,

        unit_heat_trans_coeff_W_m2K = 161,

        unit_humidity_ratio_g_kg = 171,
        unit_humidity_ratio_kg_kg = 172,

        unit_temp_time_C_h=181,

        unit_density_kg_m3 = 191,

        unit_viscosity_kg_ms_e6 = 211,

        unit_dpPerL_pa_m = 221,
        unit_dpPerL_kpa_m = 222,

        unit_others_m2K_kW = 301
    }
}
