// Stand-in for the native product-data engine (see README and NativeHeap.cs). This file: the
// parts that are plain here. There is no Win32 3-D view (the control is never created, so the
// wrapper's methods do nothing), no solid-model evaluation (no solids, materials or profiles),
// and the calculators, product search and units have no product data: they answer "no data"
// (false, null, 0), and a presentation-unit conversion gives its value back unchanged.
using Qutil;

internal static unsafe partial class Module1
{
    // Solid model CQmodelRfa (7)
    internal static CQmrProfileCurve* aaa(CQmodelRfa* model, int value) => null;
    internal static CQmrSolid* aab(CQmodelRfa* model, int value) => null;
    internal static CQmrMaterial* zr(CQmodelRfa* model) => null;
    internal static CQmodelRfa* zt(CQmodelRfa* model) => NativeHeap.Construct<CQmodelRfa, object>(model);
    internal static void zu(CQmodelRfa* model) => NativeHeap.Destruct(model);
    internal static void zw(CQmodelRfa* model) { }
    internal static CQmrMaterial* zz(CQmodelRfa* model, int value) => null;

    // Solid record CQmrSolid (9)
    internal static int zh(CQmrSolid* solid) => 0;
    internal static int zi(CQmrSolid* solid) => 0;
    internal static bool zj(CQmrSolid* solid) => false;
    internal static CInt32Array* zk(CQmrSolid* solid) => null;
    internal static CInt32Array* zl(CQmrSolid* solid) => null;
    internal static int zm(CQmrSolid* solid) => 0;
    internal static double zn(CQmrSolid* solid) => 0;
    internal static double zo(CQmrSolid* solid) => 0;
    internal static int zq(CQmrSolid* solid) => 0;

    // Material record CQmrMaterial (3)
    internal static CQmrMaterial* yq(CQmrMaterial* material) => null;
    internal static int yr(CQmrMaterial* material) => 0;
    internal static char* ys(CQmrMaterial* material) => null;

    // Functions with managed arguments (2)
    internal static void jy(CQmodelRfa* model, ref Qmodel.CSolid solidOut) { }
    internal static void jz(CQmrProfileCurve* profile, ref Qmodel.CProfile profileOut) { }

    // Win32 3-D view control (20)
    internal static void* LoadCursorW(void* ptr, char* text) => null;
    internal static void qd_create_pen(qd_handle_type* hqd, short value, int value2, int value3, byte value4, byte value5, byte value6) { }
    internal static void qd_cursor_set(qd_handle_type* hqd, void* ptr, int value) { }
    internal static void qd_disable_fnc(qd_handle_type* hqd, int value) { }
    internal static void qd_dragallowedmode_set(qd_handle_type* hqd, int value) { }
    internal static void qd_enable_fnc(qd_handle_type* hqd, int value) { }
    internal static void qd_facepicbkg_set(qd_handle_type* hqd, int value, int value2, int value3) { }
    internal static void qd_facepicmousemode_set(qd_handle_type* hqd, int value) { }
    internal static void qd_grid_set_mode(qd_handle_type* hqd, int value) { }
    internal static qd_handle_type* qd_init_qd_ctrl(HWND__* hwnd, void* ptr) => null;
    internal static void qd_invapic(qd_handle_type* hqd) { }
    internal static void qd_obj_delete_all(qd_handle_type* hqd) { }
    internal static void qd_picmode_set(qd_handle_type* hqd, int value) { }
    internal static void qd_set_text3Dmode(qd_handle_type* hqd, int value) { }
    internal static void qd_vpoint_set(qd_handle_type* hqd, double value, double value2, double value3) { }
    internal static long qd_wndproc_func(HWND__* hwnd, uint value, void* ptr, void* ptr2) => 0;
    internal static void qd_zoom_extents(qd_handle_type* hqd) { }
    internal static void qd_zoom_minus(qd_handle_type* hqd, float value) { }
    internal static void qd_gm_model_add(qd_handle_type* hqd, gm_model* model) { }

    // Server globals QpdSrv (8)
    private static bool qpdSrvInitialized;

    internal static bool QpdSrvInit(char* runLocation, char* dataLocation, char* userDataLocation) => qpdSrvInitialized = true;
    internal static bool ace() => qpdSrvInitialized;
    internal static short acf(short value) => 0;
    internal static short aci() => 0;
    internal static void ack() { }
    internal static bool acl() => false;
    internal static short aco(short value) => 0;
    internal static void acr(short value) { }
    internal static bool ade() => false;

