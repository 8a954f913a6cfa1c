/*
 * Builds the left side menu from the page's children and wires the Hero, Team, Bag and Frag
 * buttons to open their pages through uiManager. Each handler looks up its target page, passes it
 * a starting value and then shows it. show(bool) switches between a collapsed state (only openBtn)
 * and an expanded state (panel and closeBtn), and keeps the root active either way.
 */
using com.seltavio.kernel;
using com.seltavio.bus.item;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class LeftMenu : BasePage
{
    public GameObject openBtn;
    public GameObject panel;
    public GameObject closeBtn;

    public Button btnHero;
    public Button btnTeam;
    public Button btnBag;
    public Button btnFrag;
    public Button btnTask;

    public LeftMenu(GameObject page, UIManager uiManager)
    {
        this.page = page;
        this.uiManager = uiManager;
        openBtn = findChild("openBtn");
        panel = findChild("Panel");
        closeBtn = findChild("closeBtn");
        btnHero = findChild("Panel", "Hero").GetComponent<Button>();
        btnTeam = findChild("Panel", "Team").GetComponent<Button>();
        btnBag = findChild("Panel", "Bag").GetComponent<Button>();
        btnFrag = findChild("Panel", "Frag").GetComponent<Button>();
        btnTask = findChild("Panel", "Task").GetComponent<Button>();
        btnTeam.onClick.AddListener(delegate { showTeamInfo(); });
        btnHero.onClick.AddListener(delegate { showHeroInfo(); });
        btnBag.onClick.AddListener(delegate { showBagInfo(); });
        btnFrag.onClick.AddListener(delegate { showFragInfo(); });

    }

    public void showFragInfo()
    {
        FragPage fragPage = uiManager.findPages<FragPage>();
        fragPage.setBagPage(-1);
        fragPage.show();
    }

    public void showTeamInfo()
    {
       
        TeamPage teamPage = uiManager.findPages<TeamPage>();
        teamPage.setTeamInfo();
        teamPage.show();
    }

    public void showBagInfo()
    {
        BagPage bagPage = uiManager.findPages<BagPage>();
        bagPage.setBagPage(-1);
        bagPage.show();
    }

    public void showHeroInfo()
    {
        HeroPage heroPage = uiManager.findPages<HeroPage>();
        heroPage.setHeroPage(0);
        heroPage.show();
    }
    
    
    
    /// <summary>
    /// Both branches activate the root. true hides openBtn and shows panel and closeBtn, and false
    /// reverses those three. MainScrollPage.reShow calls this with the leftMenu flag saved in its
    /// history entry.
    /// </summary>
    public void show(bool open)
    {
        if (open)
        {
            page.SetActive(true);
            openBtn.SetActive(false);
            panel.SetActive(true);
            closeBtn.SetActive(true);
        }
        else
        {
            page.SetActive(true);
            openBtn.SetActive(true);
            panel.SetActive(false);
            closeBtn.SetActive(false);
        }
    }
    
    /// <summary>
    /// Activates only the root, so openBtn, panel and closeBtn keep whatever state they already
    /// had. MainScrollPage.show uses this overload.
    /// </summary>
    public override void show()
    {
        page.SetActive(true);
       
       
    }

    public override void close()
    {
        page.SetActive(false);
    }
}
