using System.Drawing;
using System.Resources;

namespace ZenroTra.Properties
{
    /// <summary>
    /// The program's resources, from Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static readonly ResourceManager m_objResourceManager = new ResourceManager("ZenroTra.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap panelBack => (Bitmap)m_objResourceManager.GetObject("panelBack");
    }
}
