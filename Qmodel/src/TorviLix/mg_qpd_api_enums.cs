namespace TorviLix
{
public enum dataSourceIds : int
{
  srcContentFolder = 0,
  srcWebFolder = 1,
  srcUserDb = 2,
}

public enum processId : int
{
  processNone = 0,
  processVentilation = 10, // Ilmanvaihto
  processVentilation_overPressure = 11, // Vylpainen
  processVentilation_underPressure = 12, // Alipaineinen
  processHeating = 20, // LVI-Lämmitys
  processCooling = 30, // LVI-Jäähdytys
}

public enum systemTypeId : int
{
  stUnknown = 0,
  stAnyFluid = 10, // Ainevirtaus (neste)
  stSupplyFluid = 11, // Jakopiiri (neste)
  stReturnFluid = 12, // Palautuspiiri (neste)
  stColdWater = 21, // Kylmävesi
  stHotWater = 22, // Lämminvesi
  stFireHydrant = 23, // Palopostiputki
  stHotSupplyFluid = 24, // Palpiiri
  stSprinkler = 31, // Sprinkleriverkosto
  stSewer = 40, // Viemäri
  stAnyAir = 50, // Ainevirtaus (ilma)
  stSupplyAir = 51, // Tuloilma
  stExtractAir = 52, // Poistoilma
  stOutdoorSupply = 53, // Ulkoa tuleva tuloilma
  stOutdoorExhaust = 54, // Ulos suuntautuva poistoilma
}

public enum partClassId : int
{
  /// <summary>
  /// pcNone (-1) is kept apart from pcUnknown (0); for pcUnknown a class exists but has no known
  /// kind.
  /// </summary>
  pcNone = -1,
  pcUnknown = 0, // 'Muu'
  pcRoot = 10, // Juuriluokka
  pcConnectionNode = 11, // Liitosnode
  pceConnectionNode = 12, // Sähkölaitteen liitosnode
  pcdDuct = 101, // Pää-kanava
  pcdElbow = 102, // Mutka
  pcdUnion = 103, // Haara
  pcdReducer = 104, // Suuttimet
  pcdPlug = 105, // Tulppa
  pcdTbranch = 106, // T-haara
  pcdXbranch = 107, // X-haara
  pcdTap = 108, // risteys / hylsy / kanavan osuus
  pcdTransition = 109, // Muunnin (uloke)
  pcdYbranch = 110, // Y-haara
  pcdSpart = 111, // S-kappale
  pcdNbranch = 112, // N-sovitin
  /// <summary>
  /// These elbows carry a fixed angle and sit apart from the generic pcdElbow (102).
  /// </summary>
  pcdElbow15 = 120, // Mutka 15 astetta
  pcdElbow30 = 121, // Mutka 30 astetta
  pcdElbow45 = 122, // Mutka 45 astetta
  pcdElbow60 = 123, // Mutka 60 astetta
  pcdElbow90 = 124, // Mutka 90 astetta
  pcdDistributionBox = 130, // Jakolaatikko
  pcdAirSupplyDevice = 201, // Tuloilmalaite
  pcdAirExctractDevice = 202, // Poistoilmalaite
  pcdAirFlowDamper = 203, // Ilmansäätöpelti
  pcdAirFireDamper = 204, // Palopelti
  pcdAirSoundDamper = 205, // Äänenvaimennin
  pcdAirOtherComponent = 206, // Muu ilmansäätölaite
  pcdAirOutdoorSupplyDevice = 207, // Ulkoa tuleva tai ulos menevä ilmansäätölaite
  pcdAirOutdoorExhaustDevice = 208, // Ulosmenevä poistoilmalaite
  pcdOtherPart = 209, // Muu kanavaosa
  pcdFan = 210, // Kanavaan liitetty puhallin
  pcdCleaningCover = 211, // Tarkastusluukku / puhdistusluukku
  pcdManifold = 212, // Keräilypistelaatikko
  pcpHeatRadiator = 301, // Lämmitysvastus
  pcpWaterRadiator = 302, // Patteri
  pcpRadiatorValve = 303, // Säätöventtiili
  pcpZoneValve = 304,
  pcpStopValve = 305, // Sulkuventtiili
  pcpOtherValve = 306, // Muu venttiili
  pcpOtherComponent = 307, // Muu laite
  pcpOtherDevice = 308, // Muu laite
  pcpWaterPoint = 309, // Kiinteistön vesijohtoliitäntä
  pcpSprinkler = 310, // Sprinklerpää
  pcpTank = 311, // Säiliö
  /// <summary>
  /// Revit items are kept as their own classes inside the pipe range.
  /// </summary>
  pcpRevitDevice = 312, // Revit device
  pcpRevitComponent = 313, // Revit komponentti
  pcpReturnPoint = 314, // Palautuspiirin liitäntä
  pcpWaterHeater = 315, // Vedenlämmitin
  pcpFloorHeating = 316, // Lattialämmitys
  pcpSubStation = 317, // Alakeskus
  /// <summary>
  /// pcdManifold (212) and pcpManifold (318) carry the same description but are separate classes
  /// for duct and pipe.
  /// </summary>
  pcpManifold = 318, // Keräilypistelaatikko
  pcpPump = 319, // Pumppu
  pcpThreewayValve = 320, // Kolmitiesekoitusventtiili
  pcpPipe = 321, // Putkisuora
  pcpElbow = 322, // Mutka
  pcpUnion = 323, // Kolmihaara
  pcpReducer = 324, // Putkisupistus
  pcpPlug = 325, // Tulppa
  pcpTbranch = 326, // T-haara
  pcpXbranch = 327, // X-haara
  pcpTap = 328, // Nelihaara
  pcpFlange = 329, // Laippaliitos
  pcpShuntStation = 330, // Kytkentäasema
  pcpYbranch = 331, // Y-haara
  pcpNbranch = 332, // N-sovitin
  pcsSewerPoint = 351, // Kiinteistön viemäriliitäntä
  pcsSewerComponent = 352, // Viemäri laite
  pcsOtherDevice = 353, // Viemäri muu laite
  pcsPipe = 361, // Putki
  pcsElbow = 362, // Mutka
  pcsUnion = 363, // Kolmihaara
  pcsReducer = 364, // Putkisupistus
  pcsPlug = 365, // Tulppa
  pcsTbranch = 366, // T-haara
  pcsXbranch = 367, // X-haara
  pcsTap = 368, // Nelihaara
  pcsYbranch = 369, // Y-haara
  pcsNbranch = 370, // N-sovitin
  pcxCoolingBeam = 401, // Jäähdytyspalkki
  pcxFanCoilUnit = 402, // Lämmitys/Jäähdytyspuhallin
  pcgasDevice = 421, // Maakaasulaite
  pcgasComponent = 422, // Maakaasutarvike
  pceConnectionBox = 501, // Liitäntärasia
  pceSocket = 502, // Pistorasia
  pceSwitch = 503, // Kytkin
  pceLuminaire = 504, // Valaisin
  pceHeater = 505, // Lämmitin
  pceEquipment = 506, // Laite
  pceOtherDevice = 507, // Muu laite
  pceSwitchboard = 508,
  pceCombinationBox = 509,
  pctMainUnits = 601, // ICT-keskus
  pctSubUnits = 602, // Alakeskus
  pctSockets = 603, // Kiinteä ja kattoasennus
  pctDevices = 604, // Laitteet
  pctAudioVideo = 605, // Audio-Video
  pctSignal = 606, // Signalointi
  pctFireAlarm = 607, // Palovaroitin
  pctSecurity = 608, // Turvallisuus
  pctOthers = 609, // Muut
  pcbaSubStation = 650,
  pcbaController = 651,
  pcbaProbe = 652,
  pcbaActuator = 653,
  pcbaOther = 654,
  pcrTraySegment = 701, // Lävistäjätikas, suora
  pcrTrayBend = 702, // Lävistäjätikas, mutka
  pcrTrayReducer = 703, // Lävistäjätikas, pienennys
  pcrTrayTBranch = 704, // Lävistäjätikas, T-haara
  pcrTrayXBranch = 705, // Lävistäjätikas, X-haara
  pcrTrayUnion = 706, // Lävistäjätikas, Y-haara
  pcrTrayVerticalBend = 707, // Lävistäjätikas, pystymutka
  pccConduitSegment = 731, // Sähköputki, suora
  pccConduitBend = 732, // Sähköputki, mutka
  pccConduitReducer = 733, // Sähköputki, pienennys
  pccConduitTBranch = 734, // Sähköputki, T-haara
  pccConduitXBranch = 735, // Sähköputki, X-haara
  pccConduitUnion = 736, // Sähköputki, Y-haara
  pcgOthers = 750,
  pcgSupportAndHanger = 751, // Ripustimet ja ripustustarvikkeet
  pcgInsulation = 752, // Eristetarvike
  pcvInstCodes = 801, // Asennuskoodit ja saneerauskoodit
  pcvRITextGroups = 802, // Selostetekstien ryhmäotsikot
  pcvRITextFormats = 803, // Selosteteksti formaatit
  pcSprinklerDesignArea = 851, // Mitoitettava alue (sprinklerit)
  pcProvisionOfVoid = 852, // Aukkojen ja läpivientien muodostaminen
}

// Workgroup identifiers:
public enum disciplineId : int
{
  dl_none                = 0x00, // N/A
  dl_ventilation         = 0x01, // LVI-Ilmastointi
  dl_piping              = 0x02, // LVI-Putkistot
  dl_sewerage            = 0x04, // LVI-Viemäröinti
  dl_electrical          = 0x08, // Sähköasennukset
  dl_tele_data           = 0x10, // Mediatarvikkeet
  dl_building_automation = 0x20, // TALOautomaatio
  dl_cable_route         = 0x40, // Kaapelireitti
  dl_accessories         = 0x80, // Erilliset tarvikkeet
}

// Geometry formats:
public enum geometryFormatId : int
{
  gmfDxf = 0, // DXF R14 FORMAT - 3D Faces, Text and Dimensions
}

public enum searchCriteriaId : int
{
  scUnknown                 = 0,  // 'Unknown'
  scProductCode             = 1,  // 'Product code'
  scDescription             = 2,  // 'Description'
  scCodeOrDesc              = 3,  // 'Product code or description
  scAirQv                   = 4,  // 'Air flow'
  scAirDp                   = 5,  // 'Pressure'
  scAirLpA                  = 6,  // 'Sound level'
  scInstallationPlace       = 7,  // 'Installation placement'
  scConnectionSize          = 8,  // 'Connection size'
  /// <summary>
  /// The value is compared as the text 'True' or 'False'.
  /// </summary>
  scIsDpAdjustable          = 9,  // 'Is dp adjustable' - bool, 'True'/'False'
  scSoundAttenuation        = 10, // 'Sound attenuation', attenuation spectrum selection applied
  scIPclass                 = 11, // 'IP class'
  scLength                  = 12, // 'Length'
  scWidth                   = 13, // 'Width'
  scHeight                  = 14, // 'Height'
  scLiqQv                   = 15, // Liquid flow volume
  scLiqDp                   = 16, // Liquid pressure
  scManufacturer            = 17, // 'Manufacturer name'
  scFamilyHasAttribute      = 18, // Selected 'Family' has property with attribute
  scFamilyHasTextValue      = 19, // Selected 'Family' has property with automatically generated text value
}

public enum propertyId : int
{
  none                    = 0, // not used
  productCode             = 10, // product code
  productCodeAndMarketArea= 11, // product code (market area)
  productDescription      = 12, // product description
  productDescriptionAndLng= 13, // product description 'name_fi - name_en'
  marketArea              = 15,     
  manufacturerName        = 20, // manufacturer name
  resellerName            = 21, // reseller name
  /// <summary>
  /// The *AsText properties hold a list in a single text value, while the ids next to them hold one
  /// numeric or enum value each.
  /// </summary>
  dimensionsAsText        = 100, // 'dimension as text: LxWxH, LxWxH'
  length_mm               = 101, // 'length [mm]'
  width_mm                = 102, // 'width [mm]'
  height_mm               = 103, // 'height [mm]'
  bendAnglesAsText        = 110, // 'bend angles as text: A,A,A'
  bendAngle_deg           = 111, // 'bend angle [°]'
  guidedVanes             = 112, // 'Guided vanes option'
  countOfBranchConnections= 120, // 'count of branch connections or T-shape loads'
  installationPlacementsAsText = 150, // 'installation placements as text'
  installationPlacement   = 151, // 'installation placement [enum]'
  dpAdjustmentTypeId      = 155, // 'Pressure adjustment type'
  lengthClass             = 170, // 'length class'
  alignmentClass          = 171, // 'alignment class'
  shapeClass              = 172, // 'shape class'
  dpCoeffSourceName       = 180, // 'Data source - Pressure loss coefficient'
  airQvMin_ls             = 201, // 'product airflow min [l/s]'
  airQvMax_ls             = 202, // 'product airflow max [l/s]'
  ductConnectionTypesAsText = 215, // 'duct connect type'
  ductConnectionTypeId    = 216, // 'connect type [enum]'
  ductConnectionSizesAsText = 220, // 'duct connect size (text)'
  ductConnectionShapeId   = 221, // 'connect shape [enum]'
  ductConnectionNominalWidth_mm = 222, // 'connect size width [mm]'
  ductConnectionNominalHeight_mm = 223, // 'connect size height [mm]'
  soundAttenuationAsText  = 230, // 'sound attenuation spectrum'
  /// <summary>
  /// These eight ids follow the octave bands in order, from 63 Hz up to 8 kHz.
  /// </summary>
  soundAttenuationMin_63  = 231, // 'attenuation spectrum 63 Hz [dB]'
  soundAttenuationMin_125 = 232, // 'attenuation spectrum 125 Hz [dB]'
  soundAttenuationMin_250 = 233, // 'attenuation spectrum 250 Hz [dB]'
  soundAttenuationMin_500 = 234, // 'attenuation spectrum 500 Hz [dB]'
  soundAttenuationMin_1k  = 235, // 'attenuation spectrum 1kHz [dB]'
  soundAttenuationMin_2k  = 236, // 'attenuation spectrum 2kHz [dB]'
  soundAttenuationMin_4k  = 237, // 'attenuation spectrum 4kHz [dB]'
  soundAttenuationMin_8k  = 238, // 'attenuation spectrum 8kHz [dB]'
  liqQvNom_ls             = 300, // 'product liquid flowrate nominal [l/s]'
  liqQvMin_ls             = 301, // 'product liquid flowrate min [l/s]'
  liqQvMax_ls             = 302, // 'product liquid flowrate max [l/s]'
  liqDpNom_pa             = 310, // 'product liquid pressure nominal [pa]'
  /// <summary>
  /// These three pressures are in kPa, whereas liqDpNom_pa is in Pa; convert by a factor of 1000.
  /// </summary>
  waterHeaterDp_kpa       = 311, // 'product liquid pressure nominal [kpa], water heater'
  heatingUnitDp_kpa       = 312, // 'product liquid pressure nominal [kpa], heating pump'
  coolingUnitDp_kpa       = 313, // 'product liquid pressure nominal [kpa], cooling pump'
  pipeConnectionSizesAsText = 320, // 'pipe connect size (text)'
  pipeConnectionNominalDiameter_mm = 321, // 'connect diameter [mm]'
  sprinklerResponseClass  = 401, // 'Sprinkler: representative response class; e.g. 'QR' or 'RTP=5'
  sprinklerReleaseTemperature_C = 402, // 'Sprinkler: representative release temperature, [ C ]'
  sprinklerKfactor        = 403, // 'Sprinkler: representative K-factor [l/min.bar^1/2]'
  lightSourceName          = 601, // 'light source'
  IPclassesAsText          = 602, // 'IP classes'
  IPclass                  = 603, // 'IP'
  electricActivePower_W    = 610, // 'active power [W] (rated)'
  electricVoltage_V        = 611, // 'supply voltage [V] (min/max)'
  electricCurrent_A        = 612, // 'current [A]'
}

public enum unitId : int
{
  unit_none                = 0, // -
  unit_default             = 1, // 1
  unit_percent             = 5, // %
  unit_dim_mm              = 11, // mm
  unit_dim_m               = 12, // m
  unit_dim_in              = 13, // in
  unit_dim_ft              = 14, // ft
  unit_qv_ls               = 21, // l/s
  unit_qv_m3s              = 22, // m3/s
  unit_qv_m3h              = 23, // m3/h
  unit_qv_cfm              = 24, // ft3/min
  unit_qv_cfs              = 25, // ft3/s
  unit_qv_lmin             = 26, // l/min
  unit_qv_lh               = 27, // l/h
  unit_v_ms                = 31, // m/s
  unit_v_fpm               = 32, // ft/min
  unit_v_fps               = 33, // ft/s
  unit_v_ipm               = 34, // in/min
  unit_v_ips               = 35, // in/s
  unit_v_mm_min            = 36, // mm/min
  unit_dp_pa               = 41, // Pa
  unit_dp_kpa              = 42, // kPa
  unit_dp_bar              = 43, // bar
  unit_dp_mbar             = 44, // mbar
  unit_dp_psi              = 45, // psi
  unit_dp_inH2O            = 46, // in wc
  unit_dp_inHg             = 47, // in Hg
  /// <summary>
  /// The Revit internal units are used only by that platform's API.
  /// </summary>
  unit_dp_revit            = 48, // Revit pressure unit (internal)
  unit_dp_Mpa              = 49, // MPa
  unit_power_W             = 51, // W
  unit_power_kW            = 52, // kW
  unit_power_btuh          = 53, // Btu/h
  unit_power_revit         = 54, // Revit power unit (internal)
  /// <summary>
  /// unit_lw_db and unit_lp_db have the same symbol but separate quantities, power level and
  /// pressure level, so do not merge them.
  /// </summary>
  unit_lw_db               = 61, // dB
  unit_lp_db               = 62, // dB
  unit_area_mm2            = 71, // mm2
  unit_area_m2             = 72, // m2
  unit_area_in2            = 73, // in2
  unit_area_ft2            = 74, // ft2
  unit_vol_mm3             = 81, // mm3
  unit_vol_m3              = 82, // m3
  unit_vol_in3             = 83, // in3
  unit_vol_ft3             = 84, // ft3
  unit_vol_dm3             = 85, // dm3
  /// <summary>
  /// Temperature differences (9x) and absolute temperatures (10x) have separate ids, because
  /// converting F to C adds an offset only for absolute values.
  /// </summary>
  unit_dT_C                = 91, // C
  unit_dT_K                = 92, // K
  unit_dT_F                = 93, // F
  unit_T_C                 = 101, // C
  unit_T_K                 = 102, // K
  unit_T_F                 = 103, // F
  unit_enthalpy_J_kg       = 111, // J/kg
  unit_enthalpy_kJ_kg      = 112, // kJ/kg
  unit_enthalpy_btu_lbm    = 113, // btu/lbm
  unit_mass_g              = 121, // g
  unit_mass_kg             = 122, // kg
  unit_mass_lb             = 123, // lb
  unit_massflow_kg_s       = 131, // kg/s
  unit_massflow_kg_h       = 132, // kg/h
  unit_massflow_lb_h       = 133, // lb/h
  unit_voltage_V           = 141, // V
  unit_voltage_kV          = 142, // kV
  unit_voltage_mV          = 143, // mV
  unit_current_mA          = 151, // mA
  unit_current_A           = 152, // A
  unit_current_kA          = 153, // kA
  unit_heat_trans_coeff_W_m2K = 161, // W/(m2.K)
  unit_heatLossPerL_W_mK   = 165, // W/(m.K)
  unit_humidity_ratio_g_kg = 171, // g/kg
  unit_humidity_ratio_kg_kg= 172, // kg/kg
  unit_temp_time_C_h       = 181, // C.h
  unit_density_kg_m3       = 191, // kg/m3
  /// <summary>
  /// A stored value is the viscosity multiplied by 10^6; for example 0.001 kg/(m*s) is stored as
  /// 1000.
  /// </summary>
  unit_viscosity_kg_ms_e6  = 211, // kg/(m*s)/10^6
  unit_dpPerL_pa_m         = 221, // Pa/m
  unit_dpPerL_kpa_m        = 222, // kPa/m
  unit_time_ms             = 230, // ms
  unit_time_s              = 231, // s
  unit_time_min            = 232, // min
  unit_time_h              = 233, // h
  // Power consumption units
  unit_aprntpower_VA       = 241,            // Aparent power, VA
  unit_aprntpower_kVA      = 242,            // Aparent power, kVA
  // Other
  unit_others_m2K_kW	  = 301,			 // (m2K)/kW
}

}

