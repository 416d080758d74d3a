namespace JalvoTor
{
    // Enum for plugin actions
    public enum Action
    {
        /// <summary>
        /// Numeric values cross COM and are also the reported names, so keep both numbers and names
        /// stable.
        /// </summary>
        Insert = 0,             // Component was inserted with insert command
        Manual_update = 1,      // User requested update manually
        Replace_update = 2,     // User requested replace
        Auto_update = 3,
        modifyAhuQuote = 4      // A hood quote was made or changed
    }
}
