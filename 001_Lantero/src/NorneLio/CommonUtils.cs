/*
 * Combines and compares permission strings in which each character is '0' or '1', and position i
 * stands for item i. MergeAnyPower and Merge2Power OR such strings together, and
 * Merge2PowerIrregular inverts the positions named in a 1-based comma list. ComparedMerge and
 * ComparedMergeAll take "id1,...,idN,status" strings and return the ids, each followed by a comma,
 * whose checkbox state disagrees with the status or whose status equals a key. It also holds
 * tick-based timing helpers over Kernel32 counters and a ToString that maps null to "".
 */
#region 命名空间引用信息
using System;
using System.Text;
using System.Diagnostics;
using System.Web;
using System.Web.UI;
using System.Collections;
using System.Data.SqlClient;
using Lantero.Common.DBAccess.DB;
using Lantero.Common.FilterString;
using System.Web.UI.WebControls;
#endregion

namespace NorneLio
{
    /// <summary>
    /// 功能描述 [CommonUtils] 
    /// </summary>
    public class CommonUtils
    {
        #region Window windows 操作API

        /// <summary>
        /// 得到高精度计数
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint = "QueryPerformanceCounter")]
        static extern bool QueryPerformanceCounter(ref long count);

        /// <summary>
        /// 对硬件提供了支持，这使得高精确度的计时测量成为可能
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint = "QueryPerformanceFrequency")]
        static extern bool QueryPerformanceFrequency(ref long count);

        #endregion

        #region 权限位运算

        /// <summary>
        /// 权限位运算 ：包括or
        /// </summary>
        /// <param name="powers">权限字符串</param>
        /// <returns>返回or运算后的结果</returns>
        public static string MergeAnyPower(params string[] powers)
        {
            StringBuilder result = new StringBuilder();

            // The first string's length sets the result length, so every other string must be at
            // least that long or indexing throws; an empty argument list throws on powers[0].
            // Example: "0101" and "0011" give "0111".
            for (int i = 0; i < powers[0].Length; i++)
            {
                char ch = '0';
                for (int j = 0; j < powers.Length; j++)
                {
                    // The scan of a column stops at the first '1', because the OR is already
                    // decided; any character other than '1' counts as 0.
                    if (powers[j][i].Equals('1'))
                    {
                        ch = '1'; break;
                    }
                }
                result.Append(ch);
            }

            return result.ToString();
        }

        /// <summary>
        /// 1个权限字符串 or 1个权限字符串。结果插入到第一个字符串中。
        /// </summary>
        /// <param name="power1">权限字符串1</param>
        /// <param name="power2">权限字符串2</param>
        /// <returns>返回or运算后的结果</returns>
        public static string Merge2Power(string power1, string power2)
        {
            //暂存后返回的结果
            StringBuilder tempresult = new StringBuilder(power1);

            // Only power1's length is walked, so power2 must be as long or longer, and any extra
            // characters in power2 are ignored. Example: "0100" with "0011" gives "0111".
            for (int index = 0; index < power1.Length; index++)
            {
                if (power1[index] == '0' && power2[index] == '1')
                {
                    tempresult.Replace('0', '1', index, 1);
                }
            }
            return tempresult.ToString();
        }

        /// <summary>
        ///   1个权限字符串 or 根据编号生成的序列([2,3,4])
        /// 说明：将选中权限的序号放入到集合中(eg:power2="2,3,4,5")，其余位置的权限状态如果是0(表示无此项权限)，那么将其改为1；若是1，不改动。
        /// </summary>
        /// <param name="power1">权限字符串</param>
        /// <param name="power2">为属性赋值（注意此变量的使用时机：①界面中直接不选中CheckbxList中的项目数时 ②数据库的默认值，比如菜单状态管理界面、机器状态管理界面公用时要注意这点）</param>
        /// <returns>返回一个可以用or的那金属性值</returns>
        public static string Merge2PowerIrregular(string power1, string power2)
        {
            if (power2 == null || "".Equals(power2)) return power1;

            //去除首尾的，
            TrimComma(ref power2);

            StringBuilder tempresult = new StringBuilder(power1);
            // Positions are 1-based, so "2,3" names indexes 1 and 2. An empty segment such as
            // "2,,3" makes Convert.ToInt32 throw FormatException, and a position past power1's end
            // throws.
            string[] powerIrr = power2.Trim().Split(',');

            for (int index = 0, len = powerIrr.Length; index < len; index++)
            {
                // Each named position is inverted relative to power1 rather than forced to 1.
                // Example: power1 "0101" with ",2,3," trims to "2,3"; index 1 goes '1'→'0' and
                // index 2 goes '0'→'1', giving "0011". The test reads power1, not tempresult, so a
                // repeated position writes the same value again instead of flipping it back.
                int internalpos = Convert.ToInt32(powerIrr[index]) - 1;
                //将序偏移1位
                if ('0'.Equals(power1[internalpos]))
                {
                    tempresult.Replace('0', '1', internalpos, 1);
                }
                else
                {
                    tempresult.Replace('1', '0', internalpos, 1);
                }
            }
            return tempresult.ToString();
        }

        /// <summary>
        /// 1个权限字符串 compared with 根据编号生成的序列([2,3,4]) 
        /// 说明：循环取出菜单的权限状态中为0的菜单编号，再和页面上checkbox的序列进行比较，若是在其中，不修改；若不在，则将其变成Irregular的序列同时free变量可以用
        /// </summary>
        /// <param name="power1">权限状态</param>
        /// <param name="power2">checkboxlist 中的资源，如果没有值，那么就free == all </param>
        /// <returns></returns>
        public static string ComparedMerge(string power1, string power2)
        {
            //如果第二个参数时空，那么返回所有的序列
            if (power2 == null || "".Equals(power2)) return ComparedMergeAll(power1, '1');

            /***
             * 逻辑
             * 将编号存入到ArrayList中，循环取出菜单的权限状态中为0的菜单编号，再和CheckList中的序列进行比较，若是在其中，把不修改；若不再，则将其变成Irregular的序列同时free返回
             */
            string str = power1;
            // power1 has the form "id1,...,idN,status", with one status character per id, for
            // example "a,b,c,101".
            string[] powers = str.Split(',');

            ArrayList checkList = new ArrayList(power2.Trim().Split(','));
            StringBuilder tempresult = new StringBuilder();

            //我们只是用最后一个值，因为在checklist中,我们只用checkbox中的值,同时我们并不关心循环中断
            string terpower1 = powers[powers.Length - 1];

            //取得checkbox的情况
            for (int index = 0, len = powers.Length - 1; index < len; index++)
            {
                // An id is emitted when its checked state disagrees with its status: checked with
                // '0', or unchecked with '1'. Tracing "a,b,c,101" against "a,b": a is checked with
                // '1' and skipped, b is checked with '0' and emitted, and c is unchecked with '1'
                // and emitted, giving "b,c,".
                if (checkList.Contains(powers[index]))
                {
                    //如果值为0，继续校验，否则直接进行下一个。
                    if (terpower1[index] == '0')
                    {
                        //如果值时checked的，那么，值直接放入；否则，该编号序列
                        tempresult.Append(powers[index]);
                        tempresult.Append(',');
                    }
                }
                else
                {
                    if (terpower1[index].Equals('1'))
                    {
                        //如果值时checked的，那么，值直接放入；否则，该编号序列
                        tempresult.Append(powers[index]);
                        tempresult.Append(',');
                    }
                }
            }

            // The result keeps a trailing comma, and it is "" when every state already matches its
            // status.
            return tempresult.ToString();
        }

        /// <summary>
        /// 计算全菜单的权限资源串
        /// </summary>
        /// <param name="power1"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string ComparedMergeAll(string power1, char key)
        {
            StringBuilder tempresult = new StringBuilder();

            //取最后值即可
            string[] powerAll = power1.Split(',');
            // The status segment needs at least one character per preceding id, or indexing
            // throws. Example: "a,b,c,101" with key '1' yields "a,c,". ComparedMerge passes '1'
            // when nothing is checked, so every id currently set is listed.
            string testpower = powerAll[powerAll.Length - 1];
            for (int index = 0, len = powerAll.Length - 1; index < len; index++)
            {
                if (testpower[index].Equals(key))
                {
                    tempresult.Append(powerAll[index]);
                    tempresult.Append(',');
                }
            }

            return tempresult.ToString();
        }

        /// <summary>
        /// 去除首位的“,”
        /// </summary>
        /// <param name="power"></param>
        /// <returns></returns>
        private static string TrimComma(ref string power)
        {
            // Both ends are stripped repeatedly, so ",,2,3,," becomes "2,3", and an all-comma
            // input ends as "". Through ref, the caller's variable is rewritten as well as
            // returned.
            while (power.IndexOf(',') == 0)
            {
                power = power.Substring(1, power.Length - 1);
            }
            while (power.Length > 0 && power.LastIndexOf(',') == (power.Length - 1))
            {
                power = power.Substring(0, power.Length - 1);
            }
            return power;
        }

        /// <summary>
        /// 判断是否是全部选中的权限值
        /// </summary>
        /// <param name="power"></param>
        /// <returns></returns>
        public static bool ComparedMerge_IsCheckAll(string power)
        {
            string[] powerAll = power.Split(',');
            // True when the trailing status segment has no '0': "a,b,11" is true and "a,b,10" is
            // false. An empty string also yields true.
            return powerAll[powerAll.Length - 1].IndexOf('0') == -1;
        }

        #endregion

        #region 计算运行时间，在测试程序参数中使用
        /// <summary>
        /// 计算程序运行时间
        /// </summary>
        internal static void TestExcuteTime()
        {
            long count1 = 0, count2 = 0, rate = 0; double time = 0;
            QueryPerformanceFrequency(ref rate);
            QueryPerformanceCounter(ref count1);
            QueryPerformanceCounter(ref count2);
            count1 = count2 - count1;
            // The tick difference divided by ticks per second gives seconds; for example,
            // 3,000,000 ticks at 10,000,000 per second prints 0.3.
            time = (double)(count1) / (double)(rate);
            Console.WriteLine("耗时: {0} 秒", time);
        }

        /// <summary>
        /// 计算程序运行时间
        /// </summary>
        internal static void TestExcuteTime_Stopwatch()
        {
            System.Diagnostics.Stopwatch sw = new Stopwatch();
            sw.Start();
            sw.Stop();

            Console.WriteLine("耗时: {0} 豪秒", sw.ElapsedMilliseconds);
        }
        #endregion

        #region 将空的字符串转为 “”

        /// <summary>
        /// 将空字符串转为 “”
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToString(object obj)
        {
            // Null maps to "", so callers can concatenate or bind the result without a null check;
            // other values use their own ToString.
            if (obj == null)
            {
                return "";

            }
            return obj.ToString();
        }

        #endregion

    }
}
