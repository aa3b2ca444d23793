/*
 * Prints every token of the CIF file named by the first argument and picks out its space-group
 * symbol. It then finds the first table setting whose HM0 equals that symbol, prints the setting
 * and applies each of its symmetry operations to a point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SELRATO.CrystalData;
using SELRATO.SymmetryDatabase;

namespace SELRATO.Example
{
    /// <summary>
    /// Lexes a CIF file, looks up its space group and applies each symmetry operation to a point.
    /// Usage: dotnet run --project example -- FILE.cif [x y z]
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            List<Z3DCIFToken> tokens = new Z3DCIFLexer().tokensFromString(File.ReadAllText(args[0]));
            string hm = null;
            bool afterName = false;
            foreach (Z3DCIFToken token in tokens)
            {
                Console.WriteLine(token.ToString());
                if (token.tokenType == Z3DCIFTokenType.Z3DCIFTokenName)
                {
                    // Each name token resets the flag, so a string is captured only while the
                    // latest name is one of the two space-group tags. Per the lexer tests, only
                    // quoted or text-block values give String tokens, so an unquoted symbol is not
                    // captured.
                    afterName = token.stringValue() == "_symmetry_space_group_name_H-M" || token.stringValue() == "_space_group_name_H-M_alt";
                }
                else if (afterName && hm == null && token.tokenType == Z3DCIFTokenType.Z3DCIFTokenString)
                {
                    hm = token.stringValue();
                }
            }

            SELRATOSymmetryDatabase database = SELRATOSymmetryDatabase.INSTANCE;
            // List.Find returns the first code whose HM0 matches, or null when none does.
            string tscode = database.getAllTScode().Find(code => database.getHM0(code) == hm);
            if (tscode == null)
            {
                Console.WriteLine("No setting in the table has the HM symbol '" + hm + "'.");
                return 1;
            }
            database.printAttribute(tscode);

            double[] point = { 0.1, 0.2, 0.3 };
            // With fewer than four arguments the point stays (0.1, 0.2, 0.3); invariant parsing
            // makes "0.25" read the same in every locale.
            if (args.Length >= 4)
            {
                for (int i = 0; i < 3; i++)
                {
                    point[i] = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
                }
            }
            // The operations come as one ';'-joined string, e.g. "x,y,z;-x,-y,-z;..." for setting
            // 14.2.
            foreach (string operation in database.getSymmeryOpertaion(tscode).Split(';'))
            {
                double[] v = new SELRATOSymmetryOperationXYZ(operation).transform(point);
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-12} ({1:0.####}, {2:0.####}, {3:0.####})", operation, v[0], v[1], v[2]));
            }
            return 0;
        }
    }
}
