/*
 * Drives the menu UI. Buttons send command strings to ButtonPressed, which stores the command in
 * lastCmd, sets GM's menu state and starts an Animation clip on this object. MenuHided and
 * GameOverHided take no argument, so they read lastCmd to decide what follows a hide clip:
 * deactivating a panel, changing GM's game state or chaining the next clip. Mute comes from DB and
 * is applied to AudioSource 0, the looping music. AudioSources 1 and 2 play the click and gift
 * sounds. ShowGiftBox, ShowGift and GiftBoxHided run the gift reveal and its cleanup.
 */
using UnityEngine;
using System.Collections;

public class MenuControl : MonoBehaviour {

	/// <summary>
	/// Static handle assigned in Awake; if more than one MenuControl wakes, the later one wins.
	/// </summary>
	public static MenuControl self;
	public GameObject[] Players;
	public GameObject MuteImage;
	public GameObject MainMenuPanel;
	public GameObject TutPanel;
	public GameObject GameOverPanel;
	public GameObject StorePanel;
	public GameObject AboutPanel;
	public GameObject TankPanel;
	public GameObject GiftPanel;
	public GameObject GiftButton;
	public GameObject GiftTitle;
	public GameObject GiftImage;
	public GameObject GiftText;
	public ParticleSystem GiftParticle;

	/// <summary>
	/// Starts empty, so MenuHided and GameOverHided match no branch before the first button press.
	/// </summary>
	string lastCmd = string.Empty;

	void Awake()
	{
		MenuControl.self = this;
	}

	void Start () {
		// The icon and the music both follow the same DB flag, so they agree from the first frame.
		UpdateMuteIcon ();
		UpdateMute ();
	}

	public void ButtonPressed(string cmd)
	{
        // Needs at least two AudioSource components on this object; index 1 is the click sound.
        if (!DB.IsMuted())
            GetComponents<AudioSource>()[1].Play();
        lastCmd = cmd;

		Debug.Log ("Command Button = " + cmd);
        // Every comparison lowercases cmd, so "Play" and "PLAY" behave like "play". These ad calls
        // run before the else-if chain below, which handles the same command again.
        if(cmd.ToLower().Equals("play"))
        {
            GetComponent<Animation>().Play("hide_menu");
            AdController.Instance.RequestBanner();
        }
        if (cmd.ToLower().Equals("replay"))
            AdController.Instance.RequestRewardBasedVideo();
        if (cmd.ToLower().Equals("menu"))
            AdController.Instance.DestroyBanner();
        if (cmd.ToLower().Equals ("option"))
		{
			// FindGameObjectWithTag returns the first active object with that tag.
			GameObject op = GameObject.FindGameObjectWithTag("OptionPanel");
			// The option panel opens while it is rotated to 180 degrees and closes otherwise;
			// Approximately allows for float error in the angle.
			if(Mathf.Approximately(op.GetComponent<RectTransform>().eulerAngles.z, 180))
			{
				op.GetComponent<Animation>().Play("show_option");
				
			}
			else
			{
				op.GetComponent<Animation>().Play("hide_option");
			}
		}
		else if (cmd.ToLower ().Equals ("mute")) 
		{
			if (DB.IsMuted())
				DB.SetMuted(false);
			else
				DB.SetMuted(true);

			UpdateMuteIcon();
			UpdateMute();
		}
		else if (cmd.ToLower().Equals("play"))
		{
			GetComponent<Animation>().Play("hide_menu");
		}
		else if (cmd.ToLower().Equals("tut"))
		{
			GM.self.menuState = GM.MenuState.TUTORIALS;
			GetComponent<Animation>().Play("hide_menu");
		}
		else if (cmd.ToLower().Equals("gotit"))
		{
			GM.self.menuState = GM.MenuState.MENU;
			GetComponent<Animation>().Play("hide_tuts");
		}
		else if (cmd.ToLower().Equals("replay"))
		{
			GetComponent<Animation>().Play("hide_gameover");
		}
		else if (cmd.ToLower().Equals("menu"))
		{
			GM.self.menuState = GM.MenuState.MENU;
			GetComponent<Animation>().Play("hide_gameover");
		}
		else if (cmd.ToLower().Equals("store"))
		{
			GM.self.menuState = GM.MenuState.STORE;
			GetComponent<Animation>().Play("hide_menu");
		}
		else if (cmd.ToLower().Equals("store_back"))
		{
			GM.self.menuState = GM.MenuState.MENU;
			GetComponent<Animation>().Play("hide_store");
		}
		else if (cmd.ToLower().Equals("use"))
		{
			// When Select returns true, the store is left by re-entering ButtonPressed. That plays
			// the click again and overwrites lastCmd with "store_back", so the following MenuHided
			// takes the store_back branch.
			if(GetComponentInChildren<Scroller>().Select())
			{
				ButtonPressed("store_back");
			}
		}
		else if (cmd.ToLower().Equals("gift"))
		{
			// Hides the closed box's button and title before the reveal, so only the particles and
			// the prize remain visible.
			GiftButton.SetActive(false);
			GiftTitle.SetActive(false);
			GiftParticle.Play();
             if (!DB.IsMuted()) GetComponents<AudioSource>()[2].Play();
            ShowGift();
		}
		else if (cmd.ToLower().Equals("about"))
		{
			GM.self.menuState = GM.MenuState.ABOUT;
			GetComponent<Animation>().Play("show_about");
		}
		else if (cmd.ToLower().Equals("hideabout"))
		{
			GM.self.menuState = GM.MenuState.MENU;
			GetComponent<Animation>().Play("hide_about");
		}
		else if (cmd.ToLower().Equals("hiderateus"))
		{
			GM.self.menuState = GM.MenuState.MENU;
			GetComponent<Animation>().Play("hide_rate");
		}
		else if (cmd.ToLower().Equals("hideshareus"))
		{
			GM.self.menuState = GM.MenuState.MENU;
			GetComponent<Animation>().Play("hide_share");
		}
		else if (cmd.ToLower().Equals("score"))
		{
			GetComponent<Animation>().Play("show_leader");
		}
		else if (cmd.ToLower().Equals("hideleader"))
		{
			GM.self.menuState = GM.MenuState.MENU;
			GetComponent<Animation>().Play("hide_leader");
		}
		else if (cmd.ToLower().Equals("likeus"))
		{
			Like();
		}
		else if(cmd.ToLower().Equals("rateus"))
		{
			Rate();
		}
		else if(cmd.ToLower().Equals("shareus"))
		{
			Share();
		}
	}

