namespace BelviLix.Plugins.Siemens.CM.BelreNiaWS {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    // The service's selection codes travel as their numbers ("0", "1", ...), so each code
    // enumeration names its values ItemN.
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psSHG_Utforande { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psSHG_Modell { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psSHG_VarishuntModell { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psSV_Modell { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psSHG_Koppel { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psMaterial { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psRV_Fabrikat { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psIsolering { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psSystemTemp { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psKompensationsTyp { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psGlykolSort { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psGlykolHalt { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psGlykolTemp { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psPfabrikat { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psPspanning { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psArbetssatt { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psStyrning { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psEnhetVatten { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psEnhetTryck { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public enum psPumpEkonomi { [XmlEnum("0")] Item0 = 0, [XmlEnum("1")] Item1 = 1, [XmlEnum("2")] Item2 = 2, [XmlEnum("3")] Item3 = 3, [XmlEnum("4")] Item4 = 4, [XmlEnum("5")] Item5 = 5, [XmlEnum("6")] Item6 = 6, [XmlEnum("7")] Item7 = 7, [XmlEnum("8")] Item8 = 8, [XmlEnum("9")] Item9 = 9 }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public class Mattskiss {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://www.belrenia.se/v1.0/belreNiaws")]
    public class Komponenter {
        
        private decimal sVKvsField;
        
        public decimal SVKvs {
            get {
                return this.sVKvsField;
            }
            set {
                this.sVKvsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    public delegate void GetShuntTestCompletedEventHandler(object sender, GetShuntTestCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetShuntTestCompletedEventArgs : GetShuntCompletedEventArgs {
        
        internal GetShuntTestCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    public delegate void GetShuntCompletedEventHandler(object sender, GetShuntCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetShuntCompletedEventArgs : AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetShuntCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public GetShuntResult Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GetShuntResult)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    public delegate void ParseShuntCodeCompletedEventHandler(object sender, ParseShuntCodeCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ParseShuntCodeCompletedEventArgs : GetShuntCompletedEventArgs {
        
        internal ParseShuntCodeCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : 
                base(results, exception, cancelled, userState) {
        }
    }
}
