/*
 * Declares an abstract DIMSwConnectionModule whose implementations start a hood insert from the
 * platform, plugin version, application name and the supply and exhaust system maps, and return
 * the resulting Hood.
 */
using BelviLix.Plugins.Models.Hood;
using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.UI
{
    public abstract class HoodDIMSwConnectionModule : DIMSwConnectionModule
    {
        public abstract Hood StartInsertOperation(
                        string platform,
                        Version pluginVersion,
                        string applicationName,
                        Dictionary<int, string> supplySystems,
                        Dictionary<int, string> exhaustSystems);
    }
}
