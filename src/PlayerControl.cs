/*
 * Walks the player between levels and moves the camera, acting only while the game state is READY.
 * WalkTo sets a target 9.96 units to the right. Update steps toward that target and, on arrival,
 * snaps to it, goes idle and calls GameManager.WalkingDone.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour {

    public enum PlayerState
    {
        IDLE = 0,
        WALKING,
        BUILDING,
        DRINKING,
        SAD,
    }
    private PlayerState playerState;
    private float newPosX;
    private float WalkSpeed = 2.5f;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (GameManager.self.GetGameState() != GameManager.GameState.READY)
            return;
        if (playerState == PlayerState.IDLE)
        {
            GetComponent<Animator>().Play("player_idle");
            // While idle, the camera eases toward a point 1.1 right of the player at height 2.3
            // and depth -10.
            Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, new Vector3(transform.position.x + 1.1f, 2.3f, -10), WalkSpeed * Time.deltaTime);
        }
        if (playerState == PlayerState.WALKING)
        {
            
            // Stops within 0.1 of the target because steps of WalkSpeed*deltaTime rarely land on
            // it exactly.
            if (newPosX - transform.position.x > 0.1f)
            {
                transform.position += Vector3.right * WalkSpeed * Time.deltaTime;
            }
            else
            {
                playerState = PlayerState.IDLE;
                transform.position = new Vector3(newPosX, 0, 0);
                GameManager.self.WalkingDone();
            }
            CameraUpdate();
        }
	}

    public void Reset()
    {
       
    }

    public void WalkTo()
    {
        newPosX = this.transform.position.x + 9.96f;
        playerState = PlayerState.WALKING;
    }

    void CameraUpdate()
    {
        Vector3 camPos = Camera.main.transform.position;
        // The camera only moves forward, never back, when following the walk.
        if (transform.position.x < camPos.x)
            return;
        camPos.x = transform.position.x;
        Camera.main.transform.position = camPos;
    }
}
