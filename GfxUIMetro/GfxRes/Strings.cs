using System.Resources;

namespace GfxRes
{
    /// <summary>
    /// The string table compiled from Strings.restext.
    /// </summary>
    public static class Strings
    {
        public static readonly ResourceManager ResourceManager = new ResourceManager("GfxRes.Strings", typeof(Strings).Assembly);
    }
}
