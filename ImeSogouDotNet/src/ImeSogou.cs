/*
 * Wraps the native ISogou.dll pinyin engine for .NET callers. Initialize passes a configuration
 * folder to InitSogo, and Dispose releases the engine through UnInitSogo. The query methods pass
 * text as UTF-16 StringBuilder buffers and get back SAFEARRAYs of strings. Each entry joins Han
 * text and pinyin with "--", and GetHan and GetPy split it so results come back as dictionaries
 * keyed by Han text. validPY runs entirely in managed code: it inserts apostrophes between pinyin
 * syllables by checking the trailing syllable against the reg list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;


namespace ImeSogouDotNet
{
    public class ImeSogou : IDisposable
    {
        [DllImport("ISogou.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = "InitSogo")]
        static extern int InitSogo(System.Text.StringBuilder strIniPath);

        [DllImport("ISogou.dll", EntryPoint = "UnInitSogo")]
        static extern int UnInitSogo();

        /// <summary>
        /// The returned BSTR SAFEARRAY is marshalled into a managed string array, and callers skip
        /// any null entries in it.
        /// </summary>
        [DllImport("ISogou.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = "GetListByPY")]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
        static extern string[] GetListByPY(StringBuilder strPY, int page, int size);

        [DllImport("ISogou.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = "GetAssociate")]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]
        static extern string[] GetAssociate(StringBuilder p_pCandStr, StringBuilder p_pyStr, int p_CandCount, int size);

        [DllImport("ISogou.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = "LearnWord")]
        static extern int LearnWord(StringBuilder strHan, StringBuilder strPy, int len);

        #region IDisposable 成员

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit path, with disposing true, shuts the engine down. The finalizer's
        /// Dispose(false) does nothing, so an instance that is never disposed never calls
        /// UnInitSogo.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
                UnIniImeSogo();
        }

        ~ImeSogou()
        {
            this.Dispose(false);
        }

        #endregion





        /// <summary>
        /// Engine entries have the form "X--Y". For example, "ab--cd" gives GetHan "ab" and GetPy
        /// "cd": separatorIndex is 2, so the substring starts at 4 with length 6-2-2=2.
        /// </summary>
        private string GetPy(string candidate)
        {
            int separatorIndex = candidate.IndexOf("--");
            return candidate.Substring(separatorIndex + 2, candidate.Length - separatorIndex - 2);

        }
        /// <summary>
        /// Returns the text before the first "--". With no separator, IndexOf gives -1 and
        /// Substring(0, -1) throws ArgumentOutOfRangeException, so one entry without "--" aborts
        /// the whole query.
        /// </summary>
        private string GetHan(string candidate)
        {
            int separatorIndex = candidate.IndexOf("--");
            return candidate.Substring(0, separatorIndex);
        }

        /// <summary>
        /// Equals the length of the Han part, or -1 when no "--" is present.
        /// </summary>
        private int GetHancount(string candidate)
        {
            return candidate.IndexOf("--");
        }


        /// <param name="configFolderPath"> 输入配置文件所在文件夹路径 如 D:\TestCode\ImeSogouDotNet_V2.0\bin </param>
        public int Initialize(string configFolderPath)
        {
            // InitSogo takes a StringBuilder, so the path is copied into one and marshalled as a
            // UTF-16 buffer.
            StringBuilder configFolderPathBuilder = new StringBuilder();
            configFolderPathBuilder.Append(configFolderPath);
            return InitSogo(configFolderPathBuilder);
        }



        private int UnIniImeSogo()
        {
            return UnInitSogo();
        }

        public Dictionary<string, string> GetCandidateList(string pinyin, int pageSize, int page)
        {
            Dictionary<string, string> candidateList = new Dictionary<string, string>();
            StringBuilder pinyinBuilder = new StringBuilder();
            pinyinBuilder.Append(pinyin);

            // The native call takes page before size, the reverse of this method's parameter
            // order.
            string[] candidates = GetListByPY(pinyinBuilder, page, pageSize);
            if (candidates.Length > 0)
            {
                string py, han;
                foreach (string candidate in candidates)
                {
                    if (candidate == null)
                        continue;
                    han = GetHan(candidate);
                    py = GetPy(candidate);
                    // Keys are the Han text and values the pinyin, so "你--ni" adds key "你" with
                    // value "ni". Dictionary.Add throws ArgumentException if two entries share the
                    // same Han text.
                    candidateList.Add(han, py);

                }

            }
            return candidateList;

        }



        public void LearnWord(string hanyu, string pinyin)
        {

            // The Han length goes to the native len argument in UTF-16 code units, so a character
            // outside the Basic Multilingual Plane counts as two.
            int hancount = hanyu.Length;

            StringBuilder hanBuilder = new StringBuilder();
            hanBuilder.Append(hanyu);
            StringBuilder pyBuilder = new StringBuilder();
            pyBuilder.Append(pinyin);
            LearnWord(hanBuilder, pyBuilder, hancount);
        }

        public Dictionary<string, string> GetCandidateAssociate(string hanyu, string pinyin, int maxResults)
        {
            Dictionary<string, string> candidateList = new Dictionary<string, string>();
            StringBuilder pyBuilder = new StringBuilder();
            pyBuilder.Append(pinyin);
            StringBuilder hanBuilder = new StringBuilder();
            hanBuilder.Append(hanyu);
            // The Han length is passed as the candidate count and maxResults as the size limit.
            // Entries are then split into Han and pinyin exactly as in GetCandidateList.
            int hancount = hanyu.Length;
            string[] candidates = GetAssociate(hanBuilder, pyBuilder, hancount, maxResults);
            if (candidates.Length > 0)
            {

                string py, han;
                foreach (string candidate in candidates)
                {
                    if (candidate == null)
                        continue;
                    han = GetHan(candidate);
                    py = GetPy(candidate);
                    candidateList.Add(han, py);
                }
            }
            return candidateList;

        }


        public enum e_imeConvertType
        {
            c_Pinyin = 0,
        }

        /// <summary>
        /// Re-checks a string after each typed character and adds an apostrophe before a final
        /// letter that cannot extend the current syllable. For "haob", last is "b" and previous is
        /// "hao"; with no apostrophe, lastSyllable is "haob", which reg lacks, and -1 differs from
        /// 2, so the result is "hao'b". For "xian", "xian" is found and the input comes back
        /// unchanged.
        /// </summary>
        public string validPY(string strOriginal)
        {
            string previous, last, lastSyllable;
            int separatorIndex;
            // An empty input makes Substring(-1, 1) throw ArgumentOutOfRangeException. A
            // one-character input leaves previous empty and comes back as it was.
            last = strOriginal.Substring(strOriginal.Length - 1, 1);
            previous = strOriginal.Substring(0, strOriginal.Length - 1);

            // A final character that is not a letter, such as a typed apostrophe, is appended
            // without any check.
            if (Char.IsLetter(Convert.ToChar(last)))
            {
                if (previous.Length > 0)
                {
                    separatorIndex = previous.LastIndexOf("'");
                    if (separatorIndex == -1)
                        lastSyllable = previous + last;
                    else
                    {
                        // Takes only the text after the last apostrophe, because earlier syllables
                        // were already separated on previous calls.
                        lastSyllable = previous.Substring(separatorIndex + 1, previous.Length - separatorIndex - 1) + last;
                    }
                    // reg.IndexOf is a substring search, so prefixes like "zhu" and fragments like
                    // "ia" inside "bian" count as found. The second test avoids a doubled
                    // apostrophe when previous already ends with one.
                    if ((reg.IndexOf(lastSyllable.ToLower()) == -1) && (separatorIndex != previous.Length - 1))
                    {
                        previous = previous + @"'";
                    }
                }

            }
            previous = previous + last;

            return previous;
        }

        /// <summary>
        /// Lowercase pinyin syllables, each followed by an apostrophe; ü is written as "v", as in
        /// "lv" and "nv".
        /// </summary>
        private string reg = @"a'ai'an'ang'ao'ba'bai'ban'bang'bao'bei'ben'beng'bi'bian'biao'bie'bin'bing'bo'bu'ca'cai'can'cang'cao'ce'ceng'cha'chai'chan'chang'chao'che'chen'cheng'chi'chong'chou'chu'chuai'chuan'chuang'chui'chun'chuo'ci'cong'cou'cu'cuan'cui'cun'cuo'da'dai'dan'dang'dao'de'deng'di'dian'diao'die'ding'diu'dong'dou'du'duan'dui'dun'duo'e'en'er'fa'fan'fang'fei'fen'feng'fo'fou'fu'ga'gai'gan'gang'gao'ge'gei'gen'geng'gong'gou'gu'gua'guai'guan'guang'gui'gun'guo'ha'hai'han'hang'hao'he'hei'hen'heng'hong'hou'hu'hua'huai'huan'huang'hui'hun'huo'ji'jia'jian'jiang'jiao'jie'jin'jing'jiong'jiu'ju'juan'jue'jun'ka'kai'kan'kang'kao'ke'ken'keng'kong'kou'ku'kua'kuai'kuan'kuang'kui'kun'kuo'la'lai'lan'lang'lao'le'lei'leng'li'lia'lian'liang'liao'lie'lin'ling'liu'long'lou'lu'lv'luan'lue'lun'luo'ma'mai'man'mang'mao'me'mei'men'meng'mi'mian'miao'mie'min'ming'miu'mo'mou'mu'na'nai'nan'nang'nao'ne'nei'nen'neng'ni'nian'niang'niao'nie'nin'ning'niu'nong'nu'nv'nuan'nue'nuo'o'ou'pa'pai'pan'pang'pao'pei'pen'peng'pi'pian'piao'pie'pin'ping'po'pu'qi'qia'qian'qiang'qiao'qie'qin'qing'qiong'qiu'qu'quan'que'qun'ran'rang'rao're'ren'reng'ri'rong'rou'ru'ruan'rui'run'ruo'sa'sai'san'sang'sao'se'sen'seng'sha'shai'shan'shang'shao'she'shen'sheng'shi'shou'shu'shua'shuai'shuan'shuang'shui'shun'shuo'si'song'sou'su'suan'sui'sun'suo'ta'tai'tan'tang'tao'te'teng'ti'tian'tiao'tie'ting'tong'tou'tu'tuan'tui'tun'tuo'wa'wai'wan'wang'wei'wen'weng'wo'wu'xi'xia'xian'xiang'xiao'xie'xin'xing'xiong'xiu'xu'xuan'xue'xun'ya'yan'yang'yao'ye'yi'yin'ying'yo'yong'you'yu'yuan'yue'yun'za'zai'zan'zang'zao'ze'zei'zen'zeng'zha'zhai'zhan'zhang'zhao'zhe'zhen'zheng'zhi'zhong'zhou'zhu'zhua'zhuai'zhuan'zhuang'zhui'zhun'zhuo'zi'zong'zou'zu'zuan'zui'zun'zuo'";


    }


}
