namespace BelviLix.Plugins.UI.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BelviLix.Plugins.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string AirflowLsText
        {
            get
            {
                return ResourceManager.GetString("AirflowLsText", resourceCulture);
            }
        }

        public static string CancelButtonText
        {
            get
            {
                return ResourceManager.GetString("CancelButtonText", resourceCulture);
            }
        }

        public static string DeleteText
        {
            get
            {
                return ResourceManager.GetString("DeleteText", resourceCulture);
            }
        }

        public static string HeightLevelMmText
        {
            get
            {
                return ResourceManager.GetString("HeightLevelMmText", resourceCulture);
            }
        }

        public static string InsertButtonText
        {
            get
            {
                return ResourceManager.GetString("InsertButtonText", resourceCulture);
            }
        }

        public static string InsertProductsViewTitleText
        {
            get
            {
                return ResourceManager.GetString("InsertProductsViewTitleText", resourceCulture);
            }
        }

        public static string InsertText
        {
            get
            {
                return ResourceManager.GetString("InsertText", resourceCulture);
            }
        }

        public static string OperationTypeColumnText
        {
            get
            {
                return ResourceManager.GetString("OperationTypeColumnText", resourceCulture);
            }
        }

        public static string ProductColumnText
        {
            get
            {
                return ResourceManager.GetString("ProductColumnText", resourceCulture);
            }
        }

        public static string ProgressbarInfoText
        {
            get
            {
                return ResourceManager.GetString("ProgressbarInfoText", resourceCulture);
            }
        }

        public static string SpaceColumnText
        {
            get
            {
                return ResourceManager.GetString("SpaceColumnText", resourceCulture);
            }
        }

        public static string SystemText
        {
            get
            {
                return ResourceManager.GetString("SystemText", resourceCulture);
            }
        }

        public static string UpdateText
        {
            get
            {
                return ResourceManager.GetString("UpdateText", resourceCulture);
            }
        }

        public static string VariantColumnText
        {
            get
            {
                return ResourceManager.GetString("VariantColumnText", resourceCulture);
            }
        }
    }
}
