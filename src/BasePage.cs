/*
 * Base for the UI pages: it holds each page's root object and UIManager, a static history of
 * visited pages used for back navigation, and helpers for error dialogs, lookup of children by
 * path and newline conversion in config text.
 */
using UnityEngine;
using UnityEngine.UI;
using com.seltavio.kernel;
using System.Collections.Generic;

public class BasePage {
    public GameObject page;
    public UIManager uiManager;

    public List<Message> sendIngMsgs = new List<Message>();
    /// <summary>
    /// This list is static, so the history outlives the page objects, and UIManager.UIManagerStart
    /// reads it to restore the last page.
    /// </summary>
    public static List<HistoryInfo> pageHistory = new List<HistoryInfo>();

    public static string nowPageName =string.Empty;

    public virtual void show()
    {
        
    }

    public virtual void reShow()
    {

    }

    public virtual void close()
    {
        
    }

    public virtual void setLeftMenu(bool show)
    {
        
    }

    public virtual void showErrMsg(int errorCode)
    {
        // Looks up localized text by the numeric code; when none exists, the bare number such as
        // 1005 is shown.
        string errText = PlayManager.instance.getStringValue(errorCode + "");
        if(errText == null || errText == string.Empty)
        {
            errText = errorCode + "";
        }
        ErrorMsgPanel emPanel = uiManager.findPages<ErrorMsgPanel>();
        emPanel.show(PlayManager.instance.getStringValue("err") , errText, PlayManager.instance.getStringValue("ok"));
    }

    public virtual void showErrMsg(string msg)
    {
        ErrorMsgPanel emPanel = uiManager.findPages<ErrorMsgPanel>();
        emPanel.show(PlayManager.instance.getStringValue("err"), msg, PlayManager.instance.getStringValue("ok"));
    }

    public virtual void back()
    {
        // The last entry is this page, so removing it makes the previous entry current. At least
        // two entries are needed, or the indexing throws.
        HistoryInfo remove = pageHistory[pageHistory.Count - 1];
        pageHistory.Remove(remove);
        HistoryInfo currInfo = pageHistory[pageHistory.Count - 1];
        BasePage currPage = uiManager.findPages(currInfo.pageName);

        page.SetActive(false);
        currPage.reShow();
    }

    /// <summary>
    /// Walks the names in order starting from page, as in ("TaskDesPanel","Panel","SweepBtn").
    /// Returns null as soon as a segment is missing, and returns page itself when no keys are
    /// given.
    /// </summary>
    public GameObject findChild(params string[] keys) {
        GameObject parent = page;
        for (int i = 0; i < keys.Length; i++) {
            if (parent == null) {
                return null;
            }
            Transform child = parent.transform.FindChild(keys[i]);
            parent = child == null ? null : child.gameObject;
        }
        return parent;
    }

    public static string textLine(string text) {
        // Replaces each two-character sequence of a backslash followed by n with a real newline.
        return text.Replace(@"\n", "\n");
    }
}

public class HistoryInfo {
    public string pageName;
    public object info;
}