namespace Qdraw
{

public enum wndClassModeId : int
{
  wcmUseDefault = 0, // Default implementation
  wcmUseGiven = 1, // Use external implementation (sWndClassName provided)
  /// <summary>
  /// wcmUseNone is valid only for preview drawings.
  /// </summary>
  wcmUseNone = 2, // No implementation (used ONLY for '_qd_preview_' drawings)
}

public enum penStyle : int
{
  solid      = 0,
  dash       = 1,
  dot        = 2,
  dashDot    = 3,
  dashDotDot = 4,
}

public enum taFlags : int
{
  /// <summary>
  /// Horizontal alignment uses the values 0 to 2 and is not a bit set, so read it from the low two
  /// bits; vertical alignment and taViewSwap are separate bits that are OR'ed on top.
  /// </summary>
  taLeft = 0, // Horizontal (left)
  taHcenter = 1, // Horizontal (center)
  taRight = 2, // Horizontal (right)
  taBottom = 4, // Vertical (bottom)
  /// <summary>
  /// taBaseline is 0, the same as taLeft, so it cannot be detected by a bit test; a value with
  /// neither taBottom, taVcenter nor taTop set means baseline.
  /// </summary>
  taBaseline = 0,
  taVcenter = 8, // Vertical (center)
  taTop = 16, // Vertical (top)
  taViewSwap = 32,
}

public enum penNmb : int
{
  line1  = 1,
  line2  = 2,
  line3  = 3,
  line4  = 4,
  line5  = 5,
  line6  = 6,
  line7  = 7,
  line8  = 8,
  line9  = 9,
  line10 = 10,
  line11 = 11,
  line12 = 12,
  line13 = 13,
  line14 = 14,
  line15 = 15,
  dimensionSideLine = 40,
  /// <summary>
  /// These special pens lie outside the 1 to 15 range of the numbered line pens.
  /// </summary>
  dimensionMainLine = 1001,
  hiddenLine = 1002,
  centerLine = 1004,
}

// View mode flags
public enum viewMode : int
{
  /// <summary>
  /// Only vmWireframe is a single bit. The dimension modes 0x03, 0x04 and 0x05 overlap its bit, so
  /// compare the whole value instead of testing bits.
  /// </summary>
  vmRendered             = 0x00,
  vmWireframe            = 0x01,
  vmWireframeDimValues   = 0x02, // Dimension values used only
  wmWireframeDimLabels   = 0x03, // Dimension labels used only
  wmRenderedDimValues    = 0x04, // Dimension values used only
  wmRenderedDimLabels    = 0x05, // Dimension labels used only
}

public enum calculationResolution : int
{
  /// <summary>
  /// At crLow values may be interpolated; at crHi no interpolation is allowed.
  /// </summary>
  crLow    = 0, // Quick calculations, any value interpolations allowed
  crMedium = 1,
  crHi     = 2, // Accurate calculations, interpolations prohibited
}

public enum materialProperty : int
{
  mpAmbient  = 1,
  mpDiffuse  = 2,
  mpSpecular = 3,
  mpEmission = 4,
}

// Query URL flags
public enum qmdJsonFlags : int
{
  withConnections = 0x02,
}

/// <summary>
/// The values 1, 2 and 4 are distinct bits and can be combined with OR; platformUnknown (0) has no
/// bit.
/// </summary>
public enum targetPlatform : int
{
  platformUnknown = 0,
  platformPreview = 1,
  platformAutoCAD = 2,
  platformRevit = 4,
}

public enum detailMode : int
{
  dmUnknown = 0,
  dmCAT = 1,
  dmLOD = 2
}

/// <summary>
/// The values 1, 2 and 4 are distinct bits, so several LOD levels can be combined with OR; 0 means
/// the level is unknown.
/// </summary>
public enum LODLevel:int
{
  LODLevel_unknown = 0,
  LODLevel_200 = 1,
  LODLevel_300 = 2,
  LODLevel_350 = 4
}

}

