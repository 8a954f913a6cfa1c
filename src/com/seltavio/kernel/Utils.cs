/*
 * Static helpers for the kernel: tick and calendar arithmetic, bracketed text for arrays, a text
 * download, LitJson conversion, and loading of image files into sprites. The only shared state is
 * epochTicks, the base that getSeconds, getMillis and getTicks measure from. The JSON helpers log
 * through Logger and return null or default on failure. fromPath chains toStreamingAssetsPath,
 * readBytes and Unity's Texture2D and Sprite.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using LitJson;

namespace com.seltavio.kernel
{
    public class Utils
    {
        /// <summary>
        /// getTicks reverses getMillis down to whole milliseconds, and getTicks(0) returns this
        /// value.
        /// </summary>
        public static long epochTicks = 621356256000000000L;

        /// <summary>
        /// Only d1's calendar date matters; d2 must fall within that day, both ends included.
        /// DateTime.Kind is ignored.
        /// </summary>
        public static bool inSameDay(DateTime d1, DateTime d2)
        {
            long start = new DateTime(d1.Year, d1.Month, d1.Day, 00, 00, 00).Ticks;  // 当天开始时间
            // The end time is the last tick of 23:59:59, so the whole final second counts.
            long end = new DateTime(d1.Year, d1.Month, d1.Day, 23, 59, 59).Ticks + TimeSpan.TicksPerSecond - 1; // 当天结束时间
            return d2.Ticks >= start && d2.Ticks <= end;
        }

        /// <summary>
        /// 判断时间是否在一个时间段内
        /// </summary>
        /// <param name="d1">开始时间</param>
        /// <param name="d">判断时间</param>
        /// <param name="d2">结束时间</param>
        /// <returns></returns>
        public static bool betweenDays(DateTime d1, DateTime d, DateTime d2)
        {
            // Both ends are inclusive, and only raw ticks are compared.
            if (d.Ticks >= d1.Ticks && d.Ticks <= d2.Ticks) return true;
            return false;
        }

        /// <summary>
        /// 判断时间是否在一个时间段内
        /// </summary>
        /// <param name="t1">开始时间</param>
        /// <param name="t">判断时间</param>
        /// <param name="t2">结束时间</param>
        /// <returns></returns>
        public static bool betweenTicks(long t1, long t, long t2)
        {
            return t >= t1 && t <= t2;
        }

        public static int daySub(long t1, long t2)
        {
            DateTime d1 = new DateTime(t1);
            // Removes the hour, minute, second and its fraction. The result is days since midnight
            // of t1.
            d1 = d1.AddHours(-d1.Hour);
            d1 = d1.AddMinutes(-d1.Minute);
            d1 = d1.AddSeconds(-d1.Second);
            d1 = d1.AddTicks(-(d1.Ticks % TimeSpan.TicksPerSecond));
            DateTime d2 = new DateTime(t2);
            // TimeSpan.Days truncates. For example, t1 at 23:00 on day 1 and t2 at 01:00 on day 2
            // are 25 hours after midnight of t1, which gives 1. A t2 five hours before that
            // midnight gives 0.
            return (d2 - d1).Days;
        }

        /// <summary>
        /// ticks转换为毫秒
        /// </summary>
        public static long subMillis(long subTicks)
        {
            // Integer division truncates: 19,999 ticks give 1 millisecond.
            return subTicks / TimeSpan.TicksPerMillisecond;
        }
        /// <summary>
        /// ticks转换为秒
        /// </summary>
        public static long subSeconds(long subTicks)
        {
            return subTicks / TimeSpan.TicksPerSecond;
        }

        /// <summary>
        /// 时间显示
        /// </summary>
        public static string getSecondsTimeString(long seconds)
        {
            // For example, 3725 becomes 01:02:05.
            long hour = seconds / 3600;
            // Hours are not wrapped at 24, so 90000 seconds gives 25:00:00. D2 pads each part to
            // at least two digits.
            long rest = seconds % 3600;
            long minute = rest / 60;
            long second = rest % 60;
            return String.Format("{0:D2}:{1:D2}:{2:D2}", hour, minute, second);
        }

        /// <summary>
        /// 秒计算ticks
        /// </summary>
        public static long second2Ticks(long seconds)
        {
            // A TimeSpan tick is 100 ns, so 1 second is 10,000,000 ticks.
            return seconds * TimeSpan.TicksPerSecond;
        }

        /// <summary>
        /// 通过ticks得到秒数
        /// </summary>
        public static int getSeconds(long ticks)
        {
            // The cast to int overflows once the difference from epochTicks is more than about 68
            // years of seconds.
            return (int)((ticks - epochTicks) / TimeSpan.TicksPerSecond);
        }

        /// <summary>
        /// 通过ticks得到毫秒
        /// </summary>
        public static long getMillis(long ticks)
        {
            // Truncates toward zero, including for ticks below epochTicks.
            return (ticks - epochTicks) / TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// 通过毫秒得到ticks
        /// </summary>
        public static long getTicks(long millis)
        {
            return millis * TimeSpan.TicksPerMillisecond + epochTicks;
        }

        /// <summary>
        /// 按照天返回ticks值
        /// </summary>
        public static long day2ticks(int day)
        {
            // One day is 864,000,000,000 ticks. TicksPerDay is a long, so the product is long and
            // does not overflow int.
            return day * TimeSpan.TicksPerDay;
        }

        /// <summary>
        /// Elements are joined without quotes, giving "[a,b,c]". A null element adds empty text,
        /// and a null or empty array gives "[]".
        /// </summary>
        public static string getSArray(String[] ary)
        {
            if (ary == null || ary.Length == 0) return "[]";
            String s = "[";
            for (int i = 0; i < ary.Length; i++)
            {
                s = s + ary[i] + ",";
            }
            // Drops the trailing comma. This line is reached only with at least one element.
            s = s.Substring(0, s.Length - 1);
            s += "]";
            return s;
        }

        public static string getIArray(int[] ary)
        {
            if (ary == null || ary.Length == 0) return "[]";
            String s = "[";
            for (int i = 0; i < ary.Length; i++)
            {
                s = s + ary[i] + ",";
            }
            s = s.Substring(0, s.Length - 1);
            s += "]";
            return s;
        }

        public static string getDArray(double[] ary)
        {
            if (ary == null || ary.Length == 0) return "[]";
            String s = "[";
            for (int i = 0; i < ary.Length; i++)
            {
                // Each double is turned into text with the current culture's number format.
                s = s + ary[i] + ",";
            }
            s = s.Substring(0, s.Length - 1);
            s += "]";
            return s;
        }

        public static string getLArray(long[] ary)
        {
            if (ary == null || ary.Length == 0) return "[]";
            String s = "[";
            for (int i = 0; i < ary.Length; i++)
            {
                s = s + ary[i] + ",";
            }
            s = s.Substring(0, s.Length - 1);
            s += "]";
            return s;
        }

        public static string getHtml(string url)
        {
            string html = string.Empty;
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Timeout = 10000;
                request.Headers.Set("Pragma", "no-cache");

                WebResponse response = request.GetResponse();
                Stream s2 = response.GetResponseStream();  //这里要注意页面的编码形式
                Encoding enc2 = Encoding.GetEncoding("gb2312");

                StreamReader sr = new StreamReader(s2, enc2);
                html = sr.ReadToEnd();   //获取到链接的整个html页面代码
                sr.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("[" + url + "] " + e.Message);
            }
            return html;
        }

        public static String object2json(Object obj)
        {
            String json = null;
            try
            {
                json = JsonMapper.ToJson(obj);
            }
            catch (Exception e)
            {
                // On failure, the error is logged and null is returned.
                Logger.Log("Utils-object2json", e);
            }
            return json;
        }

        public static T json2object<T>(String json)
        {
            T obj;
            try
            {
                obj = JsonMapper.ToObject<T>(json);
            }
            catch (Exception e)
            {
                Logger.Log("Utils-json2object", e);
                // On failure, the caller gets default(T), which is null for reference types and
                // zero for numbers.
                obj = default(T);
            }
            return obj;
        }

        public static byte[] readBytes(string path)
        {
            // Opening a missing path throws, which goes to the caller. The array is sized from the
            // file length, and the file is read with a single Read call.
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            fileStream.Seek(0, SeekOrigin.Begin);
            byte[] bytes = new byte[fileStream.Length];
            fileStream.Read(bytes, 0, (int)fileStream.Length);
            fileStream.Close();
            fileStream.Dispose();
            fileStream = null;
            return bytes;
        }

        /// <summary>
        /// 通过路径加载
        /// </summary>
        public static UnityEngine.Sprite fromPath(string path)
        {
            // LoadImage replaces the 0x0 texture with the decoded image and its size. The sprite
            // covers the whole texture, with its pivot at the bottom-left corner.
            UnityEngine.Texture2D t2d = new UnityEngine.Texture2D(0, 0);
            t2d.LoadImage(Utils.readBytes(toStreamingAssetsPath(path)));

            UnityEngine.Sprite icon = UnityEngine.Sprite.Create(t2d, new UnityEngine.Rect(0f, 0f, t2d.width, t2d.height), new UnityEngine.Vector2(0, 0));
            return icon;
        }

        /// <summary>
        /// 获取素材路径
        /// </summary>
        public static String toStreamingAssetsPath(String path)
        {
            // For example, "icons/a.png" becomes DIR_NAME + "/assets/icons/a.png" before
            // FirstLoad.getPersistentDataPathByName resolves it.
            return FirstLoad.getPersistentDataPathByName(FirstLoad.DIR_NAME + "/assets/" + path);
        }
    }
}
