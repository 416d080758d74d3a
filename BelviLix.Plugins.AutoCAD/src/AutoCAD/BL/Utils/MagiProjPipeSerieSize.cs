/*
 * Wraps one size name, set at construction and readable as either Name or Title.
 */
namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    public class MagiProjPipeSerieSize
    {
        public string Name { get; protected set; }
        /// <summary>
        /// Computed on each read, so it always mirrors Name.
        /// </summary>
        public string Title => Name;

        public MagiProjPipeSerieSize(string _Name)
        {
            Name = _Name;
        }
    }
}
