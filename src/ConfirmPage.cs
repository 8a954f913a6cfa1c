/*
 * Shows a confirmation dialog with a message and an OK button, and builds cost strings from
 * extra-requirement JSON.
 */
using UnityEngine;
using UnityEngine.UI;
using com.seltavio.bus.item;
using com.seltavio.kernel;
using com.seltavio.json;
using System.Net.Sockets;

//you sure you wanna so
public class ConfirmPage : BasePage
{
    public Text content;

    public Button okBtn;

    public ItemConfigDao itemConfigDao = UIManager.findConfigDao<ItemConfigDao>();

    public ConfirmPage(GameObject page, UIManager uiManager)
        : base()
    {
        this.page = page;
        this.uiManager = uiManager;
        content = findChild("Panel", "Content").GetComponent<Text>()
            ;
        okBtn = findChild("Panel", "OkBtn").GetComponent<Button>();
    }

    /// <summary>
    /// OK runs the given action when one is passed; otherwise it only hides the page. With an
    /// action, hiding is left to that action. Listeners are cleared first so earlier actions do not
    /// also fire.
    /// </summary>
    public void showConfirm(string str,UnityEngine.Events.UnityAction calls)
    {

        content.text = str;

        okBtn.onClick.RemoveAllListeners();
        if (calls != null)
        {
            okBtn.onClick.AddListener(calls);
        }
        else
        {
            okBtn.onClick.AddListener(() =>
            {
                page.SetActive(false);
            });
        }
        page.transform.SetAsLastSibling();
        page.SetActive(true);
    }

    /// <summary>
    /// Each list entry adds " name count " to the result. JSON that parses to null gives an empty
    /// string.
    /// </summary>
    public string getItemCost(string extraInfo)
    {
        string str = string.Empty;
        NeedExtraListJson extraConfig = Utils.json2object<NeedExtraListJson>(extraInfo);
        if (extraConfig == null)
        {
            return str;
        }
        for (int i = 0; i < extraConfig.list.Count; i++)
        {
            NeedExtraItemJson item = extraConfig.list[i];
            ItemConfig itemConfig = itemConfigDao.findByNo(item.ItemNo);
            str += " " + itemConfig.itemName + " " + item.ItemCount.ToString() + " ";
        }
        return str;

    }

    public override void close()
    {
        page.SetActive(false);
    }
}
