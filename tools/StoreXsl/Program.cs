using System.IO;
using System.Text;

namespace SyleTo.WebControls
{
    /// <summary>
    /// Writes Util.Encrypt(xsl, Util.GetCRC32(className)): the form in which a control reads its
    /// Parser.xsl. Usage: StoreXsl.exe plain.xsl stored.xsl ClassName
    /// </summary>
    internal static class StoreXsl
    {
        private static int Main(string[] args)
        {
            string _xsl = File.ReadAllText(args[0]);
            File.WriteAllText(args[1], Util.Encrypt(_xsl, Util.GetCRC32(args[2])), Encoding.ASCII);
            return 0;
        }
    }
}
