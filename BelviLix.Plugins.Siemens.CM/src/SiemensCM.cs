/*
 * Connects the shunt plugin's insert, update and recalculate operations to an external
 * dimensioning page and web service. Insert and update build a form-encoded request holding a
 * fresh session GUID, a method marker and escaped shunt XML. They show that request in a
 * SiemensView dialog and, once the user confirms, deserialize the XML the dialog downloaded.
 * Recalculate uses no dialog: it turns each shunt's CalcToolData into a ServiceReqData, calls
 * GetShunt once per shunt, and fills cloned shunts from the replies. SessionID is shared state:
 * each request builder replaces it, and the dialog must get that same value to fetch the matching
 * result file. Every successful path ends in SetShuntQmodelIDandParams, which sets model ID and
 * parameters from the geometry key.
 */
using BelviLix.Plugins.Siemens.CM.BelreNiaWS;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using BelviLix.Plugins.Siemens.CM;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.UI;

namespace BelviLix.Plugins.Siemens.CM
{
    public class SiemensCM : UI.ShuntDimSwConnectionModule
    {
        /// <summary>
        /// Number of decimal places used for flows; Decimal.Round rounds half to even, so 0.12345
        /// becomes 0.1234 and 0.123456789 becomes 0.1235.
        /// </summary>
        private const int decimals = 4;
        /// <summary>
        /// Replaced by each request builder and passed to SiemensView, which names the result file
        /// after it, so read it only after building the request it belongs to.
        /// </summary>
        public Guid SessionID { get; private set; }

