/*
 * Moves the player toward a target x and keeps the main camera trailing it. While WALKING, Update
 * steps right at WalkSpeed until the player is within 0.1 of NextPosX. It then snaps the player
 * there, switches to IDLE through ChangeState, which notifies the single listener, and plays the
 * NEW_PIPE animation. SetPlayerAnimation maps each AnimationState to an Animator clip by name, and
 * some states also start or stop sounds. SetPlayerState and SetNextPosX change state and target
 * without notifying anyone.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public enum PlayerState
    {
        IDLE,
        WALKING,
        BUILDING,
        DRILLING,
        DRINKING,
        SAD
    }

    public enum AnimationState
    {
        IDLE,
        NEW_PIPE,
        PIPE_BUILDING,
        DRILLING,
        MOUTH_OPENING,
        DRINKING,
        MOUTH_CLOSING,
        WALKINK,
        GAME_OVER
    }

    public interface IPlayerListener
    {
        void PlayerStateChange(PlayerState state);
    }

    public PlayerState playerState;

    private Animator animator;
    private IPlayerListener listener;
    private float WalkSpeed = 4.5f, NextPosX = 10;

    private void Start()
    {
        // SetPlayerAnimation uses this cached Animator, so it needs Start to have run first.
        animator = GetComponent<Animator>();
    }

    private void Update()
    {
        if (GM.self.GetGameState() != GM.GameState.GAME && GM.self.GetGameState() != GM.GameState.TUTORIAL)
            return;

        if (playerState == PlayerState.WALKING)
        {
            // The walking sound starts only when unmuted and not already playing, and this is
            // checked every frame while walking.
            if (!DB.IsMuted() && !GetComponent<AudioSource>().isPlaying)
                GetComponent<AudioSource>().Play();

            // With NextPosX 10 and x 9.95, the gap of 0.05 is within 0.1, so the else branch snaps
            // the player to 10.
            if (NextPosX - transform.position.x > 0.1f)
            {
                transform.position += Vector3.right * WalkSpeed * Time.deltaTime;
            }
            else
            {
                // The snap also sets y and z to 0.
                transform.position = new Vector3(NextPosX, 0, 0);

                ChangeState(PlayerState.IDLE);
                SetPlayerAnimation(AnimationState.NEW_PIPE);
                GetComponent<AudioSource>().Stop();
            }
        }

        // The camera follows in every player state during play or tutorial, not only while
        // walking.
        CamUpdate();
    }

    private void ChangeState(PlayerState state)
    {
        playerState = state;
        if (listener != null)
            listener.PlayerStateChange(playerState);
    }

    private void CamUpdate()
    {
        Vector3 pos = transform.position;
        // Targets 0.85 to the right of the player and keeps the camera's own y and z. The factor 3
        // × deltaTime eases the camera in over several frames.
        pos.x += 0.85f;
        pos.y = Camera.main.transform.position.y;
        pos.z = Camera.main.transform.position.z;

        Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, pos, 3 * Time.deltaTime);
    }

    public PlayerState GetPlayerState()
    {
        return playerState;
    }

    public void SetPlayerAnimation(AnimationState state)
    {
        switch (state)
        {
            case AnimationState.IDLE:
                animator.Play("Player_Idle");
                break;
            case AnimationState.NEW_PIPE:
                animator.Play("Player_NewPipe");
                GM.self.ShowDropBoard();
                break;
            case AnimationState.PIPE_BUILDING:
                animator.Play("Player_PipeBuilding");
                break;
            case AnimationState.DRILLING:
                animator.Play("Player_PipeDrilling");
                break;
            case AnimationState.MOUTH_OPENING:
                animator.Play("Player_MouthOpening");
                if (!DB.IsMuted())
                    GM.self.GetAudioSource(0).Play();
                break;
            case AnimationState.DRINKING:
                animator.Play("Player_WaterDrinking");
                break;
            case AnimationState.MOUTH_CLOSING:
                animator.Play("Player_MouthClosing");
                GM.self.GetAudioSource(0).Stop();
                break;
            case AnimationState.WALKINK:
                animator.Play("Player_Walk");
                break;
            case AnimationState.GAME_OVER:
                animator.Play("Player_GameOver");
                GM.self.GetAudioSource(0).Stop();
                break;
        }
    }

    public void SetPlayerListener(IPlayerListener listener)
    {
        this.listener = listener;
    }

    public void SetPlayerState(PlayerState state)
    {
        // Unlike ChangeState, this does not notify the listener.
        playerState = state;
    }

    public void SetNextPosX(float pos)
    {
        NextPosX = pos;
    }
}
