using System.Collections.Generic;

namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    /// <summary>
    /// A pipe series of the host project, with its sizes.
    /// </summary>
    public class MagiProjPipeSerie
    {
        public string ID { get; protected set; }
        public string Name { get; protected set; }
        public string UserCode { get; protected set; }
        public List<MagiProjPipeSerieSize> Sizes { get; protected set; }

        public MagiProjPipeSerie(string _ID, string _Name, string _UserCode, List<MagiProjPipeSerieSize> _Sizes)
        {
            ID = _ID;
            Name = _Name;
            UserCode = _UserCode;
            Sizes = _Sizes;
        }
    }

    /// <summary>
    /// A duct series of the host project, with its sizes.
    /// </summary>
    public class MagiProjDuctSerie : MagiProjPipeSerie
    {
        public MagiProjDuctSerie(string _ID, string _Name, string _UserCode, List<MagiProjPipeSerieSize> _Sizes)
            : base(_ID, _Name, _UserCode, _Sizes)
        {
        }
    }
}
