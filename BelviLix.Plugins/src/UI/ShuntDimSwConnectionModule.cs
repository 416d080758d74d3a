/*
 * Base for the module that runs the external calculation dialogs for shunts. Subclasses implement
 * insert, update and recalculate, each returning the calculated shunt or shunts, or null on
 * cancel. Two helpers turn circuit data into an input_params XML string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using BelviLix.Plugins.Models.Shunt;
using System.Globalization;
using System.IO.Compression;

namespace BelviLix.Plugins.UI
{
    public abstract class ShuntDimSwConnectionModule : DIMSwConnectionModule
    {
        public abstract Shunt StartInsertOperation(Version pluginVersion, string applicationName,
            PrimaryCircuit primCircuit, SecondaryCircuit secCircuit);

        public abstract Shunt StartUpdateOperation(Version pluginVersion, string applicationName, Shunt shunt);
        /// <summary>
        /// ShuntApplication treats a null list, or one whose length differs from the input, as
        /// failure, and shows resCode only when it is zero or less.
        /// </summary>
        public abstract List<Shunt> StartRecalculateOperation(Version pluginVersion, string applicationName, Shunts shunts, ref int resCode, ref string resMsg);

        public virtual string GenerateInputXml(Version pluginVersion, PrimaryCircuit primCircuit,
            SecondaryCircuit secCircuit)
        {
            // Example: version 3.5.12 becomes "30512", because minor and build are padded to two
            // digits.
            var customerPluginVersion = string.Format("{0}{1}{2}", pluginVersion.Major,
                pluginVersion.Minor.ToString().PadLeft(2, '0'),
                pluginVersion.Build.ToString().PadLeft(2, '0'));

            var sb = new StringBuilder();
            // Uses default settings, so the text begins with an XML declaration.
            var xw = XmlWriter.Create(sb);
            xw.WriteStartElement("input_params");
            xw.WriteElementString("plugin_ver", customerPluginVersion);
            xw.WriteElementString("prim_temp_sup_c", primCircuit.TempSupply);
            xw.WriteElementString("prim_temp_ret_c", primCircuit.TempReturn);
            // Invariant culture keeps "." as the decimal separator whatever the user's locale;
            // temperatures are already strings and are written unchanged.
            xw.WriteElementString("prim_flow_ls", primCircuit.Flow_ls.ToString(CultureInfo.InvariantCulture));
            xw.WriteElementString("sec_temp_sup_c", secCircuit.TempSupply);
            xw.WriteElementString("sec_temp_ret_c", secCircuit.TempReturn);
            xw.WriteElementString("sec_flow_ls", secCircuit.Flow_ls.ToString(CultureInfo.InvariantCulture));
            xw.WriteElementString("sec_dp_pa", secCircuit.PressureDrop_pa.ToString(CultureInfo.InvariantCulture));
            xw.WriteEndElement();

            xw.Flush();
            // The writer is flushed and closed before the builder is read, so all buffered output
            // is included.
            xw.Close();

            return sb.ToString();
        }

        /// <summary>
        /// Leaves out the plugin version and the primary flow, and writes a bare fragment with no
        /// XML declaration.
        /// </summary>
        public virtual string GenerateInputXml(PrimaryCircuit primCircuit, SecondaryCircuit secCircuit)
        {
            var sb = new StringBuilder();
            var xws = new XmlWriterSettings();
            xws.Encoding = Encoding.UTF8;
            xws.OmitXmlDeclaration = true;
            xws.ConformanceLevel = ConformanceLevel.Fragment;
            var xw = XmlWriter.Create(sb, xws);
            xw.WriteStartElement("input_params");
            xw.WriteElementString("prim_temp_sup_c", primCircuit.TempSupply);
            xw.WriteElementString("prim_temp_ret_c", primCircuit.TempReturn);
            xw.WriteElementString("sec_temp_sup_c", secCircuit.TempSupply);
            xw.WriteElementString("sec_temp_ret_c", secCircuit.TempReturn);
            xw.WriteElementString("sec_flow_ls", secCircuit.Flow_ls.ToString(CultureInfo.InvariantCulture));
            xw.WriteElementString("sec_dp_pa", secCircuit.PressureDrop_pa.ToString(CultureInfo.InvariantCulture));
            xw.WriteEndElement();

            xw.Flush();
            xw.Close();

            return sb.ToString();
        }
    }
}
