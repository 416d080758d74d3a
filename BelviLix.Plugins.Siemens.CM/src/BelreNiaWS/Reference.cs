namespace BelviLix.Plugins.Siemens.CM.BelreNiaWS {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="belreNia ServiceSoap", Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public class belreNiaService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback GetShuntTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetShuntOperationCompleted;
        
        private System.Threading.SendOrPostCallback ParseShuntCodeOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public belreNiaService() {
            this.Url = global::BelviLix.Plugins.Siemens.CM.Properties.Settings.Default.BelviLix_Plugins_Siemens_CM_BelreNiaWS_belreNia_x0020_Service;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event GetShuntTestCompletedEventHandler GetShuntTestCompleted;
        
        public event GetShuntCompletedEventHandler GetShuntCompleted;
        
        public event ParseShuntCodeCompletedEventHandler ParseShuntCodeCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.belrenia.se/v1.0/belreNiaws/GetShuntTest", RequestNamespace="http://www.belrenia.se/v1.0/belreNiaws", ResponseNamespace="http://www.belrenia.se/v1.0/belreNiaws", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetShuntResult")]
        public GetShuntResult GetShuntTest(psSHG_Utforande Shunt, psSHG_Modell Kopplingsmodell, psSHG_VarishuntModell VarishuntModell, psSV_Modell Stryventil, psSHG_Koppel Koppel, psMaterial Material, psRV_Fabrikat InjusteringsvntilPrim, psRV_Fabrikat InjusteringsvntilSek, psIsolering Isolering, psSystemTemp Berakningstemperatur, decimal MaxVattenhastighet, decimal PrimartFlode, decimal SekundartFlode, decimal PrimartTryckfall, decimal SekundartTryckfall, psKompensationsTyp Frysskydd, psGlykolHalt Koncentration, psGlykolSort GlykolSort, psGlykolTemp Temperatur, psPfabrikat Fabrikat, psPspanning Spanning, psArbetssatt Arbetssatt, psStyrning Styrning, psEnhetVatten Vattenflode, psEnhetTryck Tryck, psPumpEkonomi Kostnad) {
            object[] results = this.Invoke("GetShuntTest", new object[] {
                        Shunt,
                        Kopplingsmodell,
                        VarishuntModell,
                        Stryventil,
                        Koppel,
                        Material,
                        InjusteringsvntilPrim,
                        InjusteringsvntilSek,
                        Isolering,
                        Berakningstemperatur,
                        MaxVattenhastighet,
                        PrimartFlode,
                        SekundartFlode,
                        PrimartTryckfall,
                        SekundartTryckfall,
                        Frysskydd,
                        Koncentration,
                        GlykolSort,
                        Temperatur,
                        Fabrikat,
                        Spanning,
                        Arbetssatt,
                        Styrning,
                        Vattenflode,
                        Tryck,
                        Kostnad});
            return ((GetShuntResult)(results[0]));
        }
        
        public void GetShuntTestAsync(psSHG_Utforande Shunt, psSHG_Modell Kopplingsmodell, psSHG_VarishuntModell VarishuntModell, psSV_Modell Stryventil, psSHG_Koppel Koppel, psMaterial Material, psRV_Fabrikat InjusteringsvntilPrim, psRV_Fabrikat InjusteringsvntilSek, psIsolering Isolering, psSystemTemp Berakningstemperatur, decimal MaxVattenhastighet, decimal PrimartFlode, decimal SekundartFlode, decimal PrimartTryckfall, decimal SekundartTryckfall, psKompensationsTyp Frysskydd, psGlykolHalt Koncentration, psGlykolSort GlykolSort, psGlykolTemp Temperatur, psPfabrikat Fabrikat, psPspanning Spanning, psArbetssatt Arbetssatt, psStyrning Styrning, psEnhetVatten Vattenflode, psEnhetTryck Tryck, psPumpEkonomi Kostnad) {
            this.GetShuntTestAsync(Shunt, Kopplingsmodell, VarishuntModell, Stryventil, Koppel, Material, InjusteringsvntilPrim, InjusteringsvntilSek, Isolering, Berakningstemperatur, MaxVattenhastighet, PrimartFlode, SekundartFlode, PrimartTryckfall, SekundartTryckfall, Frysskydd, Koncentration, GlykolSort, Temperatur, Fabrikat, Spanning, Arbetssatt, Styrning, Vattenflode, Tryck, Kostnad, null);
        }
        
        public void GetShuntTestAsync(psSHG_Utforande Shunt, psSHG_Modell Kopplingsmodell, psSHG_VarishuntModell VarishuntModell, psSV_Modell Stryventil, psSHG_Koppel Koppel, psMaterial Material, psRV_Fabrikat InjusteringsvntilPrim, psRV_Fabrikat InjusteringsvntilSek, psIsolering Isolering, psSystemTemp Berakningstemperatur, decimal MaxVattenhastighet, decimal PrimartFlode, decimal SekundartFlode, decimal PrimartTryckfall, decimal SekundartTryckfall, psKompensationsTyp Frysskydd, psGlykolHalt Koncentration, psGlykolSort GlykolSort, psGlykolTemp Temperatur, psPfabrikat Fabrikat, psPspanning Spanning, psArbetssatt Arbetssatt, psStyrning Styrning, psEnhetVatten Vattenflode, psEnhetTryck Tryck, psPumpEkonomi Kostnad, object userState) {
            if ((this.GetShuntTestOperationCompleted == null)) {
                this.GetShuntTestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetShuntTestOperationCompleted);
            }
            this.InvokeAsync("GetShuntTest", new object[] {
                        Shunt,
                        Kopplingsmodell,
                        VarishuntModell,
                        Stryventil,
                        Koppel,
                        Material,
                        InjusteringsvntilPrim,
                        InjusteringsvntilSek,
                        Isolering,
                        Berakningstemperatur,
                        MaxVattenhastighet,
                        PrimartFlode,
                        SekundartFlode,
                        PrimartTryckfall,
                        SekundartTryckfall,
                        Frysskydd,
                        Koncentration,
                        GlykolSort,
                        Temperatur,
                        Fabrikat,
                        Spanning,
                        Arbetssatt,
                        Styrning,
                        Vattenflode,
                        Tryck,
                        Kostnad}, this.GetShuntTestOperationCompleted, userState);
        }
        
        private void OnGetShuntTestOperationCompleted(object arg) {
            if ((this.GetShuntTestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetShuntTestCompleted(this, new GetShuntTestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.belrenia.se/v1.0/belreNiaws/GetShunt", RequestNamespace="http://www.belrenia.se/v1.0/belreNiaws", ResponseNamespace="http://www.belrenia.se/v1.0/belreNiaws", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetShuntResult GetShunt(GetShuntRequest GetShuntRequest) {
            object[] results = this.Invoke("GetShunt", new object[] {
                        GetShuntRequest});
            return ((GetShuntResult)(results[0]));
        }
        
        public void GetShuntAsync(GetShuntRequest GetShuntRequest) {
            this.GetShuntAsync(GetShuntRequest, null);
        }
        
        public void GetShuntAsync(GetShuntRequest GetShuntRequest, object userState) {
            if ((this.GetShuntOperationCompleted == null)) {
                this.GetShuntOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetShuntOperationCompleted);
            }
            this.InvokeAsync("GetShunt", new object[] {
                        GetShuntRequest}, this.GetShuntOperationCompleted, userState);
        }
        
        private void OnGetShuntOperationCompleted(object arg) {
            if ((this.GetShuntCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetShuntCompleted(this, new GetShuntCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.belrenia.se/v1.0/belreNiaws/ParseShuntCode", RequestNamespace="http://www.belrenia.se/v1.0/belreNiaws", ResponseNamespace="http://www.belrenia.se/v1.0/belreNiaws", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetShuntResult")]
        public GetShuntResult ParseShuntCode(string ShuntCode) {
            object[] results = this.Invoke("ParseShuntCode", new object[] {
                        ShuntCode});
            return ((GetShuntResult)(results[0]));
        }
        
        public void ParseShuntCodeAsync(string ShuntCode) {
            this.ParseShuntCodeAsync(ShuntCode, null);
        }
        
        public void ParseShuntCodeAsync(string ShuntCode, object userState) {
            if ((this.ParseShuntCodeOperationCompleted == null)) {
                this.ParseShuntCodeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnParseShuntCodeOperationCompleted);
            }
            this.InvokeAsync("ParseShuntCode", new object[] {
                        ShuntCode}, this.ParseShuntCodeOperationCompleted, userState);
        }
        
        private void OnParseShuntCodeOperationCompleted(object arg) {
            if ((this.ParseShuntCodeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ParseShuntCodeCompleted(this, new ParseShuntCodeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public class GetShuntResult {
        
        private int codeField;
        
        private bool codeFieldSpecified;
        
        private string messageField;
        
        private Result resultField;
        
        public int Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CodeSpecified {
            get {
                return this.codeFieldSpecified;
            }
            set {
                this.codeFieldSpecified = value;
            }
        }
        
        public string Message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        public Result Result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public class Result {
        
        private string siemensKodField;
        
        private Varden vardenField;
        
        private Mattskiss mattskissField;
        
        private Komponenter komponenterField;
        
        private string meddelandeField;
        
        private int meddelandeKodField;
        
        private bool meddelandeKodFieldSpecified;
        
        private string cADgeometry_keyField;
        
        private int posField;
        
        private bool posFieldSpecified;
        
        private decimal kvs_minField;
        
        private bool kvs_minFieldSpecified;
        
        private row[] product_infoField;
        
        private decimal dp_minField;
        
        private bool dp_minFieldSpecified;
        
        private decimal dp_maxField;
        
        private bool dp_maxFieldSpecified;
        
        public string SiemensKod {
            get {
                return this.siemensKodField;
            }
            set {
                this.siemensKodField = value;
            }
        }
        
        public Varden Varden {
            get {
                return this.vardenField;
            }
            set {
                this.vardenField = value;
            }
        }
        
        public Mattskiss Mattskiss {
            get {
                return this.mattskissField;
            }
            set {
                this.mattskissField = value;
            }
        }
        
        public Komponenter Komponenter {
            get {
                return this.komponenterField;
            }
            set {
                this.komponenterField = value;
            }
        }
        
        public string Meddelande {
            get {
                return this.meddelandeField;
            }
            set {
                this.meddelandeField = value;
            }
        }
        
        public int MeddelandeKod {
            get {
                return this.meddelandeKodField;
            }
            set {
                this.meddelandeKodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MeddelandeKodSpecified {
            get {
                return this.meddelandeKodFieldSpecified;
            }
            set {
                this.meddelandeKodFieldSpecified = value;
            }
        }
        
        public string CADgeometry_key {
            get {
                return this.cADgeometry_keyField;
            }
            set {
                this.cADgeometry_keyField = value;
            }
        }
        
        public int pos {
            get {
                return this.posField;
            }
            set {
                this.posField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool posSpecified {
            get {
                return this.posFieldSpecified;
            }
            set {
                this.posFieldSpecified = value;
            }
        }
        
        public decimal kvs_min {
            get {
                return this.kvs_minField;
            }
            set {
                this.kvs_minField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool kvs_minSpecified {
            get {
                return this.kvs_minFieldSpecified;
            }
            set {
                this.kvs_minFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public row[] product_info {
            get {
                return this.product_infoField;
            }
            set {
                this.product_infoField = value;
            }
        }
        
        public decimal dp_min {
            get {
                return this.dp_minField;
            }
            set {
                this.dp_minField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dp_minSpecified {
            get {
                return this.dp_minFieldSpecified;
            }
            set {
                this.dp_minFieldSpecified = value;
            }
        }
        
        public decimal dp_max {
            get {
                return this.dp_maxField;
            }
            set {
                this.dp_maxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dp_maxSpecified {
            get {
                return this.dp_maxFieldSpecified;
            }
            set {
                this.dp_maxFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public class Varden {
        
        private decimal qprimField;
        
        private bool qprimFieldSpecified;
        
        private decimal pprimField;
        
        private bool pprimFieldSpecified;
        
        private decimal qsekField;
        
        private bool qsekFieldSpecified;
        
        private decimal psekField;
        
        private bool psekFieldSpecified;
        
        private decimal kvs_primField;
        
        private bool kvs_primFieldSpecified;
        
        private decimal kv_primField;
        
        private bool kv_primFieldSpecified;
        
        private decimal rVkv_primField;
        
        private bool rVkv_primFieldSpecified;
        
        private decimal dP_primField;
        
        private bool dP_primFieldSpecified;
        
        private decimal sVAuktoritetField;
        
        private bool sVAuktoritetFieldSpecified;
        
        private decimal kvs_sekField;
        
        private bool kvs_sekFieldSpecified;
        
        private decimal kv_sekField;
        
        private bool kv_sekFieldSpecified;
        
        private decimal rVkv_sekField;
        
        private bool rVkv_sekFieldSpecified;
        
        private decimal dP_sekField;
        
        private bool dP_sekFieldSpecified;
        
        private decimal minPtryckField;
        
        private bool minPtryckFieldSpecified;
        
        private decimal sHGv_primField;
        
        private bool sHGv_primFieldSpecified;
        
        private decimal sHGv_sekField;
        
        private bool sHGv_sekFieldSpecified;
        
        public decimal Qprim {
            get {
                return this.qprimField;
            }
            set {
                this.qprimField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QprimSpecified {
            get {
                return this.qprimFieldSpecified;
            }
            set {
                this.qprimFieldSpecified = value;
            }
        }
        
        public decimal Pprim {
            get {
                return this.pprimField;
            }
            set {
                this.pprimField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PprimSpecified {
            get {
                return this.pprimFieldSpecified;
            }
            set {
                this.pprimFieldSpecified = value;
            }
        }
        
        public decimal Qsek {
            get {
                return this.qsekField;
            }
            set {
                this.qsekField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QsekSpecified {
            get {
                return this.qsekFieldSpecified;
            }
            set {
                this.qsekFieldSpecified = value;
            }
        }
        
        public decimal Psek {
            get {
                return this.psekField;
            }
            set {
                this.psekField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PsekSpecified {
            get {
                return this.psekFieldSpecified;
            }
            set {
                this.psekFieldSpecified = value;
            }
        }
        
        public decimal Kvs_prim {
            get {
                return this.kvs_primField;
            }
            set {
                this.kvs_primField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Kvs_primSpecified {
            get {
                return this.kvs_primFieldSpecified;
            }
            set {
                this.kvs_primFieldSpecified = value;
            }
        }
        
        public decimal Kv_prim {
            get {
                return this.kv_primField;
            }
            set {
                this.kv_primField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Kv_primSpecified {
            get {
                return this.kv_primFieldSpecified;
            }
            set {
                this.kv_primFieldSpecified = value;
            }
        }
        
        public decimal RVkv_prim {
            get {
                return this.rVkv_primField;
            }
            set {
                this.rVkv_primField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RVkv_primSpecified {
            get {
                return this.rVkv_primFieldSpecified;
            }
            set {
                this.rVkv_primFieldSpecified = value;
            }
        }
        
        public decimal dP_prim {
            get {
                return this.dP_primField;
            }
            set {
                this.dP_primField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dP_primSpecified {
            get {
                return this.dP_primFieldSpecified;
            }
            set {
                this.dP_primFieldSpecified = value;
            }
        }
        
        public decimal SVAuktoritet {
            get {
                return this.sVAuktoritetField;
            }
            set {
                this.sVAuktoritetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SVAuktoritetSpecified {
            get {
                return this.sVAuktoritetFieldSpecified;
            }
            set {
                this.sVAuktoritetFieldSpecified = value;
            }
        }
        
        public decimal Kvs_sek {
            get {
                return this.kvs_sekField;
            }
            set {
                this.kvs_sekField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Kvs_sekSpecified {
            get {
                return this.kvs_sekFieldSpecified;
            }
            set {
                this.kvs_sekFieldSpecified = value;
            }
        }
        
        public decimal Kv_sek {
            get {
                return this.kv_sekField;
            }
            set {
                this.kv_sekField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Kv_sekSpecified {
            get {
                return this.kv_sekFieldSpecified;
            }
            set {
                this.kv_sekFieldSpecified = value;
            }
        }
        
        public decimal RVkv_sek {
            get {
                return this.rVkv_sekField;
            }
            set {
                this.rVkv_sekField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RVkv_sekSpecified {
            get {
                return this.rVkv_sekFieldSpecified;
            }
            set {
                this.rVkv_sekFieldSpecified = value;
            }
        }
        
        public decimal dP_sek {
            get {
                return this.dP_sekField;
            }
            set {
                this.dP_sekField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dP_sekSpecified {
            get {
                return this.dP_sekFieldSpecified;
            }
            set {
                this.dP_sekFieldSpecified = value;
            }
        }
        
        public decimal MinPtryck {
            get {
                return this.minPtryckField;
            }
            set {
                this.minPtryckField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinPtryckSpecified {
            get {
                return this.minPtryckFieldSpecified;
            }
            set {
                this.minPtryckFieldSpecified = value;
            }
        }
        
        public decimal SHGv_prim {
            get {
                return this.sHGv_primField;
            }
            set {
                this.sHGv_primField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SHGv_primSpecified {
            get {
                return this.sHGv_primFieldSpecified;
            }
            set {
                this.sHGv_primFieldSpecified = value;
            }
        }
        
        public decimal SHGv_sek {
            get {
                return this.sHGv_sekField;
            }
            set {
                this.sHGv_sekField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SHGv_sekSpecified {
            get {
                return this.sHGv_sekFieldSpecified;
            }
            set {
                this.sHGv_sekFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public class GetShuntRequest {
        
        private psSHG_Utforande shuntField;
        
        private psSHG_Modell kopplingsmodellField;
        
        private psSHG_VarishuntModell varishuntModellField;
        
        private psSV_Modell stryventilField;
        
        private psSHG_Koppel koppelField;
        
        private psMaterial materialField;
        
        private psRV_Fabrikat injusteringsvntilPrimField;
        
        private psRV_Fabrikat injusteringsvntilSekField;
        
        private psIsolering isoleringField;
        
        private psSystemTemp berakningstemperaturField;
        
        private decimal maxVattenhastighetField;
        
        private decimal primartFlodeField;
        
        private decimal sekundartFlodeField;
        
        private decimal primartTryckfallField;
        
        private decimal sekundartTryckfallField;
        
        private psKompensationsTyp frysskyddField;
        
        private psGlykolSort glykolSortField;
        
        private psGlykolHalt koncentrationField;
        
        private psGlykolTemp temperaturField;
        
        private psPfabrikat fabrikatField;
        
        private psPspanning spanningField;
        
        private psArbetssatt arbetssattField;
        
        private psStyrning styrningField;
        
        private psEnhetVatten vattenflodeField;
        
        private psEnhetTryck tryckField;
        
        private psPumpEkonomi kostnadField;
        
        public psSHG_Utforande Shunt {
            get {
                return this.shuntField;
            }
            set {
                this.shuntField = value;
            }
        }
        
        public psSHG_Modell Kopplingsmodell {
            get {
                return this.kopplingsmodellField;
            }
            set {
                this.kopplingsmodellField = value;
            }
        }
        
        public psSHG_VarishuntModell VarishuntModell {
            get {
                return this.varishuntModellField;
            }
            set {
                this.varishuntModellField = value;
            }
        }
        
        public psSV_Modell Stryventil {
            get {
                return this.stryventilField;
            }
            set {
                this.stryventilField = value;
            }
        }
        
        public psSHG_Koppel Koppel {
            get {
                return this.koppelField;
            }
            set {
                this.koppelField = value;
            }
        }
        
        public psMaterial Material {
            get {
                return this.materialField;
            }
            set {
                this.materialField = value;
            }
        }
        
        public psRV_Fabrikat InjusteringsvntilPrim {
            get {
                return this.injusteringsvntilPrimField;
            }
            set {
                this.injusteringsvntilPrimField = value;
            }
        }
        
        public psRV_Fabrikat InjusteringsvntilSek {
            get {
                return this.injusteringsvntilSekField;
            }
            set {
                this.injusteringsvntilSekField = value;
            }
        }
        
        public psIsolering Isolering {
            get {
                return this.isoleringField;
            }
            set {
                this.isoleringField = value;
            }
        }
        
        public psSystemTemp Berakningstemperatur {
            get {
                return this.berakningstemperaturField;
            }
            set {
                this.berakningstemperaturField = value;
            }
        }
        
        public decimal MaxVattenhastighet {
            get {
                return this.maxVattenhastighetField;
            }
            set {
                this.maxVattenhastighetField = value;
            }
        }
        
        public decimal PrimartFlode {
            get {
                return this.primartFlodeField;
            }
            set {
                this.primartFlodeField = value;
            }
        }
        
        public decimal SekundartFlode {
            get {
                return this.sekundartFlodeField;
            }
            set {
                this.sekundartFlodeField = value;
            }
        }
        
        public decimal PrimartTryckfall {
            get {
                return this.primartTryckfallField;
            }
            set {
                this.primartTryckfallField = value;
            }
        }
        
        public decimal SekundartTryckfall {
            get {
                return this.sekundartTryckfallField;
            }
            set {
                this.sekundartTryckfallField = value;
            }
        }
        
        public psKompensationsTyp Frysskydd {
            get {
                return this.frysskyddField;
            }
            set {
                this.frysskyddField = value;
            }
        }
        
        public psGlykolSort GlykolSort {
            get {
                return this.glykolSortField;
            }
            set {
                this.glykolSortField = value;
            }
        }
        
        public psGlykolHalt Koncentration {
            get {
                return this.koncentrationField;
            }
            set {
                this.koncentrationField = value;
            }
        }
        
        public psGlykolTemp Temperatur {
            get {
                return this.temperaturField;
            }
            set {
                this.temperaturField = value;
            }
        }
        
        public psPfabrikat Fabrikat {
            get {
                return this.fabrikatField;
            }
            set {
                this.fabrikatField = value;
            }
        }
        
        public psPspanning Spanning {
            get {
                return this.spanningField;
            }
            set {
                this.spanningField = value;
            }
        }
        
        public psArbetssatt Arbetssatt {
            get {
                return this.arbetssattField;
            }
            set {
                this.arbetssattField = value;
            }
        }
        
        public psStyrning Styrning {
            get {
                return this.styrningField;
            }
            set {
                this.styrningField = value;
            }
        }
        
        public psEnhetVatten Vattenflode {
            get {
                return this.vattenflodeField;
            }
            set {
                this.vattenflodeField = value;
            }
        }
        
        public psEnhetTryck Tryck {
            get {
                return this.tryckField;
            }
            set {
                this.tryckField = value;
            }
        }
        
        public psPumpEkonomi Kostnad {
            get {
                return this.kostnadField;
            }
            set {
                this.kostnadField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public class row {
        
        private string itemField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
