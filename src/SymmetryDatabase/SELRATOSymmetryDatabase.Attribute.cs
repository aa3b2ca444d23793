using System;


namespace SELRATO.SymmetryDatabase
{
    public partial class SELRATOSymmetryDatabase
    {
        /// <summary>
        /// A single shared instance, created when the class is first used.
        /// </summary>
        public static SELRATOSymmetryDatabase INSTANCE = new SELRATOSymmetryDatabase();
        /// <summary>
        /// Holds one row of symmetry data as plain fields, filled by setDatabase from the two
        /// tables; for an unknown code getAttribute gives zeros and empty strings.
        /// </summary>
        public struct Attribute
        {
            public String TScode;
            public Int32 Table_No;
            public Int32 Sub_No;
            public String Main_axis_Setting;
            public String Hall;
            public String SF;
            public String HM;
            public String Full;
            public Int32 Point_Group_No;
            public String Point_Group_HM;
            public String Point_Group_SF;
            public Int32 Laue_No;
            public String Laue;
            public Int32 Crystal_System_No;
            public String Crystal_System;
            public String Symmery_Opertaion;
        };
    }
}
