/*
 * Checks that an xyz operation string yields a rotation matrix and a translation applied to
 * fractional coordinates. One case runs under a culture whose decimal separator is a comma.
 */
using System.Globalization;
using SELRATO.CrystalData;
using Xunit;

namespace SELRATO.Tests
{
    public class SELRATOSymmetryOperationXYZTests
    {
        [Fact]
        public void operationGivesRotationAndWrappedTranslation()
        {
            SELRATOSymmetryOperationXYZ operation = new SELRATOSymmetryOperationXYZ("-x+1/2,y,z");

            float[,] rot = operation.rotationMatrix();
            // -x+1/2 on 0.3 gives -0.3 + 0.5 = 0.2; y and z pass through unchanged.
            double[] v = operation.transform(new double[] { 0.3, 0.3, 0.3 });

            Assert.Equal(new float[] { -1, 0, 0 }, new float[] { rot[0, 0], rot[0, 1], rot[0, 2] });
            Assert.Equal(0.2, v[0], 6);
            Assert.Equal(0.3, v[1], 6);
            Assert.Equal(0.3, v[2], 6);
        }

        [Fact]
        public void hexagonalOperationCombinesAxesAndAddsFraction()
        {
            SELRATOSymmetryOperationXYZ operation = new SELRATOSymmetryOperationXYZ("x-y,x,z+1/6");

            float[,] rot = operation.rotationMatrix();
            // Row 0 of x-y is (1, -1, 0), so (0.5, 0.2, 0.1) maps to (0.5-0.2, 0.5, 0.1+1/6).
            double[] v = operation.transform(new double[] { 0.5, 0.2, 0.1 });

            Assert.Equal(new float[] { 1, -1, 0 }, new float[] { rot[0, 0], rot[0, 1], rot[0, 2] });
            Assert.Equal(0.3, v[0], 6);
            Assert.Equal(0.5, v[1], 6);
            Assert.Equal(0.1 + 1.0 / 6.0, v[2], 6);
        }

        [Fact]
        public void decimalConstantReadsTheSameInEveryCulture()
        {
            CultureInfo saved = CultureInfo.CurrentCulture;
            // This is a clone of the invariant culture with ',' as decimal and '.' as group
            // separator. The constant 0.25 must still parse as a quarter, giving 0.5 + 0.25 =
            // 0.75.
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            try
            {
                CultureInfo.CurrentCulture = comma;
                double[] v = new SELRATOSymmetryOperationXYZ("x+0.25,y,z").transform(new double[] { 0.5, 0, 0 });

                Assert.Equal(0.75, v[0], 6);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}
