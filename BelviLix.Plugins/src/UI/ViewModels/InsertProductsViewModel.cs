/*
 * Builds the rows of the product insert dialog in one of two modes. With a space project, each
 * product instance placed in a space becomes a row that reads and writes through that instance.
 * With only a product list, each product becomes a row that reads and writes the product's
 * selected variant. Each row offers the systems that suit its product class, and those lists
 * always end with an empty entry.
 */
using System.Collections.Generic;
using System.Linq;
using BelviLix.Plugins.Models.Spaces;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.UI.Properties;
using EWA_SystemType = MagiDefines.EWA_SystemType;

namespace BelviLix.Plugins.UI.ViewModels
{
    public class InsertProductsViewModel
    {
        public InsertProductsViewModel(List<AirDevice> products, List<BelviLixProjectSystem> systems)
        {
            Products = products;
            FillProductModels(systems);
            VisibilityRoomColumns = false;
        }

        /// <summary>
        /// Spaces must be set before FillProductModels runs, because the fill reads them to decide
        /// between instance rows and product rows.
        /// </summary>
        public InsertProductsViewModel(SpaceProject spaceProject, List<BelviLixProjectSystem> systems)
        {
            Spaces = spaceProject.SpaceList;
            Products = spaceProject.AirDevices;
            FillProductModels(systems);
            VisibilityRoomColumns = true;
        }

        public List<AirDevice> Products { get; set; }
        public BelviLix.Plugins.Models.Spaces.Spaces Spaces { get; set; }

        public List<ProductModel> ProductModels { get; set; } = new List<ProductModel>();

        public bool VisibilityRoomColumns { get; set; }

        private void FillProductModels(List<BelviLixProjectSystem> systems)
        {
            // Instance rows are built only when there are both spaces and products. A space
            // project with devices but no spaces falls through to one row per device.
            if (Spaces?.Count > 0)
            {
                if (Products?.Count > 0)
                {
                    foreach (var instance in Spaces.SelectMany(space => space.ProductInstances))
                    {
                        var prod = new ProductModel();
                        // An instance matches a device with the same family ID that also offers
                        // the instance's variant, and the first such device is used.
                        var product = Products.Find(p => p.ID.Equals(instance.FamilyId) && p.Variants.Any(v => v.ID == instance.VariantId));

                        // An unmatched instance still gets a row that shows the message. Its
                        // Instance stays null, so OperationWanted reads false.
                        if (product == null)
                        {
                            prod.ProductCode = "Product does not exists.";
                            ProductModels.Add(prod);
                        }
                        else
                        {
                            prod.Instance = instance;
                            prod.Product = product;
                            prod.ProductCode = product.GetAirDeviceProductCodeAll();
                            prod.VariantCode = product.GetSelectedVariantProductCodeAll();
                            prod.SpaceName = GetSpaceName(instance);
                            prod.Systems = systems;

                            switch (instance.Operation)
                            {
                                case ProductInstance.OperationType.Insert:
                                    prod.OperationType = Resources.InsertText;
                                    break;
                                case ProductInstance.OperationType.Update:
                                    prod.OperationType = Resources.UpdateText;
                                    break;
                                case ProductInstance.OperationType.Delete:
                                    prod.OperationType = Resources.DeleteText;
                                    break;
                            }

                            // This writes through to the instance, so every matched instance
                            // starts out marked for execution.
                            prod.OperationWanted = true;
                            ProductModels.Add(prod);
                        }
                    }
                    // Returning here keeps the devices from also being listed by the product loop
                    // below.
                    return;
                }
            }

            if (Products == null || Products.Count <= 0)
            {
                return;
            }

            foreach (var product in Products)
            {
                // With no instance set, the Airflow setter writes the variant's own airflow back
                // into that same variant.
                var prod = new ProductModel
                {
                    Product = product,
                    ProductCode = product.GetAirDeviceProductCodeAll(),
                    VariantCode = product.GetSelectedVariantProductCodeAll(),
                    Airflow = product.Variants[product.GetSelectedVariantIndex()].AirFlow,
                    Systems = systems
                };

                ProductModels.Add(prod);
            }
        }

        /// <summary>
        /// Finds the space that holds this exact instance object and returns null if none does.
        /// SingleOrDefault throws if more than one space holds it.
        /// </summary>
        private string GetSpaceName(ProductInstance instance)
        {
            return Spaces?.Where(s => s.ProductInstances.Any(inst => inst == instance)).SingleOrDefault()?.Name;
        }
    }