    // Diagram CQDiagram (4)
    internal static CQDiagram* adk(CQDiagram* diagram) => NativeHeap.Construct<CQDiagram, object>(diagram);
    internal static double adl(CQDiagram* diagram, int value) => 0;
    internal static double adm(CQDiagram* diagram, int value) => 0;
    internal static bool adn(CQDiagram* diagram, int value, int value2) => false;

    // Flow-product calculator CQpdFlowProductCalculator (28)
    internal static void aaw(CQpdProductCalculator* calc, short value, short value2, short value3) { }
    internal static CQpdFlowProductCalculator* adr(CQpdFlowProductCalculator* calc) => NativeHeap.Construct<CQpdFlowProductCalculator, object>(calc);
    internal static void ads(CQpdFlowProductCalculator* calc) => NativeHeap.Destruct(calc);
    internal static void adt(CQpdFlowProductCalculator* calc) { }
    internal static void adu(CQpdFlowProductCalculator* calc, CQpdFlowProductCalculator* calc2) { }
    internal static bool adv(CQpdFlowProductCalculator* calc) => false;
    internal static bool adw(CQpdFlowProductCalculator* calc) => false;
    internal static bool adx(CQpdFlowProductCalculator* calc, float value, float value2) => false;
    internal static void ady(CQpdFlowProductCalculator* calc, float value, float value2) { }
    internal static bool adz(CQpdFlowProductCalculator* calc) => false;
    internal static void aea(CQpdFlowProductCalculator* calc, short value, float value2, float value3) { }
    internal static void aeb(CQpdFlowProductCalculator* calc, short value, float value2, float value3) { }
    internal static bool aed(CQpdFlowProductCalculator* calc, short value, short value2) => false;
    internal static bool aee(CQpdFlowProductCalculator* calc, short value, short value2) => false;
    internal static bool aef(CQpdFlowProductCalculator* calc, short value, short value2) => false;
    internal static short aeg(CQpdFlowProductCalculator* calc) => 0;
    internal static bool aej(CQpdFlowProductCalculator* calc, short value) => false;
    internal static bool ael(CQpdFlowProductCalculator* calc, short value) => false;
    internal static bool aem(CQpdFlowProductCalculator* calc, short value) => false;
    internal static bool aen(CQpdFlowProductCalculator* calc) => false;
    internal static bool aeo(CQpdFlowProductCalculator* calc, short value) => false;
    internal static void afd(CQpdFlowProductCalculator* calc, float value) { }
    internal static float aff(CQpdFlowProductCalculator* calc, short value, float value2) => value2;
    internal static float afg(CQpdFlowProductCalculator* calc, short value, float value2) => value2;
    internal static float afh(CQpdFlowProductCalculator* calc, short value, float value2) => value2;
    internal static float afi(CQpdFlowProductCalculator* calc, short value, float value2) => value2;
    internal static void afj(CQpdFlowProductCalculator* calc) { }
    internal static void afk(CQpdFlowProductCalculator* calc) { }

    // AHU calculator CQpdAHUCalculator (003 only) (15)
    internal static CQpdAHUCalculator* abd(CQpdAHUCalculator* calc) => NativeHeap.Construct<CQpdAHUCalculator, object>(calc);
    internal static void abe(CQpdAHUCalculator* calc) { }
    internal static bool abf(CQpdAHUCalculator* calc, NativeQpd.systemTypeId system) => false;
    internal static bool abg(CQpdAHUCalculator* calc, NativeQpd.systemTypeId system) => false;
    internal static bool abh(CQpdAHUCalculator* calc, short value) => false;
    internal static bool abi(CQpdAHUCalculator* calc, short value) => false;
    internal static void abj(CQpdAHUCalculator* calc) { }
    internal static float abk(CQpdAHUCalculator* calc, float value) => value;
    internal static float abl(CQpdAHUCalculator* calc, float value) => value;
    internal static float abm(CQpdAHUCalculator* calc, float value) => value;
    internal static float abn(CQpdAHUCalculator* calc, float value) => value;
    internal static void abo(CQpdAHUCalculator* calc, NativeQpd.systemTypeId system, float value, float value2) { }
    internal static void abp(CQpdAHUCalculator* calc, NativeQpd.systemTypeId system, float value, float value2) { }
    internal static void ku(CQpdAHUCalculator* calc) => NativeHeap.Destruct(calc);
    internal static void kv(CQpdAHUCalculator* calc, CQpdAHUCalculator* calc2) { }
}

internal static unsafe partial class SafeNativeMethods
{
    // Win32 3-D view control (20)
    internal static void qdraw_close() { }
    internal static void qdraw_init() { }
}

