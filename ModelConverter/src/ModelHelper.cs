using System;
using System.IO;

namespace ModelConverter
{
    public static class ModelHelper
    {
        /// <summary>
        /// Converts a DXF drawing into a mesh model, returned as base64 text. The flags choose the
        /// entity groups drawn, as for DxfConverter. Returns the number of nodes.
        /// </summary>
        public static int ToGmModelString(string dxfFileName, out string gmModel, bool drawInserts, bool draw3dFaces,
            bool drawSplines, bool drawLines, bool drawCircles)
        {
            var ms = new MemoryStream();
            var converter = new DxfConverter(dxfFileName, drawInserts, draw3dFaces, drawSplines, drawLines, drawCircles);
            int nmbOfNodes = converter.ConvertToGmModel(ref ms);
            gmModel = Convert.ToBase64String(ms.ToArray());
            return nmbOfNodes;
        }
    }
}
