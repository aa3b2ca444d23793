/*
 * Builds an in-memory table of space-group records from two tab-separated text tables and answers
 * lookups and filtered listings over it. The private constructor first parses the operations table
 * into a temporary map keyed by code, then parses the main table. Each main row is joined to its
 * operations string through that code, producing one Attribute per code. The crystal-system and
 * point-group name arrays are then derived from the finished map, so they must be built after it.
 * Every query scans or indexes the same m_attributes map, and unknown codes fall back to a blank
 * Attribute instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SELRATO.SymmetryDatabase
{
    public partial class SELRATOSymmetryDatabase
    {
        /// <summary>
        /// Keyed by "table.sub" code strings built from two columns of the main table; filled once
        /// in the constructor and only read afterwards.
        /// </summary>
        private Dictionary<string, Attribute> m_attributes;
        /// <summary>
        /// Crystal-system names indexed by crystal-system number minus one; built by
        /// setCrystalSystem from m_attributes.
        /// </summary>
        private string[] m_crystalSystem;
        /// <summary>
        /// Point-group symbols indexed by point-group number minus one; built by setPointGroupHM
        /// from m_attributes.
        /// </summary>
        private string[] m_pointGroupHM;

        /// <summary>
        /// Source text for the operations table: one row per code, with columns table number, sub
        /// number and operations string.
        /// </summary>
        private string SG_OP_TXT
        {
            get
            {
                return SELRATO.BasicSymmetry.SELRATOBasicSymmetry.SG1521_Opsym_txt;
            }
        }

        /// <summary>
        /// Source text for the main table; rows need at least 16 tab-separated columns to be used.
        /// </summary>
        private string SG_TXT
        {
            get
            {
                return SELRATO.BasicSymmetry.SELRATOBasicSymmetry.SG1521_txt;
            }
        }

        #region Constructor and property

        /// <summary>
        /// The order matters: both name arrays are derived by scanning m_attributes, so setDatabase
        /// must fill it first or they come out empty.
        /// </summary>
        private SELRATOSymmetryDatabase()
        {
            m_attributes = new Dictionary<string, Attribute>();
            setDatabase();

            setCrystalSystem();
            setPointGroupHM();
        }

        private void setDatabase()
        {
            Dictionary<string, string> OpsymDictionary = new Dictionary<string, string>();
            string[] SG_OpsymStrs, SG_OpsymLines;
            // Splitting on every newline form with RemoveEmptyEntries lets the text use any line
            // ending, and it drops blank lines.
            SG_OpsymLines = SG_OP_TXT.Split(new[] { Environment.NewLine, "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in SG_OpsymLines)
            {
                SG_OpsymStrs = str.Split(new[] { "\t" }, StringSplitOptions.None);
                // Rows with fewer than three fields are skipped silently. A repeated code makes
                // Add throw, so codes must be unique.
                if (SG_OpsymStrs.Length >= 3)
                {
                    // Joins the two number columns with a dot, for example "12" and "3" give
                    // "12.3", matching the key built from the main table.
                    string TScode = SG_OpsymStrs[0] + '.' + SG_OpsymStrs[1];
                    OpsymDictionary.Add(TScode, SG_OpsymStrs[2]);
                }
            }

            string[] SG_Strs, SG_Lines;
            SG_Lines = SG_TXT.Split(new[] { Environment.NewLine, "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            m_attributes.Clear();
            foreach (string Str in SG_Lines)
            {
                SG_Strs = Str.Split(new[] { "\t" }, StringSplitOptions.None);
                // Rows with fewer than 16 columns are skipped. Column 0 and column 3 are never
                // read.
                if (SG_Strs.Length >= 16)
                {
                    string TScode = SG_Strs[1] + '.' + SG_Strs[2];
                    // Every usable main row needs an operations row with the same code, or the
                    // indexer throws KeyNotFoundException. Non-numeric number columns make
                    // int.Parse throw FormatException.
                    string SymmetryOperation = OpsymDictionary[TScode];

                    Attribute tmpAttri = new Attribute()
                    {
                        TScode = TScode,
                        Table_No = int.Parse(SG_Strs[1]),
                        Sub_No = int.Parse(SG_Strs[2]),
                        Main_axis_Setting = SG_Strs[4],
                        Hall = SG_Strs[5],
                        SF = SG_Strs[6],
                        HM = SG_Strs[7],
                        Full = SG_Strs[8],
                        Point_Group_No = int.Parse(SG_Strs[9]),
                        Point_Group_HM = SG_Strs[10],
                        Point_Group_SF = SG_Strs[11],
                        Laue_No = int.Parse(SG_Strs[12]),
                        Laue = SG_Strs[13],
                        Crystal_System_No = int.Parse(SG_Strs[14]),
                        Crystal_System = SG_Strs[15],
                        Symmery_Opertaion = SymmetryOperation,
                    };

                    // Add throws on a repeated code, so each code appears in exactly one
                    // main-table row.
                    m_attributes.Add(tmpAttri.TScode, tmpAttri);
                }
            }
        }
        #endregion

        /// <summary>
        /// A missing code yields a placeholder whose TScode echoes the argument and whose other
        /// fields are zero or empty. This is why the getters below never throw on unknown codes. A
        /// null argument still throws from TryGetValue.
        /// </summary>
        public Attribute getAttribute(string tscode)
        {
            Attribute tmpAttri;
            if (!m_attributes.TryGetValue(tscode, out tmpAttri))
            {
                return new Attribute()
                {
                    TScode = tscode,
                    Table_No = 0,
                    Sub_No = 0,
                    Main_axis_Setting = "",
                    Hall = "",
                    SF = "",
                    HM = "",
                    Full = "",
                    Point_Group_No = 0,
                    Point_Group_HM = "",
                    Point_Group_SF = "",
                    Laue_No = 0,
                    Laue = "",
                    Crystal_System_No = 0,
                    Crystal_System = "",
                    Symmery_Opertaion = "",
                };
            }
            return tmpAttri;
        }

        public void printAttribute(string tscode)
        {
            Attribute tmpAttri = getAttribute(tscode);
            // String fields are wrapped in single quotes so that empty or space-padded values are
            // visible. Numbers are printed bare.
            Console.Out.WriteLine("TScode            = '" + tmpAttri.TScode + "'\n"
                               + "Table_No          = " + tmpAttri.Table_No.ToString() + "\n"
                               + "Sub_No            = " + tmpAttri.Sub_No.ToString() + "\n"
                               + "Main_axis_Setting = '" + tmpAttri.Main_axis_Setting + "'\n"
                               + "Hall              = '" + tmpAttri.Hall + "'\n"
                               + "SF                = '" + tmpAttri.SF + "'\n"
                               + "HM                = '" + tmpAttri.HM + "'\n"
                               + "Full              = '" + tmpAttri.Full + "'\n"
                               + "Point_Group_No    = " + tmpAttri.Point_Group_No.ToString() + "\n"
                               + "Point_Group_HM    = '" + tmpAttri.Point_Group_HM + "'\n"
                               + "Point_Group_SF    = '" + tmpAttri.Point_Group_SF + "'\n"
                               + "Laue_No           = " + tmpAttri.Laue_No.ToString() + "\n"
                               + "Laue              = '" + tmpAttri.Laue + "'\n"
                               + "Crystal_System_No = " + tmpAttri.Crystal_System_No.ToString() + "\n"
                               + "Crystal_System    = '" + tmpAttri.Crystal_System + "'\n"
                               + "Symmery_Opertaion = '" + tmpAttri.Symmery_Opertaion + "'\n");
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the map. The order follows
        /// dictionary enumeration.
        /// </summary>
        public List<string> getAllTScode()
        {
            List<string> result = new List<string>();
            foreach (string key in m_attributes.Keys)
            {
                result.Add(key);
            }
            return result;
        }

        private void setCrystalSystem()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            string Crystal_System;
            int Crystal_System_No;

            // Keeps the first name seen for each crystal-system number; later rows with the same
            // number are ignored.
            foreach (var item in m_attributes)
            {
                Crystal_System = item.Value.Crystal_System;
                Crystal_System_No = item.Value.Crystal_System_No;
                if (!dic.ContainsKey(Crystal_System_No))
                {
                    dic.Add(Crystal_System_No, Crystal_System);
                }
            }
            List<string> result = new List<string>();
            string temp;
            // Only numbers 1 through the count of distinct numbers are looked up. The array is
            // complete only when the numbers run contiguously from 1; for example, numbers {1,2,4}
            // give a count of 3, and 4 is left out.
            for (int i = 1; i <= dic.Count; ++i)
            {
                if (dic.TryGetValue(i, out temp))
                {
                    result.Add(temp);
                }
            }
            m_crystalSystem = result.ToArray();
        }

        private void setPointGroupHM()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            string Point_Group_HM;
            int Point_Group_No;

            foreach (var item in m_attributes)
            {
                Point_Group_HM = item.Value.Point_Group_HM;
                Point_Group_No = item.Value.Point_Group_No;
                if (!dic.ContainsKey(Point_Group_No))
                {
                    dic.Add(Point_Group_No, Point_Group_HM);
                }
            }
            List<string> result = new List<string>();
            // Same contiguity rule as in setCrystalSystem, but the indexer throws
            // KeyNotFoundException if any number in 1..count is absent.
            for (int i = 1; i <= dic.Count; ++i)
            {
                result.Add(dic[i]);
            }
            m_pointGroupHM = result.ToArray();
        }

        /// <summary>
        /// Distinct point-group symbols whose rows have exactly this crystal-system name, in
        /// first-seen order. Matching is ordinal and case-sensitive, and an unknown name gives an
        /// empty list.
        /// </summary>
        public List<string> getPointGroupHM_withCS(string crystalsytem)
        {
            List<string> result = new List<string>();
            string tmp;
            foreach (var item in m_attributes)
            {
                if (item.Value.Crystal_System == crystalsytem)
                {
                    tmp = item.Value.Point_Group_HM;
                    if (!result.Contains(tmp))
                    {
                        result.Add(tmp);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lists short HM symbols for the given crystal system and point group, taking only the
        /// first row met for each table number.
        /// </summary>
        public List<string> getHMSymbols_withCS_HM(string crystalsytem, string pointgroupHM)
        {
            List<string> result = new List<string>();
            List<int> ITNos = new List<int>();

            foreach (var item in m_attributes)
            {
                if (item.Value.Crystal_System == crystalsytem && item.Value.Point_Group_HM == pointgroupHM)
                {
                    int ITNo = item.Value.Table_No;
                    if (!ITNos.Contains(ITNo))
                    {
                        ITNos.Add(ITNo);
                        string tmp = item.Value.HM;
                        // The short symbol is the part before the first '=' with surrounding
                        // spaces trimmed, so "X = Y" becomes "X". Without '=' the whole value is
                        // trimmed.
                        int index = tmp.IndexOf('=');
                        string hm = index < 0 ? tmp : tmp.Substring(0, index);
                        hm = hm.Trim();
                        if (!result.Contains(hm))
                        {
                            result.Add(hm);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike getHMSymbols_withCS_HM, every matching row contributes, so rows sharing a table
        /// number but having different short symbols all appear.
        /// </summary>
        public List<string> getHMSymbols_withCS_HM_alter(string crystalsytem, string pointgroupHM)
        {
            List<string> result = new List<string>();

            foreach (var item in m_attributes)
            {
                if (item.Value.Crystal_System == crystalsytem && item.Value.Point_Group_HM == pointgroupHM)
                {
                    string tmp = item.Value.HM;
                    int index = tmp.IndexOf('=');
                    string hm = index < 0 ? tmp : tmp.Substring(0, index);
                    hm = hm.Trim();
                    if (!result.Contains(hm))
                    {
                        result.Add(hm);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Two passes: the first finds the table number of the first row matching all three
        /// filters; the second lists (setting, code) pairs for every row with that table number,
        /// regardless of the filters.
        /// </summary>
        public List<Tuple<string, string>> getAxisSettings_withCS_HM_HMS(string crystalsytem, string pointgroupHM, string hmsymbol)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();
            int ITNo = 0;
            string HMShort;
            foreach (var item in m_attributes)
            {
                string HM = item.Value.HM;
                int index = HM.IndexOf('=');
                HMShort = index < 0 ? HM : HM.Substring(0, index);
                HMShort = HMShort.Trim();
                // If no row matches, ITNo stays 0 and the second pass collects only rows whose
                // table number is 0.
                if (item.Value.Crystal_System == crystalsytem && item.Value.Point_Group_HM == pointgroupHM && HMShort == hmsymbol)
                {
                    ITNo = item.Value.Table_No;
                    break;
                }
            }

            foreach (var item in m_attributes)
            {
                if (item.Value.Table_No == ITNo)
                {
                    var tuple = Tuple.Create(item.Value.Main_axis_Setting, item.Value.TScode);
                    if (!result.Contains(tuple))
                    {
                        result.Add(tuple);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns (setting, code) pairs only for rows whose own short symbol matches, rather than
        /// for the whole table number found by getAxisSettings_withCS_HM_HMS.
        /// </summary>
        public List<Tuple<string, string>> getAxisSettings_withCS_HM_HMS_alter(string crystalsytem, string pointgroupHM, string hmsymbol)
        {
            List<Tuple<string, string>> result = new List<Tuple<string, string>>();

            foreach (var item in m_attributes)
            {
                string HM = item.Value.HM;
                int index = HM.IndexOf('=');
                string HMShort = index < 0 ? HM : HM.Substring(0, index);
                HMShort = HMShort.Trim();
                if (item.Value.Crystal_System == crystalsytem && item.Value.Point_Group_HM == pointgroupHM && HMShort == hmsymbol)
                {
                    var tuple = Tuple.Create(item.Value.Main_axis_Setting, item.Value.TScode);
                    if (!result.Contains(tuple))
                    {
                        result.Add(tuple);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Ignores crystal system and point group and returns the table number of the first row, in
        /// enumeration order, whose short symbol equals the argument. It returns 0 when none match.
        /// </summary>
        public int getITNumberOfnameHM(string name_H_M)
        {
            int ITNumber = 0;
            string HMShort;
            foreach (var item in m_attributes)
            {
                string HM = item.Value.HM;
                int index = HM.IndexOf('=');
                HMShort = index < 0 ? HM : HM.Substring(0, index);
                HMShort = HMShort.Trim();
                if (HMShort == name_H_M)
                {
                    ITNumber = item.Value.Table_No;
                    break;
                }
            }
            return ITNumber;
        }

        /// <summary>
        /// This and the following single-field getters go through getAttribute, so an unknown code
        /// yields 0 or an empty string.
        /// </summary>
        public int getITNumber(string tscode)
        {
            return getAttribute(tscode).Table_No;
        }

        public int getITSubNumber(string tscode)
        {
            return getAttribute(tscode).Sub_No;
        }

        public string getMainAxisSetting(string tscode)
        {
            return getAttribute(tscode).Main_axis_Setting;
        }

        public string getHall(string tscode)
        {
            return getAttribute(tscode).Hall;
        }

        public string getSF(string tscode)
        {
            return getAttribute(tscode).SF;
        }

        public string getHM(string tscode)
        {
            return getAttribute(tscode).HM;
        }

        /// <summary>
        /// Applies the same cut-at-'=' and trim rule as the listing methods, so its result can be
        /// passed back as hmsymbol or name_H_M.
        /// </summary>
        public string getHM0(string tscode)
        {
            string tmp = getAttribute(tscode).HM;
            int index = tmp.IndexOf('=');
            string hm = index < 0 ? tmp : tmp.Substring(0, index);
            hm = hm.Trim();
            return hm;
        }

        public string getFull(string tscode)
        {
            return getAttribute(tscode).Full;
        }

        public string getPointgroup_HM(string tscode)
        {
            return getAttribute(tscode).Point_Group_HM;
        }

        public string getCrystalSystem(string tscode)
        {
            return getAttribute(tscode).Crystal_System;
        }

        public string getSymmeryOpertaion(string tscode)
        {
            return getAttribute(tscode).Symmery_Opertaion;
        }

        /// <summary>
        /// Returns the stored array itself, so element changes made by a caller show up in later
        /// reads.
        /// </summary>
        public string[] CrystalSystem
        {
            get { return m_crystalSystem; }
        }

        /// <summary>
        /// Also returns the stored array rather than a copy.
        /// </summary>
        public string[] PointGroupHM
        {
            get { return m_pointGroupHM; }
        }
    }
}