	public void MenuHided()
	{
		// Runs after a hide clip. lastCmd alone decides whether the game starts, the tutorial
		// opens, the store opens or the menu returns.
		if (lastCmd.ToLower ().Equals ("play")) 
		{
			MainMenuPanel.SetActive(false);
			GetComponent<Animation> ().Play ("hide_black");
			GM.self.ChangeState (GM.GameState.GAME);
		}
		else if (lastCmd.ToLower ().Equals ("tut")) 
		{
			MainMenuPanel.SetActive(false);
			GetComponent<Animation>().Play("show_tuts");
			GM.self.ChangeState(GM.GameState.TUTORIAL);
			// The tutorial starts from a fresh game state, the same reset used before replay and
			// menu.
			GM.self.ResetToGame();
		}
		else if(lastCmd.ToLower().Equals("store"))
		{
			GetComponent<Animation>().Play("show_store");
		}
		else if(lastCmd.ToLower().Equals("store_back"))
		{
			StorePanel.SetActive(false);
			GM.self.ResetToGame();
			GM.self.ChangeState(GM.GameState.MENU);
			GetComponent<Animation>().Play("show_menu");
		}
	}

	public void MenuShown()
	{
		GM.self.menuState = GM.MenuState.MENU;
	}

	public void TutsHided()
	{
		GM.self.ResetToGame();
		GM.self.ChangeState(GM.GameState.MENU);
		GetComponent<Animation>().Play("show_menu");
	}

	public void TutsShown()
	{
	}

	public void GameOverHided()
	{
		// Both branches reset GM before changing state; they differ only in the target state and
		// in the clip played next.
		if (lastCmd.ToLower ().Equals ("replay")) 
		{
			GameOverPanel.SetActive(false);
			GM.self.ResetToGame();
			GM.self.ChangeState(GM.GameState.GAME);
			GetComponent<Animation> ().Play ("hide_black");
		}
		else if(lastCmd.ToLower().Equals("menu"))
		{
			GameOverPanel.SetActive(false);
			GM.self.ResetToGame();
			GM.self.ChangeState(GM.GameState.MENU);
			GetComponent<Animation>().Play("show_menu");
		}
	}

	public void GameOverShown()
	{
	}

