/*
 * Provides a stroke-based Chinese input engine: stroke sequences become digit strings that are
 * matched as prefixes against a word table loaded from a text file, and a second table supplies
 * follow-on words for text already entered. Both word files must be loaded through the Load
 * methods before lookups return anything; until then the tables have no rows and both lookups
 * return empty lists. Each lookup clears and refills a list owned by the single shared instance,
 * so a caller holding a previous result will see it change on the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;

namespace StrokeInputEngine
{
    /// <summary>
    /// The numeric values 1 to 5 are what the stroke column of the prediction file stores, so the
    /// order and numbering must not change.
    /// </summary>
    public enum ChineseStroke
    {
        /// <summary>
        /// 横,对应数字1
        /// </summary>
        Horizontal = 1,
        /// <summary>
        /// 竖,对应数字2
        /// </summary>
        Vertical,
        /// <summary>
        /// 撇,对应数字3
        /// </summary>
        FallingToTheLeft,
        /// <summary>
        /// 点,对应数字4
        /// </summary>
        Dot,
        /// <summary>
        /// 折/捺,对应数字5
        /// </summary>
        Turning
    }

    public static class Strokes
    {
        public static string Horizontal = "一";
        public static string Vertical = "丨";
        public static string FallingToTheLeft = "丿";
        public static string Dot = "丶";
        public static string Turning = "乛";

        /// <summary>
        /// Values outside the five defined members fall through the switch and yield null.
        /// </summary>
        public static string AsString(this ChineseStroke stroke)
        {
            switch (stroke)
            {
                case ChineseStroke.Horizontal:
                    return Strokes.Horizontal;
                case ChineseStroke.Vertical:
                    return Strokes.Vertical;
                case ChineseStroke.FallingToTheLeft:
                    return Strokes.FallingToTheLeft;
                case ChineseStroke.Dot:
                    return Strokes.Dot;
                case ChineseStroke.Turning:
                    return Strokes.Turning;
            }
            return null;
        }
    }

    public class StrokeInput
    {
        /// <summary>
        /// The instance is built once, on the first read of Instance, and every caller then shares
        /// its tables and result lists.
        /// </summary>
        private static readonly Lazy<StrokeInput> lazy =
            new Lazy<StrokeInput>(() => new StrokeInput());

        public static StrokeInput Instance { get { return lazy.Value; } }

        private DataTable predictionTable = new DataTable();       // 预测候选词库
        private DataTable associationTable = new DataTable();      // 联想词库
        private List<string> wordsList = new List<string>();       // 预测候选词
        private List<string> associationalWordsList = new List<string>();  // 联想词

        private StrokeInput()
        {

        }

        /// <summary>
        /// 加载预测候选词
        /// </summary>
        /// <param name="file">预测候选词库文件</param>
        public bool LoadPredictionWordsFromFile(string file)
        {
            // A missing file leaves the table untouched and reports false instead of throwing.
            if (File.Exists(file))
            {
                ReadTxtToDataTable(ref predictionTable, file);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 加载联想词
        /// </summary>
        /// <param name="file">联想词库文件</param>
        public bool LoadAssociationalWordsFromFile(string file)
        {
            if (File.Exists(file))
            {
                ReadTxtToDataTable(ref associationTable, file);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 从文本文件加载词库到DataTable
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <param name="filename">文件名</param>
        private void ReadTxtToDataTable(ref DataTable dt, string filename)
        {
            using StreamReader sr = new StreamReader(filename, Encoding.GetEncoding("gb2312"), true);       // 加UTF-8识别头

            // 前面的是笔划，后面是词语。
            bool hasExtra = true;
            // Only the first line decides the layout: at least one tab means stroke and word
            // columns, otherwise the whole line is the word.
            string strLine = sr.ReadLine();
            if (!String.IsNullOrEmpty(strLine))
            {
                if(strLine.Split('\t').Length < 2)
                {
                    // An empty file or an empty first line leaves hasExtra true, so the stroke
                    // layout is built but no rows are added.
                    hasExtra = false;
                }
            }

            //创建表头
            if (hasExtra)
            {
                dt.Columns.Add("word", Type.GetType("System.String"));
                dt.Columns.Add("stroke", Type.GetType("System.String"));
                dt.Columns.Add("index", Type.GetType("System.Int32"));
                // The index column records file order; the sort applies to DefaultView only, not
                // to Select results.
                dt.DefaultView.Sort = "index";
            }
            else
            {
                dt.Columns.Add("word");
                dt.Columns.Add("index", Type.GetType("System.Int32"));
                dt.DefaultView.Sort = "index";
            }

            int i = 0;
            // Reading stops at the first empty line or at end of file.
            while (!string.IsNullOrEmpty(strLine))
            {
                if (!strLine.Equals(""))
                {
                    if (hasExtra)
                    {
                        string[] strTab = strLine.Split('\t');     // [笔画]<tab>[字符]
                        // In the stroke layout, lines without exactly one tab are skipped and do
                        // not consume an index number.
                        if (strTab.Length == 2)
                        {
                            DataRow dr = dt.NewRow();
                            dr["word"] = strTab[1];
                            dr["stroke"] = strTab[0];
                            dr["index"] = i++;
                            dt.Rows.Add(dr);
                        }
                    }
                    else
                    {
                        DataRow dr = dt.NewRow();
                        dr["word"] = strLine;
                        dr["index"] = i++;
                        dt.Rows.Add(dr);
                    }
                }

                strLine = sr.ReadLine();
            }
        }

        /// <summary>
        /// 获取候选词
        /// </summary>
        /// <param name="strokes">笔画</param>
        /// <returns>候选词</returns>
        public List<string> GetPredictionWords(List<ChineseStroke> strokes)
        {
            wordsList.Clear();

            //调用查询分析函数
            if (predictionTable.Rows.Count > 0)
            {
                string strokeDigits = string.Empty;
                for(int i = 0;i < strokes.Count;i++)
                {
                    // Each stroke is appended as its enum number, so Horizontal then Dot gives
                    // "14".
                    strokeDigits += (int)strokes[i];
                }

                // 查找预测词
                // The trailing % makes this a prefix match. An empty stroke list gives "like '%'",
                // which returns every row.
                DataRow[] rows = predictionTable.Select(String.Format("stroke like '{0}%'", strokeDigits));
                for (int i = 0; i < rows.Length; i++)
                {
                    wordsList.Add(rows[i]["word"].ToString());
                }
            }
            // The returned list is the shared field, not a copy.
            return wordsList;
        }

        public List<string> GetAssociationalWords(string str)
        {
            associationalWordsList.Clear();

            if (associationTable.Rows.Count > 0)
            {
                // The entered text is escaped before it goes into the filter, so quotes or
                // wildcard characters in it are matched literally.
                foreach(DataRow row in associationTable.Select(string.Format("word like '{0}%'", EscapeLikeValue(str))))
                {
                    // only get the part in word after [str]
                    string word = row["word"].ToString();

                    // should not return the original word
                    if (!word.Equals(str))
                    {
                        // delete previous str part. and add to the list
                        associationalWordsList.Add(word.Substring(str.Length));
                    }
                }
                

            }
            return associationalWordsList;
        }

        /// <summary>
        /// 转义LIKE筛选表达式中的特殊字符
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            if (value == null)
            {
                // Null is passed back unchanged rather than becoming an empty string.
                return value;
            }

            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '[':
                    case ']':
                    case '%':
                    case '*':
                        // Wrapping in brackets makes the LIKE filter treat the character
                        // literally, so "50%" becomes "50[%]".
                        sb.Append('[').Append(c).Append(']');
                        break;
                    case '\'':
                        // A single quote would end the filter's string literal, so it is doubled:
                        // "a'b" becomes "a''b".
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }// end of StrokeInput   

}
