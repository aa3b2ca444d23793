using System.IO;

namespace SELRATO.BasicSymmetry
{
    /// <summary>
    /// Serves the two space-group tables embedded in this assembly (BasicSymmetry/*.txt) as text,
    /// one property per table file.
    /// </summary>
    internal static class SELRATOBasicSymmetry
    {
        public static string SG1521_txt
        {
            get
            {
                return readResource("SG1521.txt");
            }
        }

        public static string SG1521_Opsym_txt
        {
            get
            {
                return readResource("SG1521_Opsym.txt");
            }
        }

        private static string readResource(string fileName)
        {
            using (Stream stream = typeof(SELRATOBasicSymmetry).Assembly.GetManifestResourceStream("SELRATO.BasicSymmetry." + fileName))
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