namespace Qmodel
{

public enum solidTypeId : int
{
  solidUnknown = 0,
  solidExtrusion = 1,
  solidBlend = 2,
  solidRevolve = 3,
  solidSweep = 4,
}

public enum profileTypeId : int
{
  prCurve = 0,
  prCircle = 1,
  prPolygon = 2,
  prRectangle = 3,
}

public enum profilePointTypeId : int
{
  ppSharpCorner = 0,
  ppArcByRadius = 1,
  ppArcByHeight = 2,
  ppCenterPoint = 3,
}

// Default build flags
public enum solidBuildFlags : int
{
  bfPurgeUnreferencedVariables = 0x01,
  bfDropAllCatUserItems        = 0x02,
  bfDropAllNotExistingItems    = 0x04,
  bfBuildVariableEquations     = 0x08,
  bfBuildSubModels             = 0x10,
  bfLODDetailMode = 0x20,
}

}

namespace Qbase
{

public enum qbDatatypeId : int
{
  // (OR'ed with qbArrayFlag)
  ty_unknown = 0,
  /// <summary>
  /// Each element type code can be OR'ed with qbArrayFlag to mark an array of that type, so read
  /// the low type code after masking that flag out; ty_unknown is 0, which leaves only the flag.
  /// </summary>
  ty_string  = 0xC8,
  // dataNumeric:
  ty_byte   = 0xD2,
  ty_short  = 0xD3,
  ty_long   = 0xD4,
  ty_date   = 0xD6,
  ty_float  = 0xD7,
  ty_double = 0xD8,
  /// <summary>
  /// A point value holds two or three x,y pairs, stored as int[4] or int[6].
  /// </summary>
  ty_point  = 0xD9, // x1,y1,x2,y2[,x3,y3] or int[4] or int[6]
  // dataBinary:
  ty_binary = 0xDC,
}

public enum qbCharsetId : int
{
  /// <summary>
  /// This is the only negative id; a value below cs_ansi means a named code page is given as text.
  /// </summary>
  cs_byddq   = -1, // BYDDQ e.g. 'ANSI_1252'
  /// <summary>
  /// The ANSI_CHARSET numbers in the comments below are Windows charset identifiers and are not the
  /// values stored here; the stored ids are 0 to 9.
  /// </summary>
  cs_ansi    = 0, // code page is defined by target system locale
  cs_utf8    = 1,
  cs_greek   = 2, // ANSI_CHARSET=161, greek
  cs_turkish = 3, // ANSI_CHARSET=162, turkisk
  cs_hebrew  = 4, // ANSI_CHARSET=177, CP1255 Hebrew for Windows
  cs_arabic  = 5, // ANSI_CHARSET=178, CP1256 Arabic encoding for Windows Arabic version
  cs_baltic  = 6, // ANSI_CHARSET=186, baltic
  cs_easteu  = 7, // ANSI_CHARSET=238, central/eastern European
  cs_russian = 8, // ANSI_CHARSET=204, Russian
  /// <summary>
  /// This value is only ever read back and is not set.
  /// </summary>
  cs_current = 9,     // Read only: currently used
}

}
