/*
 * Drives the shunt commands a host plugin exposes: insert, update, recalculate, mirror, copy and
 * view. Each command asks the subclass for the host's heating and cooling systems and reads or
 * refreshes shunt circuit data through the shared static ShuntService. It then hands the shunt to
 * ShuntConnModule for a calculation dialog, writes the result back and records statistics.
 * Recalculation spans several calls: CommandRecalculate fills belviLixShuntList,
 * RecalculateAndProcessShunts fills recalcShuntList and calcReportList, and the report dialog
 * later calls UpdateRecalculatedShunts through a delegate, so all three lists are paired by index.
 */
using BelviLix.Plugins.Models.Shunt;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BelviLix.Plugins.UI
{
    public abstract class ShuntApplication : BasePluginApplication
    {
        /// <summary>
        /// Static, so one service instance is shared by every ShuntApplication object; every
        /// command calls it without a null check, so it has to be assigned first.
        /// </summary>
        protected static ShuntService ShuntService;
        /// <summary>
        /// Runs the insert, update and recalculate dialogs and returns the calculated shunt, or
        /// null when the user cancels.
        /// </summary>
        protected ShuntDimSwConnectionModule ShuntConnModule;
        /// <summary>
        /// Shunts chosen for the latest recalculation, refreshed from the host systems; entry i
        /// pairs with recalcShuntList[i] and calcReportList[i].
        /// </summary>
        private Shunts belviLixShuntList;
        /// <summary>
        /// Shunts returned by the recalculation dialog, used only when there is one per entry of
        /// belviLixShuntList.
        /// </summary>
        private List<Shunt> recalcShuntList;
        /// <summary>
        /// One report row per recalculated shunt, built by GenerateCalculationReport and given its
        /// status text by UpdateRecalculatedShunts.
        /// </summary>
        private List<CalculationReportItem> calcReportList;

        /// <summary>
        /// Matches UpdateRecalculatedShunts, which the report dialog calls to apply the
        /// recalculated shunts and get the refreshed rows back.
        /// </summary>
        public delegate List<CalculationReportItem> DrawingUpdater();

        /// <summary>
        /// Fills two caller-created lists; the first is treated as supply systems and the second as
        /// return systems.
        /// </summary>
        public abstract void GetHeatingAndCoolingSystems(ref List<BelviLixProjectSystem> systems1,
            ref List<BelviLixProjectSystem> systems2);

        /// <summary>
        /// An empty result means the user cancelled.
        /// </summary>
        public abstract List<string> PrimarySystemSelection(List<BelviLixProjectSystem> systems1,
            List<BelviLixProjectSystem> systems2);

        public abstract string GetPlatformName();

        public abstract string GetPlatformVersion();

        public ShuntApplication(string pluginName, string loggingConfigurationFile) : base(pluginName,
            loggingConfigurationFile)
        {
        }

        public virtual void CommandInsert(Version pluginVersion)
        {
            var systems1 = new List<BelviLixProjectSystem>();
            var systems2 = new List<BelviLixProjectSystem>();
            GetHeatingAndCoolingSystems(ref systems1, ref systems2);

            var primSystem = PrimarySystemSelection(systems1, systems2);

            // if user cancelled
            if (primSystem.Count < 1) return;

            // Each read returns null when it can't get its data, and the command then stops here
            // without a message of its own.
            var primCircuit = ShuntService.ReadPrimaryCircuitDataFromSystem(systems1, systems2, primSystem);
            if (primCircuit == null) return;

            var customerSec = ShuntService.ReadSecCircuitPipeData(systems1, systems2);
            if (customerSec == null) return;

            // Primary flow is derived from the secondary data, so this runs after both reads and
            // before the dialog receives the circuits.
            primCircuit.CalculateFlow(customerSec);

            var customerShunt =
                ShuntConnModule.StartInsertOperation(pluginVersion, CustomerData.ApplicationName, primCircuit,
                    customerSec);
            // if user cancelled
            if (customerShunt == null) return;

            // Takes system IDs and temperatures from the circuits read from the host, so the
            // inserted shunt stays tied to those systems.
            SetShuntSystemIDsAndTemperatures(ref customerShunt, primCircuit, customerSec);

            // Statistics are recorded only when the insert succeeds.
            if (ShuntService.InsertShunt(customerShunt))
            {
                AddStatistics(JalvoTor.Action.Insert, customerShunt.ProductID,
                    customerShunt.ProductCode, GetPlatformName(), GetPlatformVersion());
            }
        }

        public virtual void CommandUpdate(Version pluginVersion, string prompt)
        {
            var belviLixShunt = ShuntService.ShuntSelection(prompt);
            // if user cancelled
            if (belviLixShunt == null) return;

            var systems1 = new List<BelviLixProjectSystem>();
            var systems2 = new List<BelviLixProjectSystem>();
            GetHeatingAndCoolingSystems(ref systems1, ref systems2);
            // Stops with an error message when the required systems are missing.
            if (CheckSystemsExistence(systems1, systems2) == false) return;

            // Refreshed first, so the balance check sees the circuits as the host has them now.
            ShuntService.UpdateShuntData(ref belviLixShunt, systems1, systems2);

            // A circuit counts as balanced only when its flow and pressure values are above zero.
            if (!ShuntPrimaryCircuitBalanced(belviLixShunt) || !ShuntSecondaryCircuitBalanced(belviLixShunt))
            {
                MessageBox.Show("Primary and secondary circuit must be balanced\r\nbefore updating a shunt unit.",
                    "Shunt update operation",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (belviLixShunt.IsTtmShuntWithPressureReq())
            {
                // GetPrimarySystemPressure shows its own error when the pressure can't be read, so
                // a null here just ends the command.
                double? primarySystemPressure_pa = GetPrimarySystemPressure(belviLixShunt, systems1);
                if (primarySystemPressure_pa == null) return;
                ShuntService.UpdateShuntPressureReq(ref belviLixShunt, primarySystemPressure_pa);
            }

            var customerShunt = ShuntConnModule.StartUpdateOperation(pluginVersion, CustomerData.ApplicationName, belviLixShunt);
            // if user cancelled
            if (customerShunt == null) return;

            // Uses the refreshed circuits of the stored shunt, not values from the dialog.
            SetShuntSystemIDsAndTemperatures(ref customerShunt, belviLixShunt.PrimCircuit, belviLixShunt.SecCircuit);

            // Carries the stored side marker over when the dialog's result lacks one.
            UpdateShuntQModelParams(ref customerShunt, belviLixShunt);

            var res = string.Empty;
            var caption = "Update single shunt unit";
            var btn = MessageBoxButton.OK;
            var icon = MessageBoxImage.Information;

            // Any code other than Failure is cast straight to a statistics action, so the
            // service's codes must match the Action enum values.
            var updateResCode = ShuntService.UpdateSingleShunt(belviLixShunt, customerShunt, out res);
            // Both outcomes show the service's message text; only the icon differs, and a failure
            // is not counted in statistics.
            if (updateResCode == ShuntService.UpdateStatus.Failure)
            {
                icon = MessageBoxImage.Error;
            }
            else
            {
                AddStatistics((JalvoTor.Action)updateResCode, customerShunt.ProductID, customerShunt.ProductCode, GetPlatformName(), GetPlatformVersion());
            }

            MessageBox.Show(res, caption, btn, icon);
        }

        public virtual void CommandRecalculate(Version pluginVersion, string prompt)
        {
            // Reset on each run so an earlier selection can't leak into this recalculation.
            belviLixShuntList = new Shunts();
            // Counts selected entries whose type needs a primary system pressure; the prompt
            // wording and the single pressure read below depend on it.
            var shuntSetAutomatedPrimPressure = 0;
            var shunts = ShuntService.ShuntSelections(prompt);
            // A null selection means the user cancelled.
            if (null == shunts)
            {
                return;
            }

            var systems1 = new List<BelviLixProjectSystem>();
            var systems2 = new List<BelviLixProjectSystem>();
            GetHeatingAndCoolingSystems(ref systems1, ref systems2);
            if (CheckSystemsExistence(systems1, systems2) == false) return;

            foreach (var shunt in shunts)
            {
                if (shunt.IsPremaShuntWithoutMainPump() || shunt.IsTtmShuntWithPressureReq())
                {
                    shuntSetAutomatedPrimPressure++;
                }

                var belviLixShunt = shunt;
                // A shunt selected twice is refreshed and listed only once.
                if (!belviLixShuntList.Contains(belviLixShunt))
                {
                    ShuntService.UpdateShuntData(ref belviLixShunt, systems1, systems2);
                    belviLixShuntList.Add(belviLixShunt);
                }

            }

            // One unbalanced shunt stops the whole batch before the confirmation prompt.
            if (!CheckSystemsBalanceCalculation(belviLixShuntList)) return;

            if (belviLixShuntList.Count != 0)
            {
                var automatedPrimarySystemCalcText = string.Empty;
                // With 2 such shunts the text says "shunts" and asks the user to pick the primary
                // supply and return pipes; with 0 no extra text is added.
                if (shuntSetAutomatedPrimPressure >= 1)
                {
                    automatedPrimarySystemCalcText =
                        string.Format("\n\nThe selection contains shunt{0} where primary circuit pressure is required as input for shunt recalculation.\n\nPlease proceed by selecting the outermost parts of primary system supply and return pipes.",
                            (shuntSetAutomatedPrimPressure > 1) ? "s" : string.Empty);
                }

                // Example: 3 listed shunts give "3 shunt units selected for recalculation.";
                // choosing Cancel ends the command.
                if (MessageBox.Show(string.Format("{0} shunt unit{1} selected for recalculation.{2}",
                        belviLixShuntList.Count,
                        (belviLixShuntList.Count > 1) ? "s" : string.Empty, automatedPrimarySystemCalcText),
                        "Shunt recalculate operation",
                        MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                {
                    if (shuntSetAutomatedPrimPressure >= 1)
                    {
                        // The pressure is read once and applied to both shunt types that need it;
                        // a null result ends the command before any recalculation.
                        var resPrimarySystemPressure = ShuntService.ReadPrimCircuitPipeData(systems1);
                        if (null == resPrimarySystemPressure)
                        {
                            return;
                        }

                        foreach (var shunt in belviLixShuntList.Where(shunt => shunt.IsPremaShuntWithoutMainPump()))
                        {
                            var plugShunt = shunt;
                            ShuntService.UpdateShuntPressureReq(ref plugShunt, resPrimarySystemPressure);
                        }

                        foreach (var shunt in belviLixShuntList.Where(shunt => shunt.IsTtmShuntWithPressureReq()))
                        {
                            var plugShunt = shunt;
                            ShuntService.UpdateShuntPressureReq(ref plugShunt, resPrimarySystemPressure);
                        }
                    }

                    RecalculateAndProcessShunts(pluginVersion);
                }
            }
        }

        public virtual void CommandMirror(string prompt)
        {
            try
            {
                var shunt = ShuntService.ShuntSelection(prompt);
                if (shunt != null)
                {
                    var mirroredShunt = shunt;

                    // Only the side marker changes: an L side becomes R, otherwise an R side
                    // becomes L, and a string with neither stays as it is.
                    if (!string.IsNullOrEmpty(mirroredShunt.QModelParams))
                    {
                        if (mirroredShunt.QModelParams.Contains("SID=L"))
                        {
                            mirroredShunt.QModelParams = mirroredShunt.QModelParams.Replace("SID=L", "SID=R");
                        }
                        else if (mirroredShunt.QModelParams.Contains("SID=R"))
                        {
                            mirroredShunt.QModelParams = mirroredShunt.QModelParams.Replace("SID=R", "SID=L");
                        }
                    }

                    // Any exception from selection or replacement ends in the failure message
                    // below.
                    ShuntService.ReplaceShuntUnit(shunt, mirroredShunt);
                }
            }
            catch
            {
                MessageBox.Show("Mirror operation failed.", "Shunt mirror operation", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public virtual void CommandCopy(string prompt)
        {
            // A null selection skips the whole command.
            var copiedShunt = ShuntService.ShuntSelection(prompt);
            
            string startSupCircuitSystemId = string.Empty;
            string startRetCircuitSystemId = string.Empty;
            var startUserCode = copiedShunt != null ? copiedShunt.UserCode : null;

            if (copiedShunt != null)
            {
                // Repeats so the user can place several copies; the loop ends only when the dialog
                // is closed without confirming.
                while (true)
                {
                    var systems1 = new List<BelviLixProjectSystem>();
                    var systems2 = new List<BelviLixProjectSystem>();
                    GetHeatingAndCoolingSystems(ref systems1, ref systems2);

                    // The start system names are resolved only while still empty; a failed lookup
                    // leaves null, which IsNullOrEmpty treats as empty, so it is tried again on
                    // the next pass.
                    if (!string.IsNullOrEmpty(copiedShunt.SecCircuit.SystemId1) &&
                        string.IsNullOrEmpty(startSupCircuitSystemId))
                    {
                        var sup1Sys = systems1.FirstOrDefault(system => system.ID == copiedShunt.SecCircuit.SystemId1);
                        startSupCircuitSystemId = sup1Sys != null ? sup1Sys.ToString() : null;
                    }

                    if (!string.IsNullOrEmpty(copiedShunt.SecCircuit.SystemId2) &&
                        string.IsNullOrEmpty(startRetCircuitSystemId))
                    {
                        var sup2Sys = systems2.FirstOrDefault(system => system.ID == copiedShunt.SecCircuit.SystemId2);
                        startRetCircuitSystemId = sup2Sys != null ? sup2Sys.ToString() : null;
                    }

                    // Restores the original user code before CreateShuntUserCode runs, so each
                    // suggestion starts from the source shunt's code, not the previous copy's.
                    copiedShunt.UserCode = startUserCode;
                    var createCopyDialog = new CopyShuntDialog(CustomerData.ApplicationName, startSupCircuitSystemId,
                        startRetCircuitSystemId, systems1, systems2, startUserCode,
                        copiedShunt.CreateShuntUserCode());

                    createCopyDialog.ShowDialog();
                    if (createCopyDialog.DialogResult != true) break;

                    copiedShunt.SecCircuit.SystemId1 = createCopyDialog.SelectedSecSupCircuitSystemID;
                    copiedShunt.SecCircuit.SystemId2 = createCopyDialog.SelectedSecRetCircuitSystemID;
                    copiedShunt.UserCode = createCopyDialog.SelectedUserCode;
                    // Gives each copy a new product ID and code before it is inserted.
                    copiedShunt.RandomizeProductIdAndCode();

                    if (ShuntService.InsertShunt(copiedShunt))
                    {
                        AddStatistics(JalvoTor.Action.Insert, copiedShunt.ProductID,
                            copiedShunt.ProductCode, GetPlatformName(), GetPlatformVersion());
                    }
                }
            }
        }

        public virtual void CommandView(string prompt)
        {
            var resShunt = ShuntService.ShuntSelection(prompt);
            if (resShunt != null)
            {
                var viewDialog = new ViewDataDialog(CustomerData.ApplicationName, CustomerData.Logo, resShunt.ProductInfo);
                viewDialog.ShowDialog();
            }
        }

        public List<CalculationReportItem> UpdateRecalculatedShunts()
        {
            // Yields one status code per shunt, read in the same order as calcReportList and
            // recalcShuntList.
            var updateStates = ShuntService.UpdateMultipleShunts(belviLixShuntList, recalcShuntList);

            for (var i = 0; i < updateStates.Count; i++)
            {
                // Example: codes -2, -1 and 3 give the statuses "", "Failed" and "Updated"; a code
                // not listed here leaves the row's status as it was.
                switch (updateStates[i])
                {
                    case -2:
                        calcReportList[i].UpdateStatus = string.Empty;
                        break;
                    case -1:
                        calcReportList[i].UpdateStatus = "Failed";
                        break;
                    case 2:
                        calcReportList[i].UpdateStatus = "Replaced";
                        break;
                    case 3:
                        calcReportList[i].UpdateStatus = "Updated";
                        break;
                }

                // Negative codes are never recorded; codes 2 and 3 are recorded as the action with
                // that value.
                if (updateStates[i] >= 0)
                {
                    AddStatistics((JalvoTor.Action)updateStates[i], recalcShuntList[i].ProductID,
                        recalcShuntList[i].ProductCode, GetPlatformName(), GetPlatformVersion());
                }
            }

            return calcReportList;
        }

        private bool CheckSystemsBalanceCalculation(Shunts shunts)
        {
            // Stops at the first unbalanced shunt and shows one message for the whole batch.
            foreach (var belviLixShunt in shunts)
            {
                if (!ShuntPrimaryCircuitBalanced(belviLixShunt) || !ShuntSecondaryCircuitBalanced(belviLixShunt))
                {
                    MessageBox.Show("Primary and secondary circuits must be balanced\r\nbefore recalculating shunt units.",
                        "Shunt recalculate operation",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }

            return true;
        }

        private bool CheckSystemsExistence(List<BelviLixProjectSystem> supplySystems, List<BelviLixProjectSystem> returnSystems)
        {
            var ret = true;
            // On the platform matched by this name check both lists must be non-empty; elsewhere
            // only the first list is required.
            if (GetPlatformName().Contains("Revit"))
            {
                if (supplySystems.Count == 0 || returnSystems.Count == 0) ret = false;
            }
            else
            {
                if (supplySystems.Count == 0) ret = false;
            }

            if (ret == false)
            {
                MessageBox.Show("No heating or cooling systems detected.", "Shunt update operation",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

            return ret;
        }

        private void RecalculateAndProcessShunts(Version pluginVersion)
        {
            var resCode = 0;
            var resMsg = string.Empty;
            recalcShuntList =
                ShuntConnModule.StartRecalculateOperation(pluginVersion, CustomerData.ApplicationName, belviLixShuntList,
                    ref resCode, ref resMsg);

            // Results are used only when there is one per input shunt, because every later step
            // pairs the two lists by index.
            if (recalcShuntList != null && recalcShuntList.Count != 0 &&
                recalcShuntList.Count == belviLixShuntList.Count)
            {
                // Copy system IDs
                for (var i = 0; i < recalcShuntList.Count; i++)
                {
                    var customerShunt = recalcShuntList[i];
                    // Keeps the host's system IDs, temperatures and side marker on each result, as
                    // the single update does.
                    SetShuntSystemIDsAndTemperatures(ref customerShunt, belviLixShuntList[i].PrimCircuit,
                        belviLixShuntList[i].SecCircuit);
                    UpdateShuntQModelParams(ref customerShunt, belviLixShuntList[i]);

                    recalcShuntList[i] = customerShunt;
                }

                // Generate "Calculation report" window
                GenerateCalculationReport(ref recalcShuntList, belviLixShuntList);
                // The dialog calls UpdateRecalculatedShunts through this delegate, which works on
                // the three list fields filled above.
                var drawingUpdateDelegate = new DrawingUpdater(UpdateRecalculatedShunts);
                var showResultDialog = new CalculationReportDialog(CustomerData.ApplicationName, CustomerData.Logo,
                    calcReportList, drawingUpdateDelegate);
                showResultDialog.ShowDialog();
            }
            else
            {
                // A positive resCode ends without a message; zero or a negative code is shown as
                // -1.
                if (resCode <= 0)
                {
                    resCode = -1;
                    MessageBox.Show(string.Format("Recalculate operation failed.\r\nCode: {0}\r\nMessage: All shunts not recalculated.", resCode),
                        "Shunt recalculate operation",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private double? GetPrimarySystemPressure(Shunt shunt, List<BelviLixProjectSystem> systems)
        {
            double? systemPressure = null;

            // Returns null both when this shunt type needs no pressure and when the read fails;
            // only the failure shows a message.
            if (shunt.IsTtmShuntWithPressureReq())
            {
                systemPressure = ShuntService.ReadPrimCircuitPipeData(systems);
                if (systemPressure == null)
                {
                    MessageBox.Show("Cannot resolve primary system pressure.", "Shunt update operation",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }

            return systemPressure;
        }

        private void GenerateCalculationReport(ref List<Shunt> recalcShuntListReport, List<Shunt> belviLixShuntListReport)
        {
            calcReportList = new List<CalculationReportItem>();

            // Builds one row per recalculated shunt, in list order.
            foreach (var shunt in recalcShuntListReport)
            {
                var repItem = new CalculationReportItem {ProductCode = shunt.ProductCode, UserCode = shunt.UserCode};

                // For Success and Warning rows, the result is compared with the original at the
                // same position: matching product data means a data update, otherwise a
                // replacement. An Error row asks for the update command, and any other status
                // leaves both fields unset.
                if (shunt.CalcStatus == (int)Shunt.CalcStatusValue.Success)
                {
                    repItem.CalcStatus = "Success";
                    if (shunt.ProductDataComparison(belviLixShuntListReport[recalcShuntListReport.IndexOf(shunt)]) == true)
                    {
                        repItem.OperType = "Unit data update";
                    }
                    else
                    {
                        repItem.OperType = "Unit replacement";
                    }
                }
                else if (shunt.CalcStatus == (int)Shunt.CalcStatusValue.Error)
                {
                    repItem.CalcStatus = "Error";
                    repItem.OperType = "Please run update command";
                }
                else if (shunt.CalcStatus == (int)Shunt.CalcStatusValue.Warning)
                {
                    repItem.CalcStatus = "Warning";
                    if (shunt.ProductDataComparison(belviLixShuntListReport[recalcShuntListReport.IndexOf(shunt)]))
                    {
                        repItem.OperType = "Unit data update";
                    }
                    else
                    {
                        repItem.OperType = "Unit replacement";
                    }
                }

                calcReportList.Add(repItem);
            }
        }

        private bool ShuntPrimaryCircuitBalanced(Shunt shunt)
        {
            // Shunts of this type without a main pump need only a positive primary flow; all
            // others also need a positive driving pressure. A zero value counts as unbalanced.
            if (shunt.IsPremaShuntWithoutMainPump())
            {
                if (shunt.PrimCircuit.Flow_ls <= 0.0)
                {
                    return false;
                }
            }
            else
            {
                if (shunt.PrimCircuit.DrivingPressure_Pa <= 0.0 || shunt.PrimCircuit.Flow_ls <= 0.0)
                {
                    return false;
                }
            }

            return true;
        }

        private bool ShuntSecondaryCircuitBalanced(Shunt shunt)
        {
            // Both secondary pressure drop and secondary flow must be above zero.
            if (shunt.SecCircuit.PressureDrop_pa <= 0.0 || shunt.SecCircuit.Flow_ls <= 0.0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Overwrites only these eight values on the dialog's shunt; the rest of the dialog result
        /// is kept.
        /// </summary>
        private void SetShuntSystemIDsAndTemperatures(ref Shunt customerShunt, PrimaryCircuit primCircuit,
            SecondaryCircuit secCircuit)
        {
            // copy system IDs
            customerShunt.PrimCircuit.SystemId1 = primCircuit.SystemId1;
            customerShunt.PrimCircuit.SystemId2 = primCircuit.SystemId2;
            customerShunt.SecCircuit.SystemId1 = secCircuit.SystemId1;
            customerShunt.SecCircuit.SystemId2 = secCircuit.SystemId2;

            // copy temperatures
            customerShunt.PrimCircuit.TempSupply = primCircuit.TempSupply;
            customerShunt.PrimCircuit.TempReturn = primCircuit.TempReturn;
            customerShunt.SecCircuit.TempSupply = secCircuit.TempSupply;
            customerShunt.SecCircuit.TempReturn = secCircuit.TempReturn;
        }

        private void UpdateShuntQModelParams(ref Shunt customerShunt, Shunt belviLixShunt)
        {
            // if customer q model params doesn't contains sid, but belvilix has it
            if (!customerShunt.QModelParams.Contains("SID=") &&
                belviLixShunt.QModelParams.Contains("SID="))
            {
                // Prepends six characters from the marker, the length of "SID=X;". Example: stored
                // "A=1;SID=R;B=2" and result "C=4" give "SID=R;C=4".
                customerShunt.QModelParams =
                    customerShunt.QModelParams.Insert(0,
                        belviLixShunt.QModelParams.Substring(
                            belviLixShunt.QModelParams.IndexOf("SID=", StringComparison.Ordinal),
                            "SID=X;".Length));
            }
        }
    }
}
