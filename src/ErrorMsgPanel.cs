/*
 * Error dialog. Its three-argument show fills the title, message and button label, moves the page
 * in front of its siblings, and then activates it through the parameterless show.
 */
using UnityEngine;
using UnityEngine.UI;

//show some error message
public class ErrorMsgPanel : BasePage
{
   
    public Text titleText;

    public Text errText;

    public Text confirmText;

    public ErrorMsgPanel(GameObject page, UIManager uiManager)
        : base()
    {
        this.page = page;
        this.uiManager = uiManager;

        this.titleText = findChild("ErrMsgBox", "TitleText").GetComponent<Text>();

        this.errText = findChild("ErrMsgBox", "MsgText").GetComponent<Text>();

        // The button label is the confirText child of the Button under ErrMsgBox.
        this.confirmText = findChild("ErrMsgBox", "Button", "confirText").GetComponent<Text>();
    }


    public void show(string title, string err, string confirm)
    {
        this.titleText.text = title;
        this.errText.text = err;
        this.confirmText.text = confirm;
        this.page.transform.SetAsLastSibling();
        this.show();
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
