/*
 * Page wrapper that only activates or hides its GameObject, without changing sibling order.
 */
using UnityEngine;

public class CenterMenu : BasePage
{


    public CenterMenu(GameObject page, UIManager uiManager)
        : base()
    {
        this.page = page;
        this.uiManager = uiManager;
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
