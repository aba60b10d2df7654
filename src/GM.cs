/*
 * Runs one endless round of digging and drinking. It spawns the scene, the player, a pipe and a
 * chain of digs 12.8 units apart, then reacts to callbacks from Player, PipeMaker and Water to
 * move play forward. A pipe state change sets the player's state and animation. A pumped dig
 * shifts the Dig and DigNext tags one step right and walks the player on, while a dry pump ends
 * the game. Drops drunk during GAME fill a tank counter kept in DB, which FixedUpdate shows and
 * turns into a gift once it reaches its target.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers itself as the listener of each Player, PipeMaker and active Water it creates, so all
/// game progress arrives through the three callback interfaces.
/// </summary>
public class GM : MonoBehaviour, Player.IPlayerListener, PipeMaker.IPipeListener, Water.IWaterListener
{

	public GameObject[] Players;
	public GameObject[] Digs;
	public GameObject[] Scenes;

	public GameObject SceneLayer;
	public GameObject DigLayer;
	public GameObject Pipe;
	public GameObject DropBoard;

	public GameObject MyCanvas;
	public Text GiftStatusText;
	public Text TankPerText;
	public Text LevelText;

	public enum GameState
	{
		MENU,
		TUTORIAL,
		GAME,
		GAMEOVER
	}

	private GameObject player;
	private GameObject pipe;
	private GameObject dig;
	private GameObject CurrentDropBoard;
	private GameObject DropText;
	private GameObject WaterTank;

	private GameObject Game = null;

	/// <summary>
	/// Set in Awake so other scripts can reach the single running instance.
	/// </summary>
	public static GM self = null;
	public GameState gameState;
	public enum MenuState
	{
		TUTORIALS,
		STORE,
		GAMEOVER,
		MENU,
		ABOUT,
		RATEUS,
		SHAREUS
	}
	public MenuState menuState = MenuState.MENU;
	/// <summary>
	/// Starts at 1 so the menu check in Update fires once about a second after launch; it is then
	/// set to 0, which blocks any repeat.
	/// </summary>
	private float startTime = 1;

	/// <summary>
	/// X of the current dig; it grows by 12.80 per pumped dig and anchors pipe, board, player
	/// target and cleanup positions.
	/// </summary>
	private float lastDigX = 0;
	private int lastDigIndex = 0;
	/// <summary>
	/// Drop count last reported by Water, used to work out how many drops were drunk since the
	/// previous report.
	/// </summary>
	private int lastDropCount = 0;
	private int level = 0;

    /// <summary>
    /// Time of the last Escape press in the main menu, used to detect a double press.
    /// </summary>
    float lastTime = 0;

	/// <summary>
	/// Static access and DB setup happen in Awake so they are ready before any Start runs;
	/// character 0 is unlocked so the player always has one to pick.
	/// </summary>
	private void Awake()
	{
		self = this;

	    DB.AppStarts ();
	    DB.SetChars(Players.Length);
	    //quick unlock first char
	    DB.Unlock(0);
	}


	void Start()
	{
		Game = GameObject.FindGameObjectWithTag("Game");

		pipe = Instantiate(Pipe);
		pipe.transform.SetParent(Game.transform);

		//generate drop board
		CurrentDropBoard = Instantiate(DropBoard);
		CurrentDropBoard.transform.SetParent(Game.transform);
		// The board's TextMesh sits two levels down, at child 0 of child 0.
		DropText = CurrentDropBoard.transform.GetChild(0).GetChild(0).gameObject;

		//tank water level
		WaterTank = GameObject.FindGameObjectWithTag("WaterTank");

		//load background
		GameObject s = Instantiate(Scenes[Random.Range(0, Scenes.Length)]);
		s.transform.SetParent(Game.transform);

		//load player
		player = Instantiate(GetPlayer());
		player.transform.SetParent(Game.transform);

		//load dig
		dig = Instantiate(GetNextDig());
		// The first dig uses a fixed height instead of GetNextDigPos, so the opening dig never
		// gets a random depth.
		dig.transform.position = new Vector3(lastDigX, -0.8f, 0);
		dig.transform.SetParent(DigLayer.transform);

		player.GetComponent<Player>().SetPlayerListener(this);
		pipe.GetComponent<PipeMaker>().SetPipeListener(this);
		dig.GetComponentInChildren<Water>().SetWaterListener(this);

		// The next dig is built ahead with its Water disabled and tagged DigNext, so WaterPumped
		// can find and activate it later.
		GameObject ndig = Instantiate(GetNextDig());
		ndig.GetComponentInChildren<Water>().enabled = false;
		ndig.tag = "DigNext";
		ndig.transform.position = GetNextDigPos() + Vector3.right * 12.80f;
		ndig.transform.SetParent(DigLayer.transform);

		// lastDropCount is still 0 here, so the difference is not positive and the starting drops
		// are not added to the tank.
		DropCountChanged(dig.GetComponentInChildren<Water>().GetWaterDrops());
	}

	void FixedUpdate()
	{
		// In the menu the label shows the best dig count from DB, otherwise the current level.
		if (gameState == GameState.MENU) LevelText.text = DB.GetBestDigs().ToString();
		else LevelText.text = level.ToString();

		//update tank level
		int maxVal = DB.GetTankTarget();

		GiftStatusText.text = "Next Gift\n" + DB.GetCurrentTankLevel() + "/" + maxVal;

		// The tank fill is scaled to 145 units with integer maths. For example, 60 of 100 gives 87
		// units and 87*100/145 = 60%, while 200 of 100 gives 290, which is clamped to 145 and
		// shows 100%.
		maxVal = (DB.GetCurrentTankLevel() * 145) / maxVal;
		maxVal = maxVal > 145 ? 145 : maxVal;
		TankPerText.text = "" + (maxVal * 100) / 145 + "%";

		Vector3 r = WaterTank.GetComponent<RectTransform>().localScale;
		r.y = maxVal;
		WaterTank.GetComponent<RectTransform>().localScale = r;
		
		maxVal = DB.GetTankTarget();
		// A gift is granted only while the player is walking. The target is subtracted and then
		// raised by 50, so 130 of 100 leaves 30 of 150.
		if (DB.GetCurrentTankLevel() >= maxVal && player.GetComponent<Player>().GetPlayerState() == Player.PlayerState.WALKING)
		{
			DB.SetCurrentTankLevel(DB.GetCurrentTankLevel() - maxVal);
			DB.SetTankTarget(maxVal + 50);
			MenuControl.self.ShowGiftBox();
			ChangeState(GameState.MENU);
		}
	}

	void Update()
	{

		if (gameState == GameState.MENU || gameState == GameState.TUTORIAL || gameState == GameState.GAMEOVER)
		{
			// Escape works as a back button in every non-game state, mapped to the matching
			// MenuControl button for each menu screen.
			if (Input.GetKeyUp(KeyCode.Escape))
			{

				if (menuState == MenuState.MENU)
				{
					// Two Escape presses within 0.6 seconds on the main menu quit the app, and a
					// single press only records the time.
					if (Time.time - lastTime < 0.6f)
					{
						Application.Quit();
						Debug.Break();
					}

					lastTime = Time.time;
				}
				else if (menuState == MenuState.TUTORIALS) MenuControl.self.ButtonPressed("gotit");
				else if (menuState == MenuState.ABOUT) MenuControl.self.ButtonPressed("hideabout");
				else if (menuState == MenuState.STORE) MenuControl.self.ButtonPressed("store_back");
				else if (menuState == MenuState.GAMEOVER) MenuControl.self.ButtonPressed("menu");
				else if (menuState == MenuState.RATEUS) MenuControl.self.ButtonPressed("hiderateus");
				else if (menuState == MenuState.SHAREUS) MenuControl.self.ButtonPressed("hideshareus");
			}
		}

		if (gameState == GameState.MENU)
		{
			if (Time.time - startTime >= 1.0f)
			{
				if (startTime != 0)
				{
					startTime = 0;
					// Rate and share dialogs are offered at most once per launch. Their DB flags
					// are cleared after showing.
					if (DB.CanRate())
					{
						MenuControl.self.ShowRateDialog();
						DB.SetRate(0);
					}

					if (DB.CanShare())
					{
						MenuControl.self.ShowShareDialog();
						DB.SetShare(0);
					}
				}
			}
		}
	}

	public void PlayerStateChange(Player.PlayerState state)
	{
		// Player tells its listener only when a walk ends, with IDLE: the next pipe is made on arrival.
		if (state == Player.PlayerState.IDLE)
		{
			//instantiate another pipe
			pipe.GetComponent<PipeMaker>().enabled = false;
			// The finished pipe keeps its object but is retagged OldPipe and disabled, so the next
			// tag-based cleanup can remove it. A fresh pipe then becomes the one whose states
			// drive the player.
			pipe.tag = "OldPipe";
			pipe = Instantiate(Pipe);
			pipe.GetComponent<PipeMaker>().SetPipeListener(this);

			//clear old object
			GameObject[] digs = GameObject.FindGameObjectsWithTag("DigOld");
			for (int y = 0; y < digs.Length; y++)
			{
				// Digs are 12.80 apart, so with lastDigX 38.4 a dig at 25.6 stays and one at 12.8
				// is destroyed. The dig just behind stays in view.
				if (digs[y].transform.position.x <= lastDigX - 13.0f)
				{
					Destroy(digs[y]);
				}
			}

			digs = GameObject.FindGameObjectsWithTag("DropBoard");
			for (int y = 0; y < digs.Length; y++)
			{
				// Boards and old pipes use a wider margin of 20 units before they are destroyed.
				if (digs[y].transform.position.x <= lastDigX - 20.0f)
				{
					Destroy(digs[y]);
				}
			}

			digs = GameObject.FindGameObjectsWithTag("OldPipe");
			for (int y = 0; y < digs.Length; y++)
			{
				if (digs[y].transform.position.x <= lastDigX - 20.0f)
				{
					Destroy(digs[y]);
				}
			}
		}
	}

	public void PipeStateChange(PipeMaker.PipeState state)
	{
		// Each pipe state sets the player's matching state and animation; audio source 1 plays
		// only while building and is stopped by both later states.
		if (state == PipeMaker.PipeState.BUILDING)
		{
			player.GetComponent<Player>().SetPlayerState(Player.PlayerState.BUILDING);
			player.GetComponent<Player>().SetPlayerAnimation(Player.AnimationState.PIPE_BUILDING);

			// The pipe is moved onto the current dig's x when building starts.
			pipe.transform.position = new Vector3(lastDigX, 0.5f, 0);

			if (!DB.IsMuted())
			{
				AudioSource a = GetAudioSource(1);
				// The isPlaying check stops repeated BUILDING reports from restarting the sound.
				if (!a.isPlaying) a.Play();
			}
		}

		if (state == PipeMaker.PipeState.DRILLING)
		{
			player.GetComponent<Player>().SetPlayerState(Player.PlayerState.DRILLING);
			player.GetComponent<Player>().SetPlayerAnimation(Player.AnimationState.DRILLING);

			GetAudioSource(1).Stop();
		}

		if (state == PipeMaker.PipeState.DRILLED)
		{
			player.GetComponent<Player>().SetPlayerState(Player.PlayerState.DRINKING);
			player.GetComponent<Player>().SetPlayerAnimation(Player.AnimationState.MOUTH_OPENING);

			GetAudioSource(1).Stop();
		}
	}

	/// <summary>
	/// The order of steps matters: the current dig is demoted to DigOld before DigNext is looked up
	/// by tag, and lastDigX is advanced before the new next dig is placed 12.80 beyond it.
	/// </summary>
	public void WaterPumped()
	{
		dig.tag = "DigOld";
		dig.GetComponentInChildren<Water>().enabled = false;

		dig = GameObject.FindGameObjectWithTag("DigNext");
		dig.tag = "Dig";
		dig.GetComponentInChildren<Water>().enabled = true;
		dig.GetComponentInChildren<Water>().SetWaterListener(this);

		lastDigX += 12.80f;

		GameObject ndig = Instantiate(GetNextDig());
		ndig.GetComponentInChildren<Water>().enabled = false;
		ndig.tag = "DigNext";
		ndig.transform.position = GetNextDigPos() + Vector3.right * 12.80f;
		ndig.transform.SetParent(DigLayer.transform);

		// The player walks to 0.85 units left of the new dig's x.
		player.GetComponent<Player>().SetNextPosX(lastDigX - 0.85f);
		player.GetComponent<Player>().SetPlayerState(Player.PlayerState.WALKING);
		player.GetComponent<Player>().SetPlayerAnimation(Player.AnimationState.MOUTH_CLOSING);

		// Resetting the count means the new dig's first drop report is not counted as drinking.
		lastDropCount = 0;
		level += 1;

		// Level always rises, but DB records the dig count only in GAME, so tutorial digs are not
		// saved.
		if (gameState == GameState.GAME) DB.AddDigs(level);

		MyCanvas.GetComponent<Animation>().Play("zoom");
	}

	public void WaterDryPumped()
	{
		// The null check skips the game-over switch when no player exists.
		if (player != null)
		{
			player.GetComponent<Player>().SetPlayerState(Player.PlayerState.SAD);
			player.GetComponent<Player>().SetPlayerAnimation(Player.AnimationState.GAME_OVER);
			ChangeState(GameState.GAMEOVER);
		}
	}

	public void DropCountChanged(int drop)
	{
		// Only falls in the count count as drinking. For example, 10 to 7 adds 3 to the tank in
		// GAME, while a rise gives a negative value and is ignored.
		int drank = lastDropCount - drop;
		if (drank > 0 && gameState == GameState.GAME) DB.AddCurrentTankLevel(drank);

		lastDropCount = drop;
		DropText.GetComponent<TextMesh>().text = drop.ToString();
	}

	/// <summary>
	/// Music pitch drops to 0.8 on game over and returns to 1 for every other state.
	/// </summary>
	public void ChangeState(GameState state)
	{
		gameState = state;
		if (gameState == GameState.GAMEOVER)
		{
			MenuControl.self.ShowGameOver();
			MenuControl.self.SetPitch(0.8f);
		}
		else
		{
			MenuControl.self.SetPitch(1);
		}
	}

	/// <summary>
	/// Destroys every object carrying one of the game's tags and rebuilds the round at x 0. Because
	/// lastDigX is 0 first, every new position starts from the origin.
	/// </summary>
	public void ResetToGame()
	{
		lastDigX = 0;
		lastDigIndex = 0;
		level = 0;

		AudioSource[] s = GetComponents<AudioSource>();
		foreach (AudioSource a in s)
		{
			a.Stop();
		}

		GameObject[] scene = GameObject.FindGameObjectsWithTag("Scene");
		foreach (GameObject t in scene)
		{
			Destroy(t);
		}

		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		foreach (GameObject t in players)
		{
			Destroy(t);
		}

		GameObject[] digs = GameObject.FindGameObjectsWithTag("Dig");
		foreach (GameObject t in digs)
		{
			Destroy(t);
		}

		GameObject[] digOld = GameObject.FindGameObjectsWithTag("DigOld");
		foreach (GameObject t in digOld)
		{
			Destroy(t);
		}

		GameObject[] digNext = GameObject.FindGameObjectsWithTag("DigNext");
		foreach (GameObject t in digNext)
		{
			Destroy(t);
		}

		GameObject[] pipes = GameObject.FindGameObjectsWithTag("Pipe");
		foreach (GameObject t in pipes)
		{
			Destroy(t);
		}

		pipes = GameObject.FindGameObjectsWithTag("OldPipe");
		foreach (GameObject t in pipes)
		{
			Destroy(t);
		}

		GameObject[] board = GameObject.FindGameObjectsWithTag("DropBoard");
		foreach (GameObject t in board)
		{
			Destroy(t); 
		}

		GameObject s2 = Instantiate(Scenes[Random.Range(0, Scenes.Length)]);
		// The new scene goes under SceneLayer, not under Game.
		s2.transform.SetParent(SceneLayer.transform);

		//load player
		player = Instantiate(GetPlayer());
		this.pipe = Instantiate(Pipe);
		player.transform.SetParent(Game.transform);
		this.pipe.transform.SetParent(Game.transform);

		dig = Instantiate(GetNextDig());
		dig.transform.position = GetNextDigPos();
		dig.transform.SetParent(DigLayer.transform);

		player.GetComponent<Player>().SetPlayerListener(this);
		this.pipe.GetComponent<PipeMaker>().SetPipeListener(this);
		dig.GetComponentInChildren<Water>().SetWaterListener(this);

		GameObject ndig = Instantiate(GetNextDig());
		ndig.GetComponentInChildren<Water>().enabled = false;
		ndig.tag = "DigNext";
		ndig.transform.position = GetNextDigPos() + Vector3.right * 12.80f;
		ndig.transform.SetParent(DigLayer.transform);

		//generate drop board
		CurrentDropBoard = Instantiate(DropBoard);
		CurrentDropBoard.transform.SetParent(Game.transform);
		// -4.53 matches the offset ShowDropBoard uses from lastDigX, taken here with lastDigX at
		// 0.
		CurrentDropBoard.transform.position = new Vector3(-4.53f, -1.74f, 0);
		CurrentDropBoard.GetComponent<Animator>().Play("show_dropboard", 0, 0);
		DropText = CurrentDropBoard.transform.GetChild(0).GetChild(0).gameObject;
		// Zeroing the count first keeps the new dig's starting drops out of the tank.
		lastDropCount = 0;
		DropCountChanged(dig.GetComponentInChildren<Water>().GetWaterDrops());

		// Only the camera's x is reset, so it returns to the first dig while keeping its height
		// and depth.
		Vector3 c = Camera.main.transform.position;
		c.x = 0;
		Camera.main.transform.position = c;

	}

	public GameObject GetPlayer()
	{
		int playerIndex = DB.GetSelectedChar();
		// A selected index equal to Players.Length means a random pick among the unlocked
		// characters from DB. When none are listed, the first character is used.
		if (playerIndex == Players.Length)
		{
			int[] chars = DB.CharsIndex();
			if (chars.Length == 0)
			{
				return Players[0];
			}
			else
			{
				foreach (int a in chars)
				{
					Debug.Log("unlocked chars = " + a);
				}

				return Players[chars[Random.Range(0, chars.Length)]];
			}
		}
		else
		{
			return Players[playerIndex];
		}
	}

	public void ShowDropBoard()
	{
		CurrentDropBoard = Instantiate(DropBoard);
		CurrentDropBoard.transform.SetParent(Game.transform);
		// The board is placed 4.53 units left of the current dig and replaces the reference used
		// for the drop text.
		CurrentDropBoard.transform.position = new Vector3(lastDigX - 4.53f, -1.74f, 0);
		CurrentDropBoard.GetComponent<Animator>().Play("show_dropboard", 0, 0);
		DropText = CurrentDropBoard.transform.GetChild(0).GetChild(0).gameObject;
		DropCountChanged(dig.GetComponentInChildren<Water>().GetWaterDrops());
	}

	Vector3 GetNextDigPos()
	{
		// In the tutorial every dig sits at height -0.8. Otherwise its height is random between
		// -3.2 and 0.
		if (gameState == GameState.TUTORIAL)
		{
			return new Vector3(lastDigX, -0.8f, 0);
		}
		else
		{
			return new Vector3(lastDigX, Random.Range(-3.2f, 0), 0);
		}
	}

	GameObject GetNextDig()
	{
		// The tutorial always uses the fourth dig prefab and leaves lastDigIndex unchanged.
		if (gameState == GameState.TUTORIAL)
		{
			return Digs[3];
		}
		else
		{
			lastDigIndex = GetNextDigIndex();
			return Digs[lastDigIndex];
		}
	}

	int GetNextDigIndex()
	{
		// Draws again until the index differs from the last one, so two digs in a row never share
		// a prefab.
		int index = Random.Range(0, Digs.Length);
		if (index == lastDigIndex)
		{
			return GetNextDigIndex();
		}
		else
		{
			return index;
		}
	}

	public GameState GetGameState()
	{
		return gameState;
	}

	public AudioSource GetAudioSource(int index)
	{
		// Indexes the AudioSource components on this object in the order GetComponents returns
		// them. Index 1 is the pipe-building sound.
		return GetComponents<AudioSource>()[index];
	}
}
