/*
 * Joins the tag with each message along the InnerException chain, as "tag:{outer},{inner},". The
 * result is appended to FirstLoad.gui_debug_txt and written to the Unity console.
 */
using System;
using UnityEngine;

namespace com.seltavio.kernel
{
    public class Logger
    {
        public static void Log(String tag, Exception ex = null)
        {
            String str = tag + ":";
            Exception e = ex;
            while (e != null)
            {
                str = str + "{" + e.Message.ToString() + "},";
                e = e.InnerException;
            }
            FirstLoad.gui_debug_txt += str;
            Debug.Log(str);
        }
    }
}