	public void ShowGameOver()
	{
		GM.self.menuState = GM.MenuState.GAMEOVER;
		GetComponent<Animation> ().Play ("show_gameover");
        // Requests the reward video together with the game-over panel; it was loaded by the
        // earlier "replay" command.
        AdController.Instance.ShowRewardBasedVideo();
	}

	public void ShowRateDialog()
	{
		GM.self.menuState = GM.MenuState.RATEUS;
		GetComponent<Animation>().Play("show_rate");
	}

	public void ShowShareDialog()
	{
		GM.self.menuState = GM.MenuState.SHAREUS;
		GetComponent<Animation>().Play("show_share");
	}

	public void BlackShown()
	{}

	public void BlackHided()
	{}

	public void ShowGiftBox ()
	{
		// Hides the image and the text, so the box opens blank until ShowGift fills one of them.
		GiftImage.SetActive (false);
		GiftText.SetActive (false);
		
		GetComponent<Animation>().Play("show_gift");
	}

	private void ShowGift()
	{
		// Item IDs 0 to 4 are candidates; only those DB still reports as locked can be given.
		int[] shopItems = { 0, 1, 2, 3, 4 };
		System.Collections.ArrayList locked = new System.Collections.ArrayList();
		
		for (int i=0; i<shopItems.Length; i++) {
			if(DB.IsLocked(shopItems[i]))
			{
				locked.Add(shopItems[i]);
			}
		}
		// Random.Range(0,20) yields 0 to 19, so values 15 to 19 give a character 5 times in 20
		// (25%). A tank target of 100 or less forces the character path. With nothing locked,
		// drops are always given.
		if((Random.Range(0,20) > 14 || DB.GetTankTarget() <= 100) && locked.Count > 0)
		{
			// Picks a position in locked, then replaces it with the stored ID. For example, if
			// locked = [1,3] and Range(0,2) returns 1, then l becomes 3, so item 3 is unlocked and
			// Players[3] is shown. Players needs at least five entries.
			int l = Random.Range(0, locked.Count);
			l = (int)locked[l];
			DB.Unlock(l);
			GiftText.GetComponent<UnityEngine.UI.Text>().text = "char = " + shopItems[l];
			GameObject g = Instantiate(Players[l]);
			
			g.transform.SetParent(GiftImage.transform);
			// A scale of 100 and an offset of -100 fit the world-space model inside the UI image.
			g.transform.localScale = new Vector3(100, 100, 100);
			g.transform.localPosition = new Vector3(0, -100, 0);
			
			GetComponent<Animation>().Play("show_giftimage");
		}
		else
		{
			// The integer Range excludes its upper bound, so the reward is 10 to 49 drops.
			int reward = Random.Range(10, 50);

			DB.AddCurrentTankLevel(reward);
			GiftText.GetComponent<UnityEngine.UI.Text>().text = string.Empty + reward + " Drops";
			GetComponent<Animation>().Play("show_gifttext");
			
		}
	
	}

	public void GiftBoxHided()
	{
		// Destroy is deferred until the end of the frame, so childCount stays fixed while this
		// loop runs and every child gets removed.
		for(int i = 0; i < GiftImage.transform.childCount; i++)
		{
			Destroy(GiftImage.transform.GetChild(i).gameObject);
		}
		GiftPanel.SetActive(false);
		// Closing the gift always returns to the game state.
		GM.self.ChangeState(GM.GameState.GAME);
	}

	public void UpdateMuteIcon ()
	{
		if (DB.IsMuted())
			MuteImage.SetActive (true);
		else
			MuteImage.SetActive (false);
	}
	
	void UpdateMute()
	{
		// AudioSource 0 is the music track; it is stopped or restarted with looping on.
		if(DB.IsMuted())
			GetComponents<AudioSource>()[0].Stop();
		else
		{
			AudioSource sc = GetComponents<AudioSource>()[0];
			sc.Play();
			sc.loop = true;
		}
	}

	public void SetPitch(float pitch)
	{
		// Only the music source is affected; the click and gift sounds keep their pitch.
		GetComponents<AudioSource>()[0].pitch = pitch;
	}

	public void Share()
	{
		// Records the share in DB before the share intent opens.
		DB.SetShareable(1);
		ShareGame.shareText();
	}
	
	public void Like()
	{
		Application.OpenURL("https://www.facebook.com/galvovia");
	}
	
	public void Rate()
	{
		// Records the rating in DB before the store page opens.
		DB.SetRatable(1);
		Application.OpenURL("http://play.google.com/store/apps/details?id=com.galvovia.waterhunt");
	}
}
