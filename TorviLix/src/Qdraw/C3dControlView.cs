using System.Runtime.InteropServices;

namespace Qdraw
{
	public partial class C3dControl
	{
		/// <summary>
		/// Views the model: the picture of the geometry replaces the current one.
		/// </summary>
		/// <param name="gm">The geometry.</param>
		/// <param name="resetZoom">if set to <c>true</c> the view is fitted to the model.</param>
		/// <param name="redrawView">if set to <c>true</c> the view is painted again at once.</param>
		public unsafe void viewModel(C3dGeometry gm, [MarshalAs(UnmanagedType.U1)] bool resetZoom, [MarshalAs(UnmanagedType.U1)] bool redrawView)
		{
			qd_handle_type* h;
			h= m_hqd;
			if (h == null) {
				return;
			}
			resetPic();
			if (gm != null) {
				C3dGmodel picture= gm.pictureModel();
				if (picture != null) {
					Module1.qd_gm_model_add(h, Module1.ToGmModelHandle(picture.nativeModel()));
					picture.Dispose();
				}
			}
			if (resetZoom) {
				zoom(1f);
			}
			if (redrawView) {
				redraw();
			}
		}
	}
}