        /// <summary>
        /// Returns the dimensioned shunt, or null when the user cancels the dialog or any step
        /// fails; failures are reported with a message box instead of being thrown.
        /// </summary>
        public override Models.Shunt.Shunt StartInsertOperation(Version pluginVersion_, string applicationName_, PrimaryCircuit primCircuit_, SecondaryCircuit secCircuit_)
        {
            try
            {
                // Flows are rounded to four decimals in place before the input XML is built, so
                // the XML carries the rounded values.
                primCircuit_.Flow_ls = (double)Decimal.Round(System.Convert.ToDecimal(primCircuit_.Flow_ls), SiemensCM.decimals);
                secCircuit_.Flow_ls = (double)Decimal.Round(System.Convert.ToDecimal(secCircuit_.Flow_ls), SiemensCM.decimals);
                // Must run before the dialog is created, because it generates the SessionID the
                // dialog uses to find the result file.
                string insertSiemensInput = GenerateInsertInputXMLForSiemens(pluginVersion_, primCircuit_, secCircuit_);
                List<string> siemensInputList = new List<string>() { insertSiemensInput };

                SiemensView siemensView = new SiemensView(pluginVersion_, applicationName_, siemensInputList, SessionID);
                // GetValueOrDefault turns a null result into false; only a confirmed dialog
                // continues, and cancel or close falls through to return null without any message.
                if (siemensView.ShowDialog().GetValueOrDefault() == true)
                {
                    // The dialog enables its confirm button only after adding a downloaded result,
                    // so a true result means index 0 holds the first downloaded XML; empty or
                    // malformed XML throws into the catch.
                    Models.Shunt.Shunt multiCadShunt = DeserializeObject(siemensView.DimensionOutputList[0]);
                    if (multiCadShunt != null)
                    {
                        // A shunt whose flow function or control valve type is None can't be
                        // dimensioned; the throw only routes control to the catch that shows the
                        // message.
                        if (multiCadShunt.PrimCircuit.FlowFunction == (int)BelviLix.Plugins.Models.Shunt.FlowFunction.None
                            || multiCadShunt.CValve.Type == (int)BelviLix.Plugins.Models.Shunt.ShuntUnit.None)
                        {
                            // no dimension possible: Flow function and Shunt unit should not be none
                            throw new Exception();
                        }
                        else
                        {
                            if (multiCadShunt.CValve.Type == (int)BelviLix.Plugins.Models.Shunt.ShuntUnit.DP)
                            {
                                // increasing control valve min DP_min value to avoid issue with shunt group dimensioning, 
                                // the value is not saved to Siemens insert 
                                multiCadShunt.CValve.DPMin_Pa = multiCadShunt.CValve.DPMin_Pa + 1000;
                                // Assigned after the increase, so the driving pressure takes the
                                // raised minimum: a DPMin_Pa of 5000 becomes 6000 and
                                // DrivingPressure_Pa is set to 6000.
                                multiCadShunt.PrimCircuit.DrivingPressure_Pa = multiCadShunt.CValve.DPMin_Pa;
                            }
                        }

                        // Only the insert path passes "Insert", which puts the valve-side prefix
                        // in front of QModelParams.
                        SetShuntQmodelIDandParams(multiCadShunt, "Insert");
                        return multiCadShunt;
                    }

                    // A null result from deserialization is also sent to the catch.
                    throw new Exception();
                }
            }
            catch
            {
                MessageBox.Show("Shunt data not valid.", "Shunt insert operation", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return null;
        }

        /// <summary>
        /// Same dialog round trip as insert, but with the UPD method and the whole shunt as input;
        /// returns null on cancel or failure.
        /// </summary>
        public override Models.Shunt.Shunt StartUpdateOperation(Version pluginVersion_, string applicationName_, Models.Shunt.Shunt belviLixshunt_)
        {
            try
            {
                belviLixshunt_.PrimCircuit.Flow_ls = (double)Decimal.Round(System.Convert.ToDecimal(belviLixshunt_.PrimCircuit.Flow_ls), SiemensCM.decimals);
                belviLixshunt_.SecCircuit.Flow_ls = (double)Decimal.Round(System.Convert.ToDecimal(belviLixshunt_.SecCircuit.Flow_ls), SiemensCM.decimals);
                string updateSiemensInput = GenerateUpdateInputXMLForSiemens(belviLixshunt_);
                // Stamps the version as major followed by two-digit minor and build, so 3.2.15
                // gives "30215". It is set after the input XML is built, so the sent XML carries
                // the value the shunt had before.
                belviLixshunt_.PluginVersion = string.Format("{0}{1}{2}", pluginVersion_.Major, pluginVersion_.Minor.ToString().PadLeft(2, '0'), pluginVersion_.Build.ToString().PadLeft(2, '0'));
                List<string> siemensInputList = new List<string>() { updateSiemensInput };

                SiemensView siemensView = new SiemensView(pluginVersion_, applicationName_, siemensInputList, SessionID);
                // ShowDialog blocks until the window closes; DialogResult is then checked the same
                // way insert checks the returned value.
                siemensView.ShowDialog();
                if (siemensView.DialogResult == true)
                {
                    Models.Shunt.Shunt multiCadShunt = DeserializeObject(siemensView.DimensionOutputList[0]);
                    if (multiCadShunt != null)
                    {
                        // Unlike insert, the DP minimum is not raised here and the None checks are
                        // not applied; the driving pressure just copies DPMin_Pa.
                        if (multiCadShunt.CValve.Type == (int)BelviLix.Plugins.Models.Shunt.ShuntUnit.DP)
                        {
                            multiCadShunt.PrimCircuit.DrivingPressure_Pa = multiCadShunt.CValve.DPMin_Pa;
                        }

                        // Called without "Insert", so QModelParams gets no valve-side prefix.
                        SetShuntQmodelIDandParams(multiCadShunt);
                        return multiCadShunt;
                    }

                    throw new Exception();
                }

            }
            catch (Exception)
            {
                MessageBox.Show("Shunt data not valid.", "Shunt update operation", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return null;
        }

        /// <summary>
        /// Dimensions every shunt through the web service with no user interaction. The result is
        /// all or nothing: a list with one shunt per input in input order, or null if any shunt
        /// fails. resCode and resMsg report the last service reply or a local failure code.
        /// </summary>
        public override List<Models.Shunt.Shunt> StartRecalculateOperation(Version pluginVersion_, string applicationName_, Models.Shunt.Shunts belviLixShunts_, ref int resCode, ref string resMsg)
        {
            List<Models.Shunt.Shunt> multiCadSiemensShunts = new List<Models.Shunt.Shunt>();
            // Defaults kept when no call is made; with zero shunts the method returns an empty
            // list while these still read -1000.
            resCode = -1000;
            resMsg = "No shunt result from web service";

            using (CursorWait wait = new CursorWait())
            {
                // Blocks the calling thread for one second while the wait cursor is shown, before
                // any request is built.
                System.Threading.Thread.Sleep(1000);
                List<ServiceReqData> webServiceReqDataList;

                try
                {
                    // If this returns null, the Count access in the loop throws and the catch
                    // returns null.
                    webServiceReqDataList = GenerateServiceRequestList(ref belviLixShunts_);

                    belreNiaService ppg = new belreNiaService();
                    // Set once, so the same timeout applies to every GetShunt call in the loop.
                    ppg.Timeout = 5000;

                    for (int i = 0; i < webServiceReqDataList.Count; i++)
                    {
                        // Request i is built from entry i, which came from shunt i, so replies
                        // match belviLixShunts_ by index.
                        GetShuntRequest request = GenerateGetShuntRequest(webServiceReqDataList, i);
                        GetShuntResult result = ppg.GetShunt(request);
                        // Stored before the code check, so a rejecting reply leaves its code and
                        // message for the caller.
                        resCode = result.Code;
                        resMsg = result.Message;

                        if (result.Code == 0) // BelviLix & Siemens BelreNia unity: Result OK
                        {
                            // The reply is written into the object returned by DeepClone, not into
                            // belviLixShunts_[i] itself.
                            Models.Shunt.Shunt multiCADShunt = BelviLix.Plugins.Utils.DeepClone<Models.Shunt.Shunt>(belviLixShunts_[i]);
                            multiCADShunt.ProductCode = result.Result.SiemensKod;
                            multiCADShunt.ProductID = result.Result.SiemensKod;

                            // Type 1 takes its KVS limits and driving pressure from the reply;
                            // type 2 takes the DP limits and sets the driving pressure to the
                            // minimum. Any other type records -1001 and throws, and the catch
                            // returns null with that code kept.
                            switch (multiCADShunt.CValve.Type) // BelviLix: Dimension Options/See input values BelviLix
                            {
                                // KVS
                                case 1:
                                    multiCADShunt.CValve.KVSMin = (double)result.Result.kvs_min;
                                    multiCADShunt.CValve.KVSMax = (double)result.Result.Komponenter.SVKvs;
                                    multiCADShunt.PrimCircuit.DrivingPressure_kPa = (double)result.Result.Varden.dP_prim;
                                    break;

                                // DP
                                case 2:
                                    multiCADShunt.CValve.DPMin_kPa = result.Result.dp_min;
                                    multiCADShunt.CValve.DPMax_kPa = result.Result.dp_max;
                                    // For a DP shunt the driving pressure equals the returned
                                    // minimum, with no added margin as on insert.
                                    multiCADShunt.PrimCircuit.DrivingPressure_kPa = (double)multiCADShunt.CValve.DPMin_kPa;
                                    break;
                                default:
                                    resCode = -1001;
                                    resMsg = "Unsupported shunt unit from web service";

                                    throw new Exception();
                            }

                            // SIEMENS: Valveposition visible
                            multiCADShunt.CValve.Position = (short)result.Result.pos;

                            // ***SIEMENS PRODUCT INFO***
                            // Product code after dimension tool
                            multiCADShunt.GeometryKey = result.Result.CADgeometry_key;
                            // For each returned row, every ProductInfo item with the same Item
                            // name gets that Value; rows with no match are ignored, and items with
                            // no row keep their cloned values.
                            foreach (row item in result.Result.product_info)
                            {
                                foreach (Models.Shunt.ProductInfoItem infoItem in multiCADShunt.ProductInfo)
                                {
                                    if (infoItem.Item == item.Item)
                                    {
                                        infoItem.Value = item.Value;
                                    }
                                }
                            }

                            // QModelID and Params
                            SetShuntQmodelIDandParams(multiCADShunt);

                            multiCadSiemensShunts.Add(multiCADShunt);
                        }
                        else // not a BelviLix error code
                        {
                            // A non-zero code ends the loop and discards any shunts already
                            // dimensioned.
                            return null;
                        }
                    }
                }
                catch
                {
                    // Any exception, including a failed GetShunt call, returns null; resCode and
                    // resMsg keep whatever was last set.
                    return null;
                }
            }

            return multiCadSiemensShunts;
        }

        /// <summary>
        /// Generates the input for the Siemens belreNia dimensioning page.
        /// </summary>
        /// <param name="primCircuit">The primary flow measurements which are delivered through this parameter.</param>
        /// <param name="secCircuit">The secondary flow measurements which are delivered through this parameter.</param>
        /// <returns>The generated input string.</returns>
        private string GenerateInsertInputXMLForSiemens(Version pluginVersion, PrimaryCircuit primCircuit, SecondaryCircuit secCircuit)
        {
            StringBuilder inputString = new StringBuilder();
            // A new GUID per request ties this input to the result file the dialog downloads
            // later.
            SessionID = Guid.NewGuid();
            inputString.Append("sessionID=" + SessionID);
            inputString.Append("&method=INS");
            inputString.Append("&inputParams=");
            // Only the XML is percent-encoded, so its & and = characters can't split the form
            // fields; the body reads sessionID=<guid>&method=INS&inputParams=<escaped XML>.
            return inputString.ToString() + Uri.EscapeDataString(GenerateInputXml(pluginVersion, primCircuit, secCircuit));
        }

        private string GenerateUpdateInputXMLForSiemens(Models.Shunt.Shunt belviLixshunt_)
        {
            StringBuilder inputString = new StringBuilder();
            SessionID = Guid.NewGuid();
            inputString.Append("sessionID=" + SessionID);
            inputString.Append("&method=UPD");
            inputString.Append("&inputParams=");
            // CalcToolData is cleared so the serializer writes an empty calc_tool_data element,
            // which SerializeObject then fills with the saved raw data rather than text-escaped
            // XML. The value is restored afterward so the field keeps its value on the caller's
            // shunt.
            string calcToolData = belviLixshunt_.CalcToolData;
            // bring just the data from Siemens
            belviLixshunt_.CalcToolData = string.Empty;
            string input = SerializeObject(belviLixshunt_, calcToolData);
            belviLixshunt_.CalcToolData = calcToolData;
            return inputString.ToString() + Uri.EscapeDataString(input);
        }


        /// <summary>
        /// Assigns Qmodel and the correspondent parameters according to the shunt size.
        /// </summary>
        private void SetShuntQmodelIDandParams(Models.Shunt.Shunt shunt_, string operation_ = "")
        {
            // Reset first so parameters from an earlier call never carry over.
            shunt_.QModelParams = String.Empty;

            // Insert only: position 0 adds "SID=L;", position 1 adds "SID=R;", and any other
            // position adds nothing.
            if (operation_ == "Insert")
            {
                if (shunt_.CValve.Position == 0)
                {
                    shunt_.QModelParams = "SID=L;";
                }
                else if (shunt_.CValve.Position == 1)
                {
                    shunt_.QModelParams = "SID=R;";
                }
            }

            // GeometryKey must not be null. An unlisted key leaves QModelID unchanged and
            // QModelParams holding only the prefix. For example, insert with position 1 and key
            // "easy_dn32" gives QModelID "siemens_easyshunt_001" and params
            // "SID=R;L=620;W=160;H=440;D=32".
            switch (shunt_.GeometryKey.ToUpper())
            {
                case "VARISHUNT_VFG_DN25":
                    shunt_.QModelID = "siemens_varishunt_001";
                    shunt_.QModelParams = shunt_.QModelParams + "L=280;W=130;H=333;D=25;D1Z=100;D2Z=160";
                    break;
                case "VARISHUNT_VFG_DN40":
                    shunt_.QModelID = "siemens_varishunt_001";
                    shunt_.QModelParams = shunt_.QModelParams + "L=358;W=170;H=412;D=40;D1Z=140;D2Z=200";
                    break;
                case "VARISHUNT_VFF_DN65":
                    shunt_.QModelID = "siemens_varishunt_001";
                    shunt_.QModelParams = shunt_.QModelParams + "L=440;W=190;H=595;D=65;D1Z=210;D2Z=320";
                    break;
                case "EASY_DN25":
                    shunt_.QModelID = "siemens_easyshunt_001";
                    shunt_.QModelParams = shunt_.QModelParams + "L=440;W=105;H=320;D=25";
                    break;
                case "EASY_DN32":
                    shunt_.QModelID = "siemens_easyshunt_001";
                    shunt_.QModelParams = shunt_.QModelParams + "L=620;W=160;H=440;D=32";
                    break;
                case "EASY_DN50":
                    shunt_.QModelID = "siemens_easyshunt_001";
                    shunt_.QModelParams = shunt_.QModelParams + "L=870;W=210;H=630;D=50";
                    break;
            }
        }

        /// <summary>
        /// Deserializes a shunt object from an XML string.
        /// </summary>
        /// <param name="xmlData_">The XML string to deserialize.</param>
        /// <returns>A deserialized MultiCAD shunt object.</returns>
        private Models.Shunt.Shunt DeserializeObject(string xmlData_)
        {
            // Null or empty XML throws; each caller catches it.
            if (string.IsNullOrEmpty(xmlData_))
            {
                throw new Exception();
            }

            // for security reasons hide the shunt manufacturer specific calculation data from the XML
            int startPoint = xmlData_.IndexOf("<calc_tool_data>", StringComparison.Ordinal) + ("<calc_tool_data>").Length;
            // startPoint is the index just past the opening tag; the text between the tags is cut
            // out and the element is left empty. For example,
            // <a><calc_tool_data><x/></calc_tool_data></a> yields "<x/>" and
            // <a><calc_tool_data></calc_tool_data></a>.
            int endPoint = xmlData_.IndexOf("</calc_tool_data>", StringComparison.Ordinal);
            string calc_tool_data = xmlData_.Substring(startPoint, endPoint - startPoint);
            xmlData_ = xmlData_.Remove(startPoint, endPoint - startPoint);

            // The rest of the XML is deserialized, then the cut-out text is stored verbatim in
            // CalcToolData.
            BelviLix.Plugins.Models.Shunt.Shunt multiCADShunt = XmlSerializeUtils.DeserializeObject<BelviLix.Plugins.Models.Shunt.Shunt>(xmlData_);
            multiCADShunt.CalcToolData = calc_tool_data;
            return multiCADShunt;
        }

        /// <summary>
        /// Serializes a MultiCad shunt object to an XML string.
        /// </summary>
        /// <param name="belviLixshunt_">The MultiCAD shunt object to serialize.</param>
        /// <param name="notSerializedData_">This data is added into the resulting XML string after serialization. This data should be valid XML.</param>
        /// <returns>The resulting XML string.</returns>
        private string SerializeObject(Models.Shunt.Shunt belviLixshunt_, string notSerializedData_)
        {
            string shuntXml = XmlSerializeUtils.SerializeObject(belviLixshunt_);
            string siemensXmlValidData = "<calc_tool_data>" + notSerializedData_ + "</calc_tool_data>";
            // The serializer may write the empty element in self-closing form, with or without a
            // space, or as an open and close pair. Each form is tried in turn and the first one
            // found is replaced; if none is found, the XML comes back without the data.
            if (shuntXml.Contains("<calc_tool_data />"))
                shuntXml = shuntXml.Replace("<calc_tool_data />", siemensXmlValidData);
            else if (shuntXml.Contains("<calc_tool_data/>"))
                shuntXml = shuntXml.Replace("<calc_tool_data/>", siemensXmlValidData);
            else
                shuntXml = shuntXml.Replace("<calc_tool_data></calc_tool_data>", siemensXmlValidData);
            return shuntXml;
        }

        /// <summary>
        /// Generates Siemens API service request data from the BelviLix shunt list object.
        /// </summary>
        /// <param name="belviLixShuntList_">List of BelviLix shunt objects, which needs to dimensioned in web service.</param>
        /// <returns>list of Siemens API service request data.</returns>
        private List<ServiceReqData> GenerateServiceRequestList(ref Models.Shunt.Shunts belviLixShuntList_)
        {
            // Builds one entry per shunt, in shunt order.
            List<ServiceReqData> webServiceReqDataList = new List<ServiceReqData>();
            for (int i = 0; i < belviLixShuntList_.Count; i++)
            {
                // CalcToolData holds element content only; wrapping it in a serviceReqData root
                // makes a document that deserializes to ServiceReqData.
                string input = "<serviceReqData>" + belviLixShuntList_[i].CalcToolData + "</serviceReqData>";

                try
                {
                    ServiceReqData data = XmlSerializeUtils.DeserializeObject<ServiceReqData>(input);
                    // belviLixShunt_.PrimCircuit.Flow_ls has 8 decimals from BelviLix and not comparable with Siemens API request input (4 decimals )
                    // give 4 decimals and same type as in Siemens API request input
                    data.PrimartFlode = Decimal.Round(System.Convert.ToDecimal(belviLixShuntList_[i].PrimCircuit.Flow_ls), decimals);
                    data.SekundartFlode = Decimal.Round(System.Convert.ToDecimal(belviLixShuntList_[i].SecCircuit.Flow_ls), decimals);
                    // Flows and pressures overwrite whatever CalcToolData held, so the request
                    // reflects the shunt's current circuits.
                    data.PrimartTryckfall = (decimal)belviLixShuntList_[i].PrimCircuit.DrivingPressure_Pa;
                    // belviLixShunt_.SecCircuit.PressureDrop_pa has 0 decimals from BelviLix and not comparable with Siemens API request input (4 decimals )
                    // would cause a Siemens API request validation error (same on BelviLix Siemens DUMMY Unity test mode), 
                    // thus: decimal to double and same type as in Siemens API request input
                    data.SekundartTryckfall = (decimal)belviLixShuntList_[i].SecCircuit.PressureDrop_pa;
                    webServiceReqDataList.Add(data);
                }
                catch
                {
                    // One bad entry discards the whole list.
                    return null;
                }
            }
            return webServiceReqDataList;
        }


        /// <summary>
        /// Copies entry i field by field. The casts to the proxy's enum types don't check that a
        /// value is defined, so an out-of-range number passes through unchanged.
        /// </summary>
        private BelreNiaWS.GetShuntRequest GenerateGetShuntRequest(List<ServiceReqData> webServiceReqDataList, int i)
        {
            BelreNiaWS.GetShuntRequest request = new GetShuntRequest()
            {
                Shunt = (BelreNiaWS.psSHG_Utforande)webServiceReqDataList[i].ShuntType,
                Kopplingsmodell = (BelreNiaWS.psSHG_Modell)webServiceReqDataList[i].Kopplingsmodell,
                VarishuntModell = (BelreNiaWS.psSHG_VarishuntModell)webServiceReqDataList[i].VarishuntModell,
                Stryventil = (BelreNiaWS.psSV_Modell)webServiceReqDataList[i].Stryventil,
                Koppel = (BelreNiaWS.psSHG_Koppel)webServiceReqDataList[i].Koppel,
                Material = (BelreNiaWS.psMaterial)webServiceReqDataList[i].Material,
                InjusteringsvntilPrim = (BelreNiaWS.psRV_Fabrikat)webServiceReqDataList[i].InjusteringsvntilPrim,
                InjusteringsvntilSek = (BelreNiaWS.psRV_Fabrikat)webServiceReqDataList[i].Injusteringsvntilsek,
                Isolering = (BelreNiaWS.psIsolering)webServiceReqDataList[i].Isolering,
                Berakningstemperatur = (BelreNiaWS.psSystemTemp)webServiceReqDataList[i].Berakningstemperatur,
                MaxVattenhastighet = webServiceReqDataList[i].MaxVattenhastighet,
                PrimartFlode = webServiceReqDataList[i].PrimartFlode,
                SekundartFlode = webServiceReqDataList[i].SekundartFlode,
                PrimartTryckfall = webServiceReqDataList[i].PrimartTryckfall,
                SekundartTryckfall = webServiceReqDataList[i].SekundartTryckfall,
                Frysskydd = (BelreNiaWS.psKompensationsTyp)webServiceReqDataList[i].Frysskydd,
                GlykolSort = (BelreNiaWS.psGlykolSort)webServiceReqDataList[i].GlykolSort,
                Koncentration = (BelreNiaWS.psGlykolHalt)webServiceReqDataList[i].Koncentration,
                Temperatur = (BelreNiaWS.psGlykolTemp)webServiceReqDataList[i].Temperatur,
                Fabrikat = (BelreNiaWS.psPfabrikat)webServiceReqDataList[i].Fabrikat,
                Spanning = (BelreNiaWS.psPspanning)webServiceReqDataList[i].Spanning,
                Arbetssatt = (BelreNiaWS.psArbetssatt)webServiceReqDataList[i].Arbetssatt,
                Styrning = (BelreNiaWS.psStyrning)webServiceReqDataList[i].Styrning,
                Vattenflode = (BelreNiaWS.psEnhetVatten)webServiceReqDataList[i].Vattenflode,
                Tryck = (BelreNiaWS.psEnhetTryck)webServiceReqDataList[i].Tryck,
                Kostnad = (BelreNiaWS.psPumpEkonomi)webServiceReqDataList[i].Kostnad
            };
            return request;
        }

        /// <summary>
        /// Serializes each element in order; an empty input gives an empty list.
        /// </summary>
        private List<string> SerializeObjectListToStringList<T>(List<T> objectList_)
        {
            List<string> serializedObjList = new List<string>();

            foreach (T obj in objectList_)
            {
                serializedObjList.Add(XmlSerializeUtils.SerializeObject(obj));
            }

            return serializedObjList;
        }
    }
}
