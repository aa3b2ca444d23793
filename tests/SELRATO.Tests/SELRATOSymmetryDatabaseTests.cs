/*
 * Checks the shared symmetry database against its embedded table: lookup by code, the placeholder
 * for unknown codes, the browse chain from crystal system down to axis settings, and HM symbol to
 * IT number. Codes read as table.sub, so "14.2" is Table_No 14, Sub_No 2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SELRATO.SymmetryDatabase;
using Xunit;

namespace SELRATO.Tests
{
    public class SELRATOSymmetryDatabaseTests
    {
        private SELRATOSymmetryDatabase database = SELRATOSymmetryDatabase.INSTANCE;

        [Fact]
        public void lookupByCodeGivesTheSetting()
        {
            SELRATOSymmetryDatabase.Attribute attribute = this.database.getAttribute("14.2");

            Assert.Equal(14, attribute.Table_No);
            Assert.Equal(2, attribute.Sub_No);
            Assert.Equal("c1", this.database.getMainAxisSetting("14.2"));
            Assert.Equal("-P 2ac", this.database.getHall("14.2"));
            Assert.Equal("P 1 1 21/a", this.database.getHM0("14.2"));
            Assert.Equal("monoclinic", this.database.getCrystalSystem("14.2"));
            Assert.Equal("x,y,z;-x,-y,-z;-x+1/2,-y,z+1/2;x+1/2,y,-z+1/2", this.database.getSymmeryOpertaion("14.2"));

            // printAttribute writes to the console, so its output is captured by swapping
            // Console.Out. The finally block restores the writer even if the call throws, so later
            // tests do not write into this buffer.
            StringWriter writer = new StringWriter();
            TextWriter saved = Console.Out;
            Console.SetOut(writer);
            try
            {
                this.database.printAttribute("14.2");
            }
            finally
            {
                Console.SetOut(saved);
            }
            Assert.Contains("Hall              = '-P 2ac'", writer.ToString());
        }

        /// <summary>
        /// Unknown and empty codes do not throw. They give a placeholder with Table_No 0, the
        /// requested code echoed back and empty strings.
        /// </summary>
        [Theory]
        [InlineData("999.9")]
        [InlineData("")]
        public void unknownCodeGivesThePlaceholder(string tscode)
        {
            SELRATOSymmetryDatabase.Attribute attribute = this.database.getAttribute(tscode);

            Assert.Equal(0, attribute.Table_No);
            Assert.Equal(tscode, attribute.TScode);
            Assert.Equal("", attribute.Hall);
            Assert.Equal("", this.database.getHM0(tscode));
        }

        [Fact]
        public void browsingNarrowsFromCrystalSystemToAxisSettings()
        {
            Assert.Equal(new[] { "triclinic", "monoclinic", "orthorhombic", "tetragonal", "trigonal", "hexagonal", "cubic" }, this.database.CrystalSystem);
            Assert.Equal(32, this.database.PointGroupHM.Length);
            Assert.Equal("1", this.database.PointGroupHM[0]);
            Assert.Equal("m-3m", this.database.PointGroupHM[31]);
            Assert.Equal(35, this.database.getAllTScode().Count);
            Assert.Equal(new List<string> { "2", "m", "2/m" }, this.database.getPointGroupHM_withCS("monoclinic"));
            Assert.Equal(new List<string> { "P 1 2/m 1", "P 1 21/c 1" }, this.database.getHMSymbols_withCS_HM("monoclinic", "2/m"));
            // The _alter variant adds "P 1 1 21/a" and "P 21/b 1 1", which the plain variant
            // leaves out; 14.2's HM0 is the first of these.
            Assert.Equal(new List<string> { "P 1 2/m 1", "P 1 21/c 1", "P 1 1 21/a", "P 21/b 1 1" }, this.database.getHMSymbols_withCS_HM_alter("monoclinic", "2/m"));
            // Given "P 1 1 21/a", the plain variant returns settings 14.1 to 14.3 as (axis
            // setting, code) pairs. The _alter variant returns only 14.2, the setting whose HM0 is
            // that symbol.
            Assert.Equal(new List<Tuple<string, string>> { Tuple.Create("b1", "14.1"), Tuple.Create("c1", "14.2"), Tuple.Create("a1", "14.3") }, this.database.getAxisSettings_withCS_HM_HMS("monoclinic", "2/m", "P 1 1 21/a"));
            Assert.Equal(new List<Tuple<string, string>> { Tuple.Create("c1", "14.2") }, this.database.getAxisSettings_withCS_HM_HMS_alter("monoclinic", "2/m", "P 1 1 21/a"));
        }

        [Fact]
        public void hmSymbolGivesItNumber()
        {
            Assert.Equal(221, this.database.getITNumberOfnameHM("P m -3 m"));
            Assert.Equal(14, this.database.getITNumberOfnameHM("P 1 21/c 1"));
            // A symbol found in no setting, such as "P 9", gives 0 rather than throwing.
            Assert.Equal(0, this.database.getITNumberOfnameHM("P 9"));
        }
    }
}
