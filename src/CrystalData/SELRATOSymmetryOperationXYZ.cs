/*
 * Parses one symmetry operation written as comma-separated coordinate expressions, such as "-x,
 * y+1/2, z", into a 3×3 matrix of -1, 0 and 1 entries plus a translation vector, and then applies
 * it to coordinates. The constructor treats each of the first three parts the same way. It splits
 * the part into signed terms, turns a term holding a letter into a matrix entry in that row, and
 * evaluates each letter-free term as a left-to-right chain of * and / that is added to that row's
 * translation. transform multiplies by the matrix, then reduces with +1 and %1 before and after
 * adding the translation. All parsing steps share four static buffers across every instance, and
 * each step clears them before use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SELRATO.CrystalData
{
    /// <summary>
    /// rot[i, j] is the coefficient of input coordinate j in output coordinate i, and trans[i] is
    /// the constant added to output i.
    /// </summary>
    public class SELRATOSymmetryOperationXYZ
    {
        /// <summary>
        /// str must not be null, since Split is called on it. Parts beyond the third are ignored,
        /// and a row whose part is missing stays all zero, so "x,y" leaves the z row and the z
        /// translation at 0.
        /// </summary>
        public SELRATOSymmetryOperationXYZ(String str)
        {
            this.stringValue = str;

            this.rot = new float[3, 3];
            this.trans = new float[3];

            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++)
                {
                    this.rot[i, j] = 0;
                }
                this.trans[i] = 0;
            }

            // StringSplitOptions.None keeps empty parts, so ",y,z" still puts y in row 1 and z in
            // row 2 and leaves row 0 zero.
            var terms = str.Split(new string[] { "," }, StringSplitOptions.None);
            if (terms.Length > 0)
            {
                var pos = 0;
                // m_terms and m_buffer are static and may still hold data from the previous part
                // or an earlier instance, so both are cleared first.
                m_terms.Clear();
                m_buffer.Clear();
                // Spaces are dropped, and each '+' or '-' starts a new term that keeps the sign.
                // For example, "-x+1/2" becomes "", "-x" and "+1/2", and the empty first term is
                // skipped below.
                foreach (var c in terms[pos])
                {
                    if (c == ' ')
                    {
                        continue;
                    }
                    if (c == '+' || c == '-')
                    {
                        m_terms.Add(m_buffer.ToString());
                        m_buffer.Clear();
                    }
                    m_buffer.Append(c);
                }
                // Flushes the last term, which no sign follows.
                m_terms.Add(m_buffer.ToString());
                foreach (var term in m_terms)
                {
                    if (term.Length > 0)
                    {
                        // The first letter found decides the column, checked as x, then y, then z.
                        // Only the sign is kept, so "2x" gives 1 and "-2y" gives -1. A later term
                        // with the same letter overwrites the earlier entry.
                        if (term.Contains('x') || term.Contains('X'))
                        {
                            this.rot[pos, 0] = term.Contains('-') ? -1 : 1;
                            continue;
                        }
                        if (term.Contains('y') || term.Contains('Y'))
                        {
                            this.rot[pos, 1] = term.Contains('-') ? -1 : 1;
                            continue;
                        }
                        if (term.Contains('z') || term.Contains('Z'))
                        {
                            this.rot[pos, 2] = term.Contains('-') ? -1 : 1;
                            continue;
                        }
                        // A letter-free term is split at '*' and '/' into numbers and operators,
                        // reusing the shared buffer.
                        m_buffer.Clear();
                        m_nums.Clear();
                        m_ops.Clear();
                        foreach (var c in term)
                        {
                            if (c == '*' || c == '/')
                            {
                                float n;
                                // Read with the invariant culture, so "1.5" is 1.5 everywhere.
                                // Parts that fail to parse are dropped without notice.
                                if (float.TryParse(m_buffer.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                                {
                                    // An operator is stored only when the number before it parses,
                                    // so m_ops[k] always sits between m_nums[k] and m_nums[k + 1].
                                    m_nums.Add(n);
                                    m_ops.Add(c);
                                }
                                m_buffer.Clear();
                            }
                            else
                            {
                                m_buffer.Append(c);
                            }
                        }
                        {
                            // Reads the piece after the last operator. The term's leading sign
                            // stays with its first number, so "-1/4" reads -1 and then 4.
                            float n;
                            if (float.TryParse(m_buffer.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                            {
                                m_nums.Add(n);
                            }
                        }
                        var op_count = m_ops.Count;
                        // Needs one more number than operators. For "1/" the lists are [1] and
                        // ['/'], since the empty last piece fails to parse, so that term adds
                        // nothing.
                        if (m_nums.Count > op_count && op_count >= 0)
                        {
                            // Evaluated strictly left to right with no precedence: "+1/2" gives
                            // 0.5, "-1/4" gives -0.25, and "1/2*3" gives 1.5. A zero divisor gives
                            // an infinity or NaN, as float division does.
                            var val = m_nums[0];
                            for (var k = 0; k < op_count; k++)
                            {
                                if (m_ops[k] == '*')
                                    val *= m_nums[k + 1];
                                else
                                    val /= m_nums[k + 1];
                            }
                            // Uses += so that several constant terms add up; "x+1/2+1/4" gives
                            // 0.75.
                            this.trans[pos] += val;
                        }
                    }
                }
            }
            // y
            if (terms.Length > 1)
            {
                // Same steps as the block above, for row 1. The three copies must be kept alike
                // when one of them is changed.
                var pos = 1;
                m_terms.Clear();
                m_buffer.Clear();
                foreach (var c in terms[pos])
                {
                    if (c == ' ')
                    {
                        continue;
                    }
                    if (c == '+' || c == '-')
                    {
                        m_terms.Add(m_buffer.ToString());
                        m_buffer.Clear();
                    }
                    m_buffer.Append(c);
                }
                m_terms.Add(m_buffer.ToString());
                foreach (var term in m_terms)
                {
                    if (term.Length > 0)
                    {
                        if (term.Contains('x') || term.Contains('X'))
                        {
                            this.rot[pos, 0] = term.Contains('-') ? -1 : 1;
                            continue;
                        }
                        if (term.Contains('y') || term.Contains('Y'))
                        {
                            this.rot[pos, 1] = term.Contains('-') ? -1 : 1;
                            continue;
                        }
                        if (term.Contains('z') || term.Contains('Z'))
                        {
                            this.rot[pos, 2] = term.Contains('-') ? -1 : 1;
                            continue;
                        }
                        m_buffer.Clear();
                        m_nums.Clear();
                        m_ops.Clear();
                        foreach (var c in term)
                        {
                            if (c == '*' || c == '/')
                            {
                                float n;
                                if (float.TryParse(m_buffer.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                                {
                                    m_nums.Add(n);
                                    m_ops.Add(c);
                                }
                                m_buffer.Clear();
                            }
                            else
                            {
                                m_buffer.Append(c);
                            }
                        }
                        {
                            float n;
                            if (float.TryParse(m_buffer.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                            {
                                m_nums.Add(n);
                            }
                        }
                        var op_count = m_ops.Count;
                        if (m_nums.Count > op_count && op_count >= 0)
                        {
                            var val = m_nums[0];
                            for (var k = 0; k < op_count; k++)
                            {
                                if (m_ops[k] == '*')
                                    val *= m_nums[k + 1];
                                else
                                    val /= m_nums[k + 1];
                            }
                            this.trans[pos] += val;
                        }
                    }
                }
            }
            // z
            if (terms.Length > 2)
            {
                // Same steps again, for row 2.
                var pos = 2;
                m_terms.Clear();
                m_buffer.Clear();
                foreach (var c in terms[pos])
                {
                    if (c == ' ')
                    {
                        continue;
                    }
                    if (c == '+' || c == '-')
                    {
                        m_terms.Add(m_buffer.ToString());
                        m_buffer.Clear();
                    }
                    m_buffer.Append(c);
                }
                m_terms.Add(m_buffer.ToString());
                foreach (var term in m_terms)
                {
                    if (term.Length > 0)
                    {
                        if (term.Contains('x') || term.Contains('X'))
                        {
                            this.rot[pos, 0] = term.Contains('-') ? -1 : 1;
                            continue;
                        }
                        if (term.Contains('y') || term.Contains('Y'))
                        {
                            this.rot[pos, 1] = term.Contains('-') ? -1 : 1;
                            continue;
                        }
                        if (term.Contains('z') || term.Contains('Z'))
                        {
                            this.rot[pos, 2] = term.Contains('-') ? -1 : 1;
                            continue;
                        }
                        m_buffer.Clear();
                        m_nums.Clear();
                        m_ops.Clear();
                        foreach (var c in term)
                        {
                            if (c == '*' || c == '/')
                            {
                                float n;
                                if (float.TryParse(m_buffer.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                                {
                                    m_nums.Add(n);
                                    m_ops.Add(c);
                                }
                                m_buffer.Clear();
                            }
                            else
                            {
                                m_buffer.Append(c);
                            }
                        }
                        {
                            float n;
                            if (float.TryParse(m_buffer.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out n))
                            {
                                m_nums.Add(n);
                            }
                        }
                        var op_count = m_ops.Count;
                        if (m_nums.Count > op_count && op_count >= 0)
                        {
                            var val = m_nums[0];
                            for (var k = 0; k < op_count; k++)
                            {
                                if (m_ops[k] == '*')
                                    val *= m_nums[k + 1];
                                else
                                    val /= m_nums[k + 1];
                            }
                            this.trans[pos] += val;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// vec3 needs at least three elements and is not changed; the result is a new array. The
        /// float entries of rot widen to double in the products.
        /// </summary>
        public double[] transform(double[] vec3)
        {
            var v = new double[3];
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++)
                {
                    // v starts at zeros, so each output is the sum of its row times the input.
                    v[i] += rot[i, j] * vec3[j];
                }
            }
            for (var i = 0; i < 3; i++)
            {
                // make sure to keep value range of 0 <= v[i] < 1
                v[i] += 1;
                // Worked example with a rotated value of -0.25 and trans 0.5: -0.25 + 1 = 0.75,
                // 0.75 % 1 = 0.75, + 0.5 = 1.25, + 1 = 2.25, % 1 = 0.25. The % operator keeps the
                // sign of its left side, so the +1 is what lifts values in [-1, 0) into [0, 1).
                v[i] %= 1;
                v[i] += this.trans[i];
                v[i] += 1;
                v[i] %= 1;
            }
            return v;
        }
        /// <summary>
        /// Returns the stored array itself, not a copy, so writes by a caller change what later
        /// transform calls use.
        /// </summary>
        public float[,] rotationMatrix()
        {
            return this.rot;
        }
        /// <summary>
        /// Keeps the text passed to the constructor.
        /// </summary>
        private String stringValue;
        private float[,] rot;
        private float[] trans;

        /// <summary>
        /// Static scratch buffers shared by every instance. Each one is cleared before its use in
        /// the constructor, so content left from an earlier run has no effect.
        /// </summary>
        private static List<String> m_terms = new List<string>();
        private static StringBuilder m_buffer = new StringBuilder();
        private static List<float> m_nums = new List<float>();
        private static List<char> m_ops = new List<char>();
    }
}
