/*
 * Base behaviour for one welfare event page hosted by a shared WelfarePage. The host calls PageIn
 * and PageOut; PageIn clears the shared content grid, hides every child of the content view, runs
 * the subclass Init on the first entry only, then starts the title and banner animations,
 * refreshes this page's catalog notice icon and logs a view event. Subclasses supply the title,
 * banner and catalog file names and override the availability, notification and new-event checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public abstract class WelfareSub: MonoBehaviour
{
	public WelfarePage page; //we can get content panel & top loader from here
	public WelfareCatalog catalog; //we can get catalog icon from here
	public bool isDLBanner = false;
	public GameObject banner;

	protected bool init = false;
	protected bool isAvail = true; 
	
	public virtual string EventId { get ; protected set; }
	public virtual string Title {get { return string.Empty; } }
	public virtual string FileBanner { get { return string.Empty; } }
	public virtual string FileCatalog { get { return string.Empty; } }
	
	public virtual bool FileExist() 
	{
		// True only when both the banner and the catalog image exist under the persistent Welfare
		// folder.
		string btpath = Config.PersistentAssetsDirectory + "/menu/Welfare";
		if( File.Exists( btpath + "/Banner/" + FileBanner) 
		&& File.Exists( btpath + "/Catalog/"+ FileCatalog) )
			return true;

		return false; 
	}
	
	public virtual bool IsAvailable() { return isAvail; } //event is available, default TRUE, should override if needed
	
	public virtual IEnumerator PageIn()
	{
		Utility.DestroyChildren(page.contentGrid.transform);
		for(int i=0; i < page.contentView.transform.childCount ; ++i)
			page.contentView.transform.GetChild(i).gameObject.SetActive(false);

		if (!init)
		{
			// Set before Init is awaited, so a second PageIn while Init is still running does not
			// start Init again.
			init = true;
			yield return StartCoroutine(Init());
		}

		// Started without waiting, so the title slide and banner fade run alongside the rest of
		// PageIn.
		StartCoroutine(ChangeTitle());
		StartCoroutine(ChangeBanner());
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["Name"] = Title;
		UpdateNotification();
		GA.View("WelfareDetail_View", dict);
	}
	
	public virtual IEnumerator PageOut()
	{
		yield return null;
	}

	protected virtual IEnumerator Init()
	{
		yield return null;
	}
	
	protected internal virtual IEnumerator CheckAvail()
	{
		yield return null;
	}
	
	IEnumerator ChangeTitle() {
		NavTitleBar title = NavBar.shardedNavBar.navTitleBar;
		yield return StartCoroutine(title.MoveOut());
		title.SetTitle (Title);
		yield return StartCoroutine(title.MoveIn());
	}
	
	IEnumerator ChangeBanner()
	{
		yield return StartCoroutine(Utility.Timer(0.2f, (float t) => {
			page.bannerMask.alpha = t;
		}, true));

		// A downloaded banner name goes to the loader unchanged; a local one is prefixed with the
		// bundled Welfare banner folder.
		if (isDLBanner)
			page.topLoader.LoadTex(FileBanner);
		else
			page.topLoader.LoadTex("/menu/Welfare/Banner/" + FileBanner);

		yield return StartCoroutine(Utility.Timer(0.2f, (float t) => {
			page.bannerMask.alpha = 1 - t;
		}, true));
	}

	public virtual bool HadNewNotification()
	{
		return false;
	}

	public void UpdateNotification()
	{
		bool hadNew = HadNewNotification();
		foreach (WelfareCatalog item in page.catalogButtons)
		{
			if (item != null && item.which == this)
			{
				item.noticeIcon.SetActive(hadNew);
			}
		}
	}

    public virtual bool IsNewEvent()
    {
        return false;
    }
}
