/*
 * Base class for shunt services. Subclasses supply insert, update, replace and circuit-reading
 * operations, while this class decides for each shunt whether to update it in place or replace it,
 * using ProductDataComparison, and maps the outcome to UpdateStatus codes. The virtual read and
 * selection members return empty defaults. ShuntSelections gathers shunts by calling
 * ShuntSelection repeatedly, and CheckSecCircuitBalancing lets subclasses reject an unbalanced
 * secondary circuit with an exception.
 */
using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.Models.Shunt
{
    public abstract class ShuntService
    {
        /// <summary>
        /// Returns an UpdateStatus code and always sets message_, starting with the user code; any
        /// exception, including a false result from UpdateShuntUnit or ReplaceShuntUnit, ends as
        /// Failure with " update failed." appended.
        /// </summary>
        public int UpdateSingleShunt(Shunt belviLixShunt_, Shunt updatedShunt_, out string message_) 
        {
            // This line sits outside the try, so a null updatedShunt_ throws out of the method
            // instead of becoming Failure.
            message_ = "Shunt " + updatedShunt_.UserCode;
            try
            {
                // If the product data match, the unit is updated in place (AutoUpdate); otherwise
                // the unit is replaced (ReplaceUpdate).
                if (belviLixShunt_.ProductDataComparison(updatedShunt_))
                {
                    if (UpdateShuntUnit(belviLixShunt_, updatedShunt_))
                    {
                        message_ += " updated successfully.\r\n"
                                    +"No changes in shunt unit geometry.";
                        return UpdateStatus.AutoUpdate;
                    }
                    else
                        throw new Exception();
                }
                
                else 
                {
                    // A false result from ReplaceShuntUnit, like an exception, turns a
                    // replacement into Failure.
                    if (!ReplaceShuntUnit(belviLixShunt_, updatedShunt_))
                        throw new Exception();
                    // For user code "S1" and product "P2" the message reads "Shunt S1 updated
                    // successfully.", then "Shunt unit geometry changed.", then "New unit is P2."
                    // on separate lines.
                    message_ += " updated successfully.\r\n"
                                + "Shunt unit geometry changed.\r\n"
                                + "New unit is " + updatedShunt_.ProductCode + ".";
                    return UpdateStatus.ReplaceUpdate;
                }  
            }
            catch (Exception) 
            {
                message_ += " update failed.";
            }
            return UpdateStatus.Failure;
        }

        /// <summary>
        /// Returns one status per updated shunt, matched by index to belviLixShuntList_, so both
        /// lists must be in the same order.
        /// </summary>
        public List<int> UpdateMultipleShunts(List<Shunt> belviLixShuntList_, List<Shunt> updatedShuntList_)
        {
            List<int> results = new List<int>();

            // Pre-filling with Failure keeps one entry per updated shunt, so results.Count matches
            // updatedShuntList_.Count even when an exception stops the loop early.
            for (int i = 0; i < updatedShuntList_.Count; i++)
            {
                results.Add(UpdateStatus.Failure);
            }
            try
            {
                for (int i = 0; i < updatedShuntList_.Count; i++)
                {
                    Shunt updatedShunt = updatedShuntList_[i];
                    // Only shunts whose calculation succeeded or ended with warnings (a circuit
                    // problem) are updated; the rest report NotUpdated.
                    if (updatedShunt.CalcStatus == (int)Shunt.CalcStatusValue.Success || updatedShunt.CalcStatus == (int)Shunt.CalcStatusValue.Warning)
                    {
                       // Throws if belviLixShuntList_ is shorter than updatedShuntList_; the empty
                       // catch swallows it and the rest stay Failure.
                       Shunt belviLixShunt = belviLixShuntList_[i];

                       // Unlike UpdateSingleShunt, a false result is stored as Failure and the
                       // loop goes on, but an exception from either call ends the loop.
                       if (updatedShunt.ProductDataComparison(belviLixShunt))
                           results[i] = UpdateShuntUnit(belviLixShunt, updatedShunt) ? UpdateStatus.AutoUpdate : UpdateStatus.Failure;
                       else
                           results[i] = ReplaceShuntUnit(belviLixShunt, updatedShunt) ? UpdateStatus.ReplaceUpdate : UpdateStatus.Failure;
                    }
                    else
                        results[i] = UpdateStatus.NotUpdated;
                }
            }
            catch
            {
            }
            return results;
        }

        public abstract bool InsertShunt(Shunt shunt);

        public abstract bool UpdateShuntUnit(Shunt belviLixShunt, Shunt updatedShunt);

        public abstract bool ReplaceShuntUnit(Shunt belviLixShunt, Shunt updatedShunt);

        /// <summary>
        /// ref lets an implementation swap the caller's Shunt for a new instance, not just change
        /// its fields.
        /// </summary>
        public abstract void UpdateShuntData(ref Shunt shunt, List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2);

        public abstract void UpdateShuntPressureReq(ref Shunt shunt, double? primaryPressure);

        /// <summary>
        /// These defaults return empty circuit objects or a null pressure until a subclass
        /// overrides them.
        /// </summary>
        public virtual PrimaryCircuit ReadPrimaryCircuitDataFromSystem(List<BelviLixProjectSystem> systems1,
            List<BelviLixProjectSystem> systems2, List<string> systemIds) { return new PrimaryCircuit(); }

        public virtual SecondaryCircuit ReadSecCircuitPipeData(List<BelviLixProjectSystem> systems1, List<BelviLixProjectSystem> systems2) { return new SecondaryCircuit(); }

        public virtual double? ReadPrimCircuitPipeData(List<BelviLixProjectSystem> systems) { return null; }

        /// <summary>
        /// The default returns a new Shunt on every call, never null.
        /// </summary>
        public virtual Shunt ShuntSelection(string prompt) { return new Shunt(); }

        public virtual List<Shunt> ShuntSelections(string prompt)
        {
            List<Shunt> shunts = new List<Shunt>();
            Shunt shunt = new Shunt();
            // The loop ends only when ShuntSelection returns null, and the placeholder shunt just
            // lets it start. A result is added unless Contains finds it, so the selections A, B,
            // A, null give [A, B].
            while (shunt != null)
            {
                shunt = ShuntSelection(prompt);

                if (shunt != null && !shunts.Contains(shunt))
                    shunts.Add(shunt);
            }

            return shunts;
        }

        protected void CheckSecCircuitBalancing(double pressure, double temperature, double? flow)
        {
            // With a flow, all three values must be positive; without one, only pressure and
            // temperature count. For example, pressure 10, temperature 60 and flow 0 throws, while
            // the same values with a null flow pass.
            if (flow != null)
            {
                if (pressure > 0.0 && temperature > 0.0 && flow > 0.0)
                    return;
            }
            else
            {
                if (pressure > 0.0 && temperature > 0.0)
                    return;
            }

            throw new Exception("Secondary circuit is not balanced.\r\n" +
                "Balance circuit before inserting a new shunt unit.");
        }
        /// <summary>
        /// Prompt and Caption are fixed at construction, and the one-argument constructor leaves
        /// Caption empty; the system id, pressure and temperature are set afterwards.
        /// </summary>
        public class PipeSelectionData
        {
            public PipeSelectionData(string prompt)
            {
                Prompt = prompt;
                Caption = string.Empty;
            }

            public PipeSelectionData(string prompt, string caption)
            {
                Prompt = prompt;
                Caption = caption;
            }

            public string Prompt { get; private set; }
            public string Caption { get; private set; }
            public string SystemID { get; set; }
            public double Pressure { get; set; }
            public double Temperature { get; set; }
        }

        /// <summary>
        /// Status codes returned by the update methods; the negative values mean the shunt was not
        /// updated.
        /// </summary>
        public class UpdateStatus
        {
            public const int NotUpdated = -2;
            public const int Failure = -1;
            public const int ReplaceUpdate = 2;
            public const int AutoUpdate = 3;
        }
    }
}
