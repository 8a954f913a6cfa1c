/*
 * Mask page. show(string) sets its message and brings it in front of sibling pages, while the
 * parameterless show and close only toggle it.
 */
using UnityEngine;
using UnityEngine.UI;


//send message to serve will show this mask to block operation
public class ConnectMask : BasePage
{

    public Text text;

    public ConnectMask(GameObject page, UIManager uiManager)
        : base()
    {
        this.page = page;
        this.uiManager = uiManager;

        this.text = findChild("Text").GetComponent<Text>();
    }

    public void show(string str)
    {
        this.text.text = str;
        this.page.transform.SetAsLastSibling();
        this.page.SetActive(true);
    }

    public override void show()
    {
        page.SetActive(true);
    }


    public override void close()
    {
        page.SetActive(false);
    }
}
