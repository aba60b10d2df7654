/*
 * Coordinates levels through the static self field and listens to both the pipe and the water. On
 * successful pumping it retags the current level, spawns the next one further along and sends the
 * player walking. When the walk ends, WalkingDone destroys the old level and resets the pipe
 * beside the player. Dry pumping reloads the scene.
 */
using UnityEngine;

public class GameManager : MonoBehaviour, PipeMaker.IPipeListener, WaterEffect.IWaterListener {
    public enum GameState
    {
        READY = 0,
        PAUSHED,
        OVER,
        DONE,
        TUTORIAL,
    }

    public static GameManager self;

    private GameState gameState;
    public GameObject Player;
    public GameObject Pipe;
    public GameObject[] Levels;
    private float lastLevelX;

    void Awake()
    {
        // Set in Awake so that other components can read self in their Start or Update.
        self = this;
    }

	// Use this for initialization
	void Start () 
    {
        Pipe.GetComponent<PipeMaker>().SetPipeListener(this);
        GameObject.FindGameObjectWithTag("Water").GetComponent<WaterEffect>().AddListener(this);
	}
	
	// Update is called once per frame
	void Update () {

	}

    public void PumpingDone()
    {
        Debug.Log("Level Done");
        gameState = GameState.DONE;
        GameObject obj = GameObject.FindGameObjectWithTag("Level");
            obj.tag = "DoneLevel";

        GameObject nextLevel = GameObject.Instantiate<GameObject>(Levels[0]);
        Vector3 nextPos = nextLevel.transform.position;
        // lastLevelX accumulates, so the first spawned level is offset by 9.96 and the second by
        // 19.92. This matches the 9.96 the player walks in WalkTo.
        lastLevelX += 9.96f;
        nextPos.x += lastLevelX;
        nextLevel.transform.position = nextPos;
        nextLevel.GetComponentInChildren<WaterEffect>().AddListener(this);
        gameState = GameState.READY;
        Player.GetComponent<PlayerControl>().WalkTo();
    }

    public void DryPumping()
    {
        Debug.Log("level failed");
        
        Application.LoadLevel(Application.loadedLevel);
    }

    public void PipeStateChange(PipeMaker.PipeState state)
    {
    }

    public void WalkingDone()
    {
        Debug.Log("walking done");
        GameObject doneLevel = GameObject.FindGameObjectWithTag("DoneLevel");
        Destroy(doneLevel);
        Pipe.GetComponent<PipeMaker>().Reset();
        Vector3 pipePos = Player.transform.position;
        // The pipe is placed 1 unit right of the player at a fixed height of 0.2.
        pipePos.x+=1;
        pipePos.y = 0.2f;
        Pipe.transform.position = pipePos;
        gameState = GameState.READY;
    }

    public void SetGameState(GameState state)
    {
        gameState = state;
    }

    public GameState GetGameState()
    {
        return gameState;
    }
}