internal static unsafe partial class NativeMethods
{
    // Product-calculator base CQpdProductCalculator (1)
    internal static void ProductSetDiagramBkgColor(CQpdProductCalculator* calc, short value, short value2, short value3) { }

    // Pump calculator (NativeMethods) (15)
    internal static void PumpAssign(CQpdPumpCalculator* calc, CQpdPumpCalculator* calc2) { }
    internal static CQpdPumpCalculator* PumpCalculatorConstruct(CQpdPumpCalculator* calc) => NativeHeap.Construct<CQpdPumpCalculator, object>(calc);
    internal static void PumpCalculatorDestruct(CQpdPumpCalculator* calc) => NativeHeap.Destruct(calc);
    internal static float PumpDpFromPresentationUnit(CQpdPumpCalculator* calc, float value) => value;
    internal static float PumpDpToPresentationUnit(CQpdPumpCalculator* calc, float value) => value;
    internal static bool PumpHasCurveData(CQpdPumpCalculator* calc) => false;
    internal static float PumpQvFromPresentationUnit(CQpdPumpCalculator* calc, float value) => value;
    internal static float PumpQvToPresentationUnit(CQpdPumpCalculator* calc, float value) => value;
    internal static void PumpReset(CQpdPumpCalculator* calc) { }
    internal static void PumpSetDefaultPresentationUnits(CQpdPumpCalculator* calc) { }
    internal static bool PumpSetDpPresentationUnit(CQpdPumpCalculator* calc, short value) => false;
    internal static void PumpSetOperationPoint(CQpdPumpCalculator* calc, float value, float value2) { }
    internal static void PumpSetOperationPoint2(CQpdPumpCalculator* calc, float value, float value2) { }
    internal static void PumpSetOperationPointInModelUnits(CQpdPumpCalculator* calc, float value, float value2) { }
    internal static void PumpSetOperationPointInModelUnits2(CQpdPumpCalculator* calc, float value, float value2) { }
    internal static bool PumpSetQvPresentationUnit(CQpdPumpCalculator* calc, short value) => false;

    // Radiator calculator (NativeMethods) (9)
    internal static void RadiatorAssign(CQpdRadiatorCalculator* calc, CQpdRadiatorCalculator* calc2) { }
    internal static CQpdRadiatorCalculator* RadiatorCalculatorConstruct(CQpdRadiatorCalculator* calc) => NativeHeap.Construct<CQpdRadiatorCalculator, object>(calc);
    internal static void RadiatorCalculatorDestruct(CQpdRadiatorCalculator* calc) => NativeHeap.Destruct(calc);
    internal static void RadiatorReset(CQpdRadiatorCalculator* calc) { }
    internal static void RadiatorSetActiveSize(CQpdRadiatorCalculator* calc, short value, short value2) { }
    internal static bool RadiatorSetMassFlowPresentationUnit(CQpdRadiatorCalculator* calc, short value) => false;
    internal static bool RadiatorSetPowerPresentationUnit(CQpdRadiatorCalculator* calc, short value) => false;
    internal static bool RadiatorSetTemperaturePresentationUnit(CQpdRadiatorCalculator* calc, short value) => false;
    internal static bool RadiatorSetVolumePresentationUnit(CQpdRadiatorCalculator* calc, short value) => false;

    // Product search (NativeMethods) (11)
    internal static CQpdProductSearch* ProductSearchConstruct(CQpdProductSearch* search) => NativeHeap.Construct<CQpdProductSearch, object>(search);
    internal static void ProductSearchDestruct(CQpdProductSearch* search) => NativeHeap.Destruct(search);
    internal static int SearchDisciplineOfPartClass(NativeQpd.partClassId partClass) => 0;
    internal static bool SearchGetPropertiesInfo(CQpdProductSearch* search, ref TorviLix.CProductSearchItem node, ref TorviLix.CPropertyItem[] props, bool flag) => false;
    internal static bool SearchIsFilterAvailableForClass(int value, short value2) => false;
    internal static short SearchLastError(CQpdProductSearch* search) => 0;
    internal static void SearchResetFilters(CQpdProductSearch* search) { }
    internal static void SearchResetLastError(CQpdProductSearch* search) { }
    internal static void SearchResetUserDb(CQpdProductSearch* search) { }
    internal static void SearchSetDescriptionLng(CQpdProductSearch* search, short value) { }
    internal static void SearchSetQmodelMaxVersionId(CQpdProductSearch* search, short value) { }

    // Units (NativeMethods) (1)
    internal static int UnitsDefaultCountOfDecimal(double value, qpdUnit.unitId unit) => 0;
}
