/*
 * Models an air handling unit, or one of its components, as a tree: each node holds its duct and
 * pipe connections, a list of child components and a property bag that it serializes under the
 * name "Part". Connection data flows upward: GetDataFromConnections or SetConfiguratorInputValues
 * write airflow and pressure-drop totals into Properties, CalculateDpMinMaxLimits adds ±10%
 * pressure windows to duct connections, and Validate compares these against each other. System IDs
 * flow downward: CopyConnectionSystems copies them from another unit onto this one's connections,
 * then into child components by system type and into their heating and cooling pipes.
 * AutoUpdateComponents and Compare decide, per child, whether a replacement unit can take over
 * data automatically or needs manual work, and record this in UpdateAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using ModelConverter;
using Newtonsoft.Json;

namespace BelviLix.Plugins.Models.AHU
{
	/// <summary>
	/// Serialized as "Part" by both XmlSerializer and the data contract serializer. The data
	/// contract serializer calls GetKnownTypes to learn which types may appear in the object graph.
	/// </summary>
	[XmlType("Part"), DataContract(Name = "Part"), KnownType("GetKnownTypes")]
	public class PluginAhu : BaseModel
	{
		#region Default constructors

		public PluginAhu()
		{
			InitializeProperties();
		}

		public PluginAhu(string id)
			: base(id)
		{
			InitializeProperties();
		}

		#endregion

		#region Public properties

		[DataMember]
		public string ParentID { get; set; }

		/// <summary>
		/// Duct and pipe connections of this node; the ID-based lookups and pressure-drop logic
		/// below all read from this list.
		/// </summary>
		[DataMember(Name = "Connections")]
		[XmlElement("Connection")]
		public List<AhuConnection> Connections { get; set; }

		/// <summary>
		/// Child components, saved under the element name "Components". Many methods here require
		/// each child to have at least one connection, because they read Connections[0].
		/// </summary>
		[DataMember(Name = "Components")]
		[XmlElement("Components")]
		public List<PluginAhu> Childs { get; set; }

		/// <summary>
		/// Has no DataMember attribute, so the data contract serializer skips it. XmlSerializer
		/// still writes it because it is public.
		/// </summary>
		public bool Selected { get; set; }

		[DataMember]
		public string SystemID { get; set; }

		public MagiDefines.EWA_SystemType SystemTypeID { get; set; }

		[XmlIgnore]
		public double InstallationHeight_mm { get; set; }

		[DataMember]
		public string DxfFileName { get; set; }

		[XmlElement("GmModel")]
		public GmModel GmModel { get; set; }

		/// <summary>
		/// Set by PreReplace and AutoUpdateComponents, and read by DisplayText. It is not written
		/// to XML.
		/// </summary>
		[XmlIgnore]
		public UpdateActions UpdateAction { get; set; }

        [XmlIgnore]
		public bool DxfBlockCreatedOnce { get; set; }

		[DataMember]
		public bool IsComponent { get; set; }

		[DataMember]
		public double Width { get; set; }

		[DataMember]
		public double Height { get; set; }

		[DataMember]
		public double Length { get; set; }

        [XmlIgnore]
		public CustomerData CustomerData { get; set; }

		[DataMember]
		public double PressureRiseSupply { get; set; }

		[DataMember]
		public double PressureRiseExtract { get; set; }

		[DataMember]
		public string Vendor { get; set; }

		/// <summary>
		/// The id of the unit that forms a pair with this one (supply and extract).
		/// </summary>
		[DataMember]
		public string RelatedAhuId { get; set; }

		[DataMember(Name = "Document")]
		[XmlElement("Document")]
		public DocumentProperties Documents { get; set; }

		/// <summary>
		/// Adds a suffix to Name that matches UpdateAction. For example, a child marked
		/// UpdateActionManual named "Heater" shows as "Heater - Insert manually".
		/// </summary>
		public string DisplayText
		{
			get
			{
				switch (UpdateAction)
				{
					case UpdateActions.UpdateActionAuto:
						return Name + " - Auto updated";

					case UpdateActions.UpdateActionManual:
						return Name + " - Insert manually";

					case UpdateActions.UpdateActionReplace:
						return Name + " - Auto replace, check connections.";

					default:
						return Name;
				}
			}
		}

		public string Description
		{
			// Reads the "Description" entry from the property bag, falling back to an empty
			// string.
			get { return Properties.GetPropertyValue("Description", string.Empty); }
		}

		public Visibility DescriptionVisibility
		{
			get
			{
				// Collapsed for null, empty or whitespace-only descriptions, so the UI hides the
				// line instead of showing a blank.
				if (!string.IsNullOrWhiteSpace(Description))
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}

		#endregion

		/// <summary>
		/// Named in the KnownType attribute on the class; the data contract serializer calls it by
		/// reflection.
		/// </summary>
		public static List<Type> GetKnownTypes()
		{
			return new List<Type>
			{
				typeof(PluginAhu),
				typeof(AhuConnection),
			    typeof(DocumentProperty),
			};
		}

		#region Public virtual methods

		/// <summary>
		/// Overridable operations whose base versions do nothing useful: install, remove and
		/// replace return false, and the platform queries return empty strings.
		/// </summary>
		public virtual bool Install()
		{
			new ApplicationException("Not implemented");
			return false;
		}

		public virtual string GetPlatform()
		{
			return string.Empty;
		}

		public virtual string GetPlatformVersion()
		{
			return string.Empty;
		}

		public virtual bool Remove()
		{
			return false;
		}

		public virtual void UpdateStaticData(PluginAhu copyFrom)
		{

		}

		public virtual void UpdateData(PluginAhu copyFrom)
		{
			
		}

		public void SetRelatedAhuId(PluginAhu relatedAhu)
		{
			RelatedAhuId = relatedAhu.ID;
		}

		/// <summary>
		/// Marks the incoming unit so that its DisplayText reads "Auto replace, check
		/// connections."; the base version always allows the replace.
		/// </summary>
		public virtual bool PreReplace(PluginAhu newAhu)
		{
			newAhu.UpdateAction = UpdateActions.UpdateActionReplace;
			return true;
		}

		public virtual bool Replace(PluginAhu newAhu)
		{
			return false;
		}

		public virtual void ReadChildComponents()
		{
		}

		#endregion

		#region Public Sealed methods

		public void Add(PluginAhu component)
		{
			// Appends to Childs without checking for duplicates.
			Childs.Add(component);
		}

		/// <summary>
		/// NONE asks for the unit's own system. Any other type returns the system of the first
		/// connection of that type. Returns null when no connection matches, which
		/// HasBelviLixSystem relies on.
		/// </summary>
		public string GetBelviLixSystem(MagiDefines.EWA_SystemType system_EWA_Type_ID)
		{
			if (system_EWA_Type_ID == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_NONE)
				return SystemID;

			foreach (AhuConnection connection in Connections)
			{
				if (connection.GetSystemTypeEWA() == system_EWA_Type_ID)
					return connection.SystemID;
			}

			return null;
		}

		/// <summary>
		/// Expects airSides from a configurator. The supply side provides the supply and outdoor
		/// system IDs, and the extract side provides the extract and exhaust IDs; each non-empty ID
		/// is bound to a connection through SetSystemID. Airflow is the sum of each side. Pressure
		/// drop is either split into four values or summed into two, depending on
		/// separateInletAndOutlet.
		/// </summary>
		public virtual void SetConfiguratorInputValues(AirSides airSides, bool separateInletAndOutlet)
		{
			if (airSides != null)
			{
				SetSystemID(airSides.SupplyAirSide.GetFirstSystemID(MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY), "supply");
				SetSystemID(airSides.SupplyAirSide.GetFirstSystemID(MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR), "outdoor");
				SetSystemID(airSides.ExtractAirSide.GetFirstSystemID(MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT), "extract");
				SetSystemID(airSides.ExtractAirSide.GetFirstSystemID(MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST), "exhaust");

				if (this != null)
				{
					Properties.SetPropertyValue("AirFlowSupply_ls", airSides.SupplyAirSide.SumAirFlowValues());
					Properties.SetPropertyValue("AirFlowExtract_ls", airSides.ExtractAirSide.SumAirFlowValues());

					if (separateInletAndOutlet)
					{
						Properties.SetPropertyValue("PressureDropSupply_Pa", airSides.SupplyAirSide.GetSupplyPressureDrop());
						Properties.SetPropertyValue("PressureDropOutdoor_Pa", airSides.SupplyAirSide.GetOutDoorPressureDrop());
						Properties.SetPropertyValue("PressureDropExtract_Pa", airSides.ExtractAirSide.GetExtractPressureDrop());
						Properties.SetPropertyValue("PressureDropExhaust_Pa", airSides.ExtractAirSide.GetExhaustPressureDrop());
					}
					else
					{
						// In combined mode only the supply and extract keys are written, so any
						// earlier outdoor or exhaust entries keep their old values.
						Properties.SetPropertyValue("PressureDropSupply_Pa", airSides.SupplyAirSide.SumPressureDropValues());
						Properties.SetPropertyValue("PressureDropExtract_Pa", airSides.ExtractAirSide.SumPressureDropValues());
					}
				}
			}
		}

		public bool HasBelviLixSystem(MagiDefines.EWA_SystemType system_EWA_Type_ID)
		{
			return GetBelviLixSystem(system_EWA_Type_ID) != null;
		}

		/// <summary>
		/// The unit's own SystemID changes only when SystemTypeID equals the requested type. Every
		/// connection of that type is updated, not just the first, unlike GetBelviLixSystem.
		/// </summary>
		public void SetBelviLixSystem(MagiDefines.EWA_SystemType system_EWA_Type_ID, string systemID)
		{
			if (SystemTypeID == system_EWA_Type_ID)
				SystemID = systemID;

			foreach (AhuConnection connection in Connections)
			{
				if (connection.GetSystemTypeEWA() == system_EWA_Type_ID)
					connection.SystemID = systemID;
			}
		}

		/// <summary>
		/// Copies the source unit's system assignment onto this one. Connections are matched by the
		/// raw SystemTypeID string. A connection with no match gets an empty SystemID, and the
		/// method then returns false. If the source has no connections, this unit's connections
		/// stay as they are and the result is true.
		/// </summary>
		public virtual bool CopyConnectionSystems(PluginAhu copyFromAhu)
		{
			bool conversionOk = true;
			SystemID = copyFromAhu.SystemID;

			if (copyFromAhu.Connections != null && copyFromAhu.Connections.Count > 0)
			{
				foreach (AhuConnection connection in Connections)
				{
					AhuConnection copyFromConn = copyFromAhu.Connections.Find(new Predicate<AhuConnection>(con => con.SystemTypeID == connection.SystemTypeID));

					if (copyFromConn != null)
					{
						connection.SystemID = copyFromConn.SystemID;
						connection.ConnectionStatus = copyFromConn.ConnectionStatus;
					}
					else
					{
						connection.SystemID = string.Empty;
						conversionOk = false;
					}
				}
			}

			// Must run after the loop, so child components receive the connection system IDs that
			// were just copied rather than the old ones.
			SetComponentSystemSelections();
			CopyPipeConnectionSystemsForComponents(copyFromAhu);

			return conversionOk;
		}

		/// <summary>
		/// Orders duct connections by system-type code: the 23 group, then 22, then 24, then 25.
		/// Within each group the code ending in 1 comes first. For example, codes "221", "232",
		/// "231" come out as "231", "232", "221". Codes that fit none of these patterns, and codes
		/// that start with a group prefix and end in 1 but are not exactly the base code, are left
		/// out.
		/// </summary>
		public List<AhuConnection> SortDuctConnections()
		{
			List<AhuConnection> duct_conn = new List<AhuConnection>();
			duct_conn.AddRange(
				from c in Connections
				where c.SystemTypeID == "231"
				select c);

			duct_conn.AddRange(
				from c in Connections
				where c.SystemTypeID.StartsWith("23") && !c.SystemTypeID.EndsWith("1")
				select c);

			duct_conn.AddRange(
				from c in Connections
				where c.SystemTypeID == "221"
				select c);

			duct_conn.AddRange(
				from c in Connections
				where c.SystemTypeID.StartsWith("22") && !c.SystemTypeID.EndsWith("1")
				select c);

			duct_conn.AddRange(
				from c in Connections
				where c.SystemTypeID == "241"
				select c);

			duct_conn.AddRange(
				from c in Connections
				where c.SystemTypeID.StartsWith("24") && !c.SystemTypeID.EndsWith("1")
				select c);

			duct_conn.AddRange(
				from c in Connections
				where c.SystemTypeID == "251"
				select c);

			duct_conn.AddRange(
				from c in Connections
				where c.SystemTypeID.StartsWith("25") && !c.SystemTypeID.EndsWith("1")
				select c);

			return duct_conn;
		}

		/// <summary>
		/// Fails when any connection has ConnectionStatus set and a SystemID equal to string.Empty;
		/// a null SystemID does not match this test. Then recurses into every child, so one bad
		/// grandchild fails the whole unit.
		/// </summary>
		public bool ValidateConnectionSystems()
		{
			List<AhuConnection> invalids = Connections.FindAll(new Predicate<AhuConnection>(connection => 
			connection.SystemID == string.Empty && connection.ConnectionStatus
			));
			if (invalids.Count != 0)
				return false;

			foreach (PluginAhu component in Childs)
			{
				if (!component.ValidateConnectionSystems())
					return false;
			}

			return true;
		}

		/// <summary>
		/// Brings child component data over from copyFromAhu. ReadChildComponents runs first so
		/// that Childs is filled. Every child starts as manual, so a child with no counterpart in
		/// the source stays manual. The chosen status is also written to the matched source child.
		/// </summary>
		public void AutoUpdateComponents(PluginAhu copyFromAhu)
		{
			ReadChildComponents();

			Childs.ForEach(child =>
			{
				child.UpdateAction = UpdateActions.UpdateActionManual;
			});

			foreach (PluginAhu component in Childs)
			{
				// First looks for a source child with the same ID and the same first-connection
				// SystemType. If none is found, it looks for one with the same ProductCode and
				// SystemType. Both lookups read Connections[0] on every child involved.
				PluginAhu copyFromComponent = copyFromAhu.Childs.Find(new Predicate<PluginAhu>(temp => 
					temp.ID == component.ID && temp.Connections[0].SystemType == component.Connections[0].SystemType));

				if (copyFromComponent == null)
				{
					copyFromComponent = copyFromAhu.Childs.Find(new Predicate<PluginAhu>(temp => 
						temp.ProductCode == component.ProductCode && temp.Connections[0].SystemType == component.Connections[0].SystemType));
				}

				if (copyFromComponent != null)
				{
					// Data is copied only when Compare accepts the pair, meaning name, dimensions
					// and connections all agree. Otherwise both sides are flagged for manual
					// insertion.
					if (copyFromComponent.Compare(component))
					{
						component.UpdateData(copyFromComponent);
						component.UpdateAction = UpdateActions.UpdateActionAuto;

						copyFromComponent.UpdateAction = component.UpdateAction;
					}
					else
					{
						component.UpdateAction = UpdateActions.UpdateActionManual;

						copyFromComponent.UpdateAction = component.UpdateAction;
					}
				}
			}
		}

		/// <summary>
		/// Checks run from cheapest to most expensive. The first mismatch returns false, so later
		/// checks are skipped.
		/// </summary>
		public virtual bool Compare(PluginAhu ahu)
		{
			if (this.Name != ahu.Name)
				return false;

			if (!CompareMainDimensions(ahu))
				return false;

			if (!CompareConnections(ahu))
				return false;

			return true;
		}

		/// <summary>
		/// Scans the source unit's children for heating pipe connections whose SystemType is
		/// "heating_inlet" or "cooling_inlet". Each match spreads its SystemID to the inlet and
		/// outlet pipes of the same kind on all of this unit's children. When the source has
		/// several matches, the last one processed decides the final ID.
		/// </summary>
		public virtual void CopyPipeConnectionSystemsForComponents(PluginAhu copyFromAhu)
		{
			foreach (PluginAhu component in copyFromAhu.Childs)
			{
				foreach (AhuConnection connection in component.Connections)
				{
					if (connection.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT &&
						connection.SystemType == "heating_inlet")
					{
						SetPipeConnectionSystemToComponents(connection.SystemID, false);
					}
					else if (connection.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT &&
					   connection.SystemType == "cooling_inlet")
					{
						SetPipeConnectionSystemToComponents(connection.SystemID, true);
					}
				}
			}
		}

		public void SetComponentSystemSelections()
		{
			foreach (AhuConnection connection in Connections)
			{
				SetConnectionSystemToComponents(connection.SystemID, connection.SystemType);
			}
		}

		/// <summary>
		/// Picks the children whose first connection has the given SystemType. It sets their
		/// SystemID and the SystemID of all their connections whose ConnectionType is exactly
		/// "duct". Pipe connections are left alone.
		/// </summary>
		public void SetConnectionSystemToComponents(string systemID, string systemType)
		{
			List<PluginAhu> comps = Childs.FindAll(component => component.Connections[0].SystemType == systemType);
			foreach (PluginAhu componentAhu in comps)
			{
				componentAhu.SystemID = systemID;

				foreach (AhuConnection ductConnection in componentAhu.Connections)
				{
					if (ductConnection.ConnectionType == "duct")
						ductConnection.SystemID = componentAhu.SystemID;
				}
			}
		}

		/// <summary>
		/// The cooling flag selects the "cooling_inlet"/"cooling_outlet" pair instead of the
		/// heating pair. The inlet and outlet of each child get the same SystemID.
		/// </summary>
		public void SetPipeConnectionSystemToComponents(string systemID, bool cooling)
		{
			foreach (PluginAhu component in Childs)
			{
				List<AhuConnection> pipeConnections =
					component.Connections.FindAll(
						conn => conn.SystemType == ( cooling ? "cooling_inlet" : "heating_inlet" ) || conn.SystemType == ( cooling ? "cooling_outlet" : "heating_outlet" )
						);

				if (pipeConnections.Count > 0)
				{
					pipeConnections.ForEach(conn =>
					{
						conn.SystemID = systemID;
					});
				}
			}
		}

		/// <summary>
		/// Adds two properties to every duct connection, "DpMin_pa" at 90% and "DpMax_pa" at 110%
		/// of its Dp_Pa. For example, Dp_Pa = 200 gives 180 and 220. ValidateAhuResults reads these
		/// windows later. Each call adds another pair, because nothing checks whether the
		/// properties already exist.
		/// </summary>
		public void CalculateDpMinMaxLimits()
		{
			try
			{
		
				foreach (AhuConnection connection in Connections)
				{
					if (connection.IsDuctConnection())
					{
						ModelProperty property = new ModelProperty();

						try
						{
							double dp = connection.Dp_Pa;
						}
						catch (Exception e)
						{
							connection.Dp_Pa = 0;
						}

						double val = connection.Dp_Pa * 0.9;
						property.SetValue(val);
						property.Unit = "Pa";
						property.Description = "Pressure drop min";
						property.ID = "DpMin_pa";
						property.Visibility = "true";
						connection.Properties.Add(property);

						ModelProperty property2 = new ModelProperty();
						double val2 = connection.Dp_Pa * 1.1;
						property2.SetValue(val2);
						property2.Unit = "Pa";
						property2.Description = "Pressure drop max";
						property2.ID = "DpMax_pa";
						property2.Visibility = "true";
						connection.Properties.Add(property2);
					}
				}
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// Sums the absolute airflow per air side and keeps the largest absolute pressure drop per
		/// side, skipping plugs. For example, supply ducts at -100 and 50 l/s with drops of 40 and
		/// -60 Pa give 150 l/s and 60 Pa.
		/// </summary>
		public void GetDataFromConnections(bool separateInletAndOutlet)
		{
			double supply_airflow = 0;
			double extract_airflow = 0;
			double outdoor_airflow = 0;
			double exhaust_airflow = 0;

			double supply_pressureDrop = 0;
			double extract_pressureDrop = 0;
			double outdoor_pressureDrop = 0;
			double exhaust_pressureDrop = 0;

			foreach (var connection in Connections.Where(c => !c.IsPlug()))
			{
				switch (connection.GetSystemTypeEWA())
				{
					case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR:
						{
							outdoor_airflow += GetAirflowFromDuct(connection);
							outdoor_pressureDrop = GetPressureDropFromDuct(connection, outdoor_pressureDrop);
						}
						break;
					case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY:
						{
							supply_airflow += GetAirflowFromDuct(connection);
							supply_pressureDrop = GetPressureDropFromDuct(connection, supply_pressureDrop);
						}
						break;
					case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT:
						{
							extract_airflow += GetAirflowFromDuct(connection);
							extract_pressureDrop = GetPressureDropFromDuct(connection, extract_pressureDrop);
						}
						break;
					case MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST:
						{
							exhaust_airflow += GetAirflowFromDuct(connection);
							exhaust_pressureDrop = GetPressureDropFromDuct(connection, exhaust_pressureDrop);
						}
						break;
				}
			}

			// A total below 0.001 l/s falls back to the raw Qv_ls of the first connection with
			// that side's code ("221", "241", "231", "251"). If no such connection exists, the
			// near-zero total is stored.
			AhuConnection supply = GetFirstSupplyConnection();
			Properties.SetPropertyValue("AirFlowSupply_ls", Math.Abs(supply_airflow) < 0.001 && supply != null ? supply.Qv_ls : supply_airflow);
			AhuConnection extract = GetFirstExtractConnection();
			Properties.SetPropertyValue("AirFlowExtract_ls", Math.Abs(extract_airflow) < 0.001 && extract != null ? extract.Qv_ls : extract_airflow);
			AhuConnection outdoor = GetFirstOutdoorConnection();
			Properties.SetPropertyValue("AirFlowOutdoor_ls", Math.Abs(outdoor_airflow) < 0.001 && outdoor != null ? outdoor.Qv_ls : outdoor_airflow);
			AhuConnection exhaust = GetFirstExhaustConnection();
			Properties.SetPropertyValue("AirFlowExhaust_ls", Math.Abs(exhaust_airflow) < 0.001 && exhaust != null ? exhaust.Qv_ls : exhaust_airflow);

			if (separateInletAndOutlet)
			{
				Properties.SetPropertyValue("PressureDropSupply_Pa", Math.Abs(supply_pressureDrop) < 0.001 && supply != null ? supply.Dp_Pa : supply_pressureDrop);
				Properties.SetPropertyValue("PressureDropExtract_Pa", Math.Abs(extract_pressureDrop) < 0.001 && extract != null ? extract.Dp_Pa : extract_pressureDrop);
				Properties.SetPropertyValue("PressureDropOutdoor_Pa", Math.Abs(outdoor_pressureDrop) < 0.001 && outdoor != null ? outdoor.Dp_Pa : outdoor_pressureDrop);
				Properties.SetPropertyValue("PressureDropExhaust_Pa", Math.Abs(exhaust_pressureDrop) < 0.001 && exhaust != null ? exhaust.Dp_Pa : exhaust_pressureDrop);
			}
			else
			{
				// In combined mode the outdoor drop is added to supply and exhaust to extract, for
				// example 120 + 80 = 200 Pa. The fallback to the first connection's Dp_Pa applies
				// only when the sum is exactly zero.
				supply_pressureDrop += outdoor_pressureDrop;
				Properties.SetPropertyValue("PressureDropSupply_Pa", supply_pressureDrop == 0 && supply != null ? supply.Dp_Pa : supply_pressureDrop);
				extract_pressureDrop += exhaust_pressureDrop;
				Properties.SetPropertyValue("PressureDropExtract_Pa", extract_pressureDrop == 0 && extract != null ? extract.Dp_Pa : extract_pressureDrop);
			}
		}

		/// <summary>
		/// Virtual so that derived units can change how one connection counts toward the side
		/// totals in GetDataFromConnections.
		/// </summary>
		public virtual double GetAirflowFromDuct(AhuConnection connection)
		{
			return Math.Abs(connection.Qv_ls);
		}

		/// <summary>
		/// Returns the larger of the running value and this connection's absolute drop. Because of
		/// this, GetDataFromConnections gets a maximum per side, not a sum.
		/// </summary>
		public virtual double GetPressureDropFromDuct(AhuConnection connection, double pressureDrop)
		{
			var newPressureDrop = Math.Abs(connection.Dp_Pa);
			return newPressureDrop > pressureDrop ? newPressureDrop : pressureDrop;
		}

		/// <summary>
		/// These four lookups match the raw SystemTypeID string instead of GetSystemTypeEWA. They
		/// return null when the unit has no such connection.
		/// </summary>
		public AhuConnection GetFirstSupplyConnection()
		{
			return Connections.FirstOrDefault(c => c.SystemTypeID == "221");
		}

		public AhuConnection GetFirstOutdoorConnection()
		{
			return Connections.FirstOrDefault(c => c.SystemTypeID == "231");
		}

		public AhuConnection GetFirstExtractConnection()
		{
			return Connections.FirstOrDefault(c => c.SystemTypeID == "241");
		}

		public AhuConnection GetFirstExhaustConnection()
		{
			return Connections.FirstOrDefault(c => c.SystemTypeID == "251");
		}

		/// <summary>
		/// Supply connections come before outdoor ones in the result; the other method lists
		/// exhaust before extract.
		/// </summary>
		public List<AhuConnection> GetSupplyAndOutdoorConnections()
		{
			List<AhuConnection> supplyAndOutdoorConnections = new List<AhuConnection>();
			supplyAndOutdoorConnections.AddRange(Connections.FindAll(conn => conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_SUPPLY));
			supplyAndOutdoorConnections.AddRange(Connections.FindAll(conn => conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_OUTDOOR));
			return supplyAndOutdoorConnections;
		}

		public List<AhuConnection> GetExhaustAndExtractConnections()
		{
			List<AhuConnection> exhaustAndExtractConnections = new List<AhuConnection>();

			exhaustAndExtractConnections.AddRange(Connections.FindAll(conn => conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXHAUST));
			exhaustAndExtractConnections.AddRange(Connections.FindAll(conn => conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SUBSYSTEMTYPE_EXTRACT));

			return exhaustAndExtractConnections;
		}

		/// <summary>
		/// Collects the unit's own heating-inlet pipes and then those of each child. A child's
		/// pipes are skipped only when a connection already in the list has an ID equal to that
		/// child's ID.
		/// </summary>
		public List<AhuConnection> GetPipeHeatingSupplyConnections()
		{
			List<AhuConnection> supplyConnections = Connections.FindAll(conn => 
				conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT && 
				conn.SystemType == "heating_inlet");

			foreach (PluginAhu component in Childs)
			{
				List<AhuConnection> compSupplyConns = component.Connections.FindAll(conn =>
					conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT &&
					conn.SystemType == "heating_inlet");

				if (compSupplyConns != null && compSupplyConns.Count > 0)
				{
					if (!supplyConnections.Any(c => c.ID == component.ID))
					{
                        supplyConnections.AddRange(compSupplyConns);
					}
				}
			}

			return supplyConnections;
		}

		/// <summary>
		/// Same collection pattern as the heating supply, but it matches the heat-return system
		/// type together with "heating_outlet".
		/// </summary>
		public List<AhuConnection> GetPipeHeatingReturnConnections()
		{
			List<AhuConnection> returnConnections = Connections.FindAll(conn =>
				conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT_RETURN &&
				conn.SystemType == "heating_outlet");

			foreach (PluginAhu component in Childs)
			{
				List<AhuConnection> compReturnConns = component.Connections.FindAll(conn =>
					conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT_RETURN &&
					conn.SystemType == "heating_outlet");

				if (compReturnConns != null && compReturnConns.Count > 0)
				{
					if (!returnConnections.Any(c => c.ID == component.ID))
					{
						returnConnections.AddRange(compReturnConns);
					}
				}
			}
			return returnConnections;
		}

		/// <summary>
		/// Cooling pipes are identified by the heat system type together with "cooling_inlet"; the
		/// return variant below uses heat-return with "cooling_outlet".
		/// </summary>
		public List<AhuConnection> GetPipeCoolingSupplyConnections()
		{
			List<AhuConnection> supplyConnections = Connections.FindAll(conn =>
				conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT &&
				conn.SystemType == "cooling_inlet");

			foreach (PluginAhu component in Childs)
			{
				List<AhuConnection> coolingConns = component.Connections.FindAll(conn =>
					conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT &&
					conn.SystemType == "cooling_inlet");

				if (coolingConns != null && coolingConns.Count > 0)
				{
					if (!supplyConnections.Any(c => c.ID == component.ID))
					{
						supplyConnections.AddRange(coolingConns);
					}
					
				}
			}

			return supplyConnections;
		}

		public List<AhuConnection> GetPipeCoolingReturnConnections()
		{
			List<AhuConnection> returnConnections = Connections.FindAll(conn =>
				conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT_RETURN &&
				conn.SystemType == "cooling_outlet");

			foreach (PluginAhu component in Childs)
			{
				List<AhuConnection> coolingConns = component.Connections.FindAll(conn =>
					conn.GetSystemTypeEWA() == MagiDefines.EWA_SystemType.EWA_SYSTEMTYPE_HEAT_RETURN &&
					conn.SystemType == "cooling_outlet");

				if (coolingConns != null && coolingConns.Count > 0)
				{
					if (!returnConnections.Any(c => c.ID == component.ID))
					{
						returnConnections.AddRange(coolingConns);
					}

				}
			}
			return returnConnections;
		}

		/// <summary>
		/// Returns an empty list when both checks pass. Otherwise it returns one message per failed
		/// check. updateMethodExist chooses whether the advice mentions the Update AHU action or
		/// removing and inserting a new unit. customerData is read only when the limit check fails.
		/// </summary>
		public List<string> Validate(CustomerData customerData, bool updateMethodExist = true)
		{
			var validationMessages = new List<string>();

			if (!ValidateAhuLimits())
			{
				if (updateMethodExist)
				{
					// The customer name from customerData is placed in the message, so
					// customerData must not be null when the limits fail.
					validationMessages.Add("Selected air handling unit does not meet the requirements of the ductworks.\n\n"
						+ "It is recommended that you change the air handling unit to another " + customerData.Customer + " air handling unit by Update AHU action.");
				}
				else
				{
					validationMessages.Add("Selected air handling unit does not meet the requirements of the ductworks.\n\n"
						+ "It is recommended that you change the air handling unit to another " + customerData.Customer + " air handling unit.");
				}
			}

			if (!ValidateAhuResults())
			{
                if (updateMethodExist)
                {
					validationMessages.Add("Working point of the air handling unit no longer matches to the requirements of the ductworks. The results of the air handling unit is not valid.\n\n"
						+ "It is recommended that you update this air handling unit with the new working point.");
                }
                else
                {
					validationMessages.Add("Working point of the air handling unit no longer matches to the requirements of the ductworks. The results of the air handling unit is not valid.\n\n"
						+ "It is recommended that you remove this air handling unit and insert or import a new air handling unit with the new working point.");
                }
			}

			return validationMessages;
		}
		#endregion

		#region Compare methods

		/// <summary>
		/// Each dimension may differ by up to 0.01. For example, widths of 1200.005 and 1200.0
		/// count as equal, but 1200.02 does not.
		/// </summary>
		public bool CompareMainDimensions(PluginAhu ahu)
		{
			double accuracy = 0.01;
			if (Math.Abs(Width - ahu.Width) > accuracy)
				return false;

			if (Math.Abs(Height - ahu.Height) > accuracy)
				return false;

			if (Math.Abs(Length - ahu.Length) > accuracy)
				return false;

			return true;
		}

		/// <summary>
		/// Both units need the same number of connections. Each of this unit's connections must
		/// find a partner in ahu with the same EWA system type and position, and connection.Compare
		/// must accept that partner. The first failure returns false.
		/// </summary>
		public bool CompareConnections(PluginAhu ahu)
		{
			if (Connections.Count != ahu.Connections.Count)
				return false;

			foreach (AhuConnection connection in Connections)
			{
				MagiDefines.EWA_SystemType systemType = connection.GetSystemTypeEWA();
				AhuConnection copyFromConnection = ahu.Connections.Find(conn => 
					conn.GetSystemTypeEWA() == systemType &&
					conn.ComparePositionInMainPartCS(connection.PositionInMainPartCS));

				if (copyFromConnection == null || !connection.Compare(copyFromConnection))
					return false;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Only the four air-side names pass the lowercase check. The lookup then matches
		/// SystemType against the string exactly as given. A horizontal connection, whose direction
		/// Z is within 0.001 of zero, returns its own Z position. For example, direction (1,0,0) at
		/// Z 850 gives 850, while vertical connections and unknown types give 0.
		/// </summary>
		public double GetDefaultInstallationHeight(string systemType)
		{
			if (!string.IsNullOrEmpty(systemType))
			{
				string lowerCasedSystemType = systemType.ToLowerInvariant();
				if (lowerCasedSystemType == "supply" || lowerCasedSystemType == "outdoor" || lowerCasedSystemType == "extract" || lowerCasedSystemType == "exhaust")
				{
					AhuConnection connection = this.Connections.Find(conn => conn.SystemType.Equals(systemType));
					if (connection != null)
					{
						if (Math.Abs(connection.DirectionInMainPartCS.Z) <= 0.001)
							return connection.PositionInMainPartCS.Z;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Converts the unit's DXF file from the application temp folder into a GmModel string. It
		/// does nothing when a model already has nodes, when there is no file name, or when the
		/// file is missing. Because of the node check, repeated calls are cheap once a model
		/// exists.
		/// </summary>
		public void CreateGmModel()
		{
			if (this.GmModel.nNodes > 0)
				return;

			if (string.IsNullOrEmpty(DxfFileName))
				return;

			// All drawing options default to on; the customer's DXF converter settings, if
			// present, override them.
			bool drawInserts = true;
			bool draw3dfaces = true;
			bool drawSplines = true;
			bool drawLines = true;
			bool drawCircles = true;

			if (this.CustomerData.DxfConverterSettings != null)
			{
				drawInserts = this.CustomerData.DxfConverterSettings.DrawInserts;
				draw3dfaces = this.CustomerData.DxfConverterSettings.Draw3DFaces;
				drawSplines = this.CustomerData.DxfConverterSettings.DrawSplines;
				drawLines = this.CustomerData.DxfConverterSettings.DrawLines;
				drawCircles = this.CustomerData.DxfConverterSettings.DrawCircles;
			}

			// The file name is appended directly to the temp path, so the temp path has to end
			// with a separator.
			string path = Utils.GetApplicationTempPath(this.CustomerData.ApplicationName) + DxfFileName;
			if (!System.IO.File.Exists(path))
				return;

			string output;
			this.GmModel.nNodes = ModelHelper.ToGmModelString(
				path,
				out output,
				drawInserts,
				draw3dfaces,
				drawSplines,
				drawLines,
				drawCircles);
			this.GmModel.Model = output;

			// Each child gets every drawing option forced on before it is converted, and each
			// child must already have DxfConverterSettings set.
			Childs.ForEach(component =>
			{
				component.CustomerData.DxfConverterSettings.DrawInserts = true;
				component.CustomerData.DxfConverterSettings.Draw3DFaces = true;
				component.CustomerData.DxfConverterSettings.DrawSplines = true;
				component.CustomerData.DxfConverterSettings.DrawLines = true;
				component.CustomerData.DxfConverterSettings.DrawCircles = true;

				component.CreateGmModel();
			});
		}

		#region private methods

		/// <summary>
		/// For every duct connection whose SystemType contains "supply" or "extract", it first
		/// checks Qv_ls against that connection's Qv limits. Then it checks the unit's stored
		/// pressure drop against the DpMin/DpMax window made by CalculateDpMinMaxLimits. Each range
		/// is checked only when both of its limits are above 0.0001. For example, duct Dp 100 gives
		/// a window of 90 to 110, so a unit drop of 115 fails.
		/// </summary>
		private bool ValidateAhuResults()
		{
			foreach (AhuConnection ductConnection in Connections.FindAll(conn => conn.ConnectionType.Contains("duct")))
			{
				if (ductConnection.SystemType.Contains("supply") || ductConnection.SystemType.Contains("extract"))
				{
					if (ductConnection.Qv_MinLimit_ls > 0.0001 && ductConnection.Qv_MaxLimit_ls > 0.0001)
					{
						if (ductConnection.Qv_MinLimit_ls > ductConnection.Qv_ls || ductConnection.Qv_MaxLimit_ls < ductConnection.Qv_ls)
							return false;
					}

					// If reading these properties throws, the pressure check for this connection
					// is skipped and the loop continues with the next one.
					try
					{
						string dpMinPropName = "DpMin_pa";
						string dpMaxPropName = "DpMax_pa";

						double dpMinDuct = ductConnection.Properties.GetPropertyValue<double>(dpMinPropName);
						double dpMaxDuct = ductConnection.Properties.GetPropertyValue<double>(dpMaxPropName);
						double dpAhu = 0;
						// Any SystemType containing "supply" uses the unit's supply drop, and all
						// others use the extract drop. GetDataFromConnections or
						// SetConfiguratorInputValues must therefore have filled these keys first.
						if (ductConnection.SystemType.Contains("supply"))
						{
							dpAhu = Properties.GetPropertyValue<double>("PressureDropSupply_Pa");
						}
						else
						{
							dpAhu = Properties.GetPropertyValue<double>("PressureDropExtract_Pa");
						}

						if (dpMinDuct > 0.0001 && dpMaxDuct > 0.0001)
						{
							if (dpMinDuct > dpAhu || dpMaxDuct < dpAhu)
								return false;
						}

					}
					catch (Exception e)
					{
						
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Checks the airflow of each supply or extract duct against the
		/// AirFlowMin_ls/AirFlowMax_ls properties on that connection. Only a range whose two limits
		/// are both set above 0.0001 is enforced.
		/// </summary>
		private bool ValidateAhuLimits()
		{
			string airflowMinPropName = "AirFlowMin_ls";
			string airflowMaxPropName = "AirFlowMax_ls";

			foreach (AhuConnection ductConnection in Connections.FindAll(conn => conn.ConnectionType.Contains("duct")))
			{
				if (ductConnection.SystemType.Contains("supply") || ductConnection.SystemType.Contains("extract"))
				{
					double ductLimitMin = ductConnection.Properties.GetPropertyValue<double>(airflowMinPropName);
					double ductLimitMax = ductConnection.Properties.GetPropertyValue<double>(airflowMaxPropName);

					if (ductLimitMin > 0.0001 && ductLimitMax > 0.0001)
					{
						if (ductLimitMin > ductConnection.Qv_ls || ductLimitMax < ductConnection.Qv_ls)
							return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Null or empty IDs are ignored. Here the system ID also serves as the connection ID: if
		/// no connection has that ID, a new zero-sized "duct" connection is added with ID and
		/// SystemID both set to systemID.
		/// </summary>
		protected void SetSystemID(string systemID, string systemType)
		{
			if (!string.IsNullOrEmpty(systemID))
			{
				List<AhuConnection> tempConnection = null;

				if (this != null && Connections != null)
				{
					tempConnection = Connections.FindAll(conn => conn.ID == systemID);
				}

				if (tempConnection.Count == 0)
				{
					Connections.Add(new AhuConnection(systemID, systemType, systemID, 0, 0, new Point3D(), new Vector3D(), new Vector3D(), "duct"));
				}
				else
				{
					foreach (AhuConnection connection in tempConnection)
					{
						connection.SystemID = systemID;
					}
				}
			}
		}

		/// <summary>
		/// The data contract serializer does not run constructors. This hook creates the
		/// collections and defaults before deserialized members are assigned, so lists absent from
		/// the input are still non-null.
		/// </summary>
		[OnDeserializing]
		private void OnDeserializingMethod(StreamingContext context)
		{
			InitializeProperties();
		}

		/// <summary>
		/// Called from both constructors and before deserialization. After it runs, every
		/// collection and helper object used in this class exists, though each is empty.
		/// </summary>
		private void InitializeProperties()
		{
			Properties = new ModelProperties();
			Connections = new List<AhuConnection>();
			Childs = new List<PluginAhu>();
			DxfFileName = string.Empty;
			CustomerData = new CustomerData();
			GmModel = new GmModel();
			Vendor = string.Empty;
			Documents = new DocumentProperties();
		}
		#endregion
	}
}