    /// <summary>
    /// One dialog row. Instance is set only for matched space-project rows; when it is null, the
    /// properties use the product's selected variant.
    /// </summary>
    public class ProductModel
    {
        public ProductInstance Instance { get; set; }
        public AirDevice Product { get; set; }
        public string ProductCode { get; set; }
        public string VariantCode { get; set; }
        public string SpaceName { get; set; }
        public string OperationType { get; set; }
        public bool OperationWanted
        {
            get => Instance?.CanExecuteOperation ?? false;
            set
            {
                if (Instance != null)
                {
                    Instance.CanExecuteOperation = value;
                }
            }
        }
        public float Airflow
        {
            // The value comes from the instance only when it is an air device instance; otherwise
            // the selected variant's airflow is used.
            get => Instance is AirDeviceInstance instance ? (float)instance.AirFlow : Product.Variants[Product.GetSelectedVariantIndex()].AirFlow;
            set
            {
                if (Instance is AirDeviceInstance instance)
                    instance.AirFlow = value;
                else
                {
                    Product.Variants[Product.GetSelectedVariantIndex()].AirFlow = value;
                }
            }
        }

        public float HeightLevel
        {
            // Height is shown in millimetres: an instance Z of 2.5 gives 2500, and the setter
            // divides by 1000 when writing back. Rows without an instance use the variant Offset
            // unchanged.
            get => Instance?.Position.Z == null? Product.Variants[Product.GetSelectedVariantIndex()].Offset : (float) Instance?.Position.Z * 1000;
            set
            {
                if (Instance != null)
                    Instance.Position = new System.Windows.Media.Media3D.Point3D(Instance.Position.X, Instance.Position.Y, value/1000);
                else
                {
                    Product.Variants[Product.GetSelectedVariantIndex()].Offset = value;
                }
            }
        }

        public List<BelviLixProjectSystem> Systems { get; set; }
        /// <summary>
        /// Supply, extract, exhaust and outdoor classes keep only systems of their own type.
        /// Dampers get every system, and any other class gets the systems typed NONE. An empty
        /// entry is appended so the user can pick no system.
        /// </summary>
        public List<BelviLixProjectSystem> SystemsByType
        {
            get
            {
                var systemType = EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE;
                switch (Product.Class)
                {
                    case "dSupplyType":
                        systemType = EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY;
                        break;
                    case "dExtractType":
                        systemType = EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT;
                        break;
                    case "dExhaustType":
                        systemType = EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST;
                        break;
                    case "dOutdoorType":
                        systemType = EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR;
                        break;
                    case "dFireDamperType":
                    case "dFlowDamperType":
                        {
                            // The list is copied so that appending the empty entry leaves Systems
                            // unchanged.
                            var result = new List<BelviLixProjectSystem>(Systems);
                            result.Add(new BelviLixProjectSystem(string.Empty, string.Empty, EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE, string.Empty));
                            return result;
                        }
                }

                var systemsByType = Systems.FindAll(sys => sys.SystemTypeID == systemType);
                systemsByType.Add(new BelviLixProjectSystem(string.Empty, string.Empty, EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE, string.Empty));

                // Reading the list sets a default when nothing is selected. That default is the
                // first matching system, or the empty entry if none match, and it is written into
                // the instance or the variant. Damper rows return earlier and get no default.
                if (SelectedSystem == null)
                {
                    SelectedSystem = systemsByType[0];
                }
                return systemsByType;
            }
        }

        public bool HeightLevelReadOnly => Instance != null;

        /// <summary>
        /// The system is looked up by ID in Systems on every read. A null instance ID, a null or
        /// empty variant ID, or an ID missing from Systems all give null.
        /// </summary>
        public BelviLixProjectSystem SelectedSystem
        {
            get
            {
                if (Instance != null)
                {
                    return Instance.SystemId == null
                        ? null
                        : Systems.Find(system => system.ID == Instance.SystemId);
                }

                var systemId = Product.Variants[Product.GetSelectedVariantIndex()].SystemId;
                return string.IsNullOrEmpty(systemId)
                    ? null
                    : Systems.Find(system => system.ID == systemId);
            }
            set
            {
                // The empty entry stores an empty ID, which the getter then reads back as no
                // selection.
                if (Instance != null)
                    Instance.SystemId = value.ID;
                else
                {
                    Product.Variants[Product.GetSelectedVariantIndex()].SystemId = value.ID;
                }
            }
        }
    }
}
