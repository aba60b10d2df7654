/*
 * Runs one pipe through the states READY, BUILDING, DRILLING and DRILLED. In play, a mouse press
 * starts building and a release starts drilling. In the tutorial, scale thresholds drive the same
 * transitions. While building, FixedUpdate stretches Pipe's y scale, and ManagePipes keeps the top
 * piece and the rings in step. While drilling, the whole object sinks by the pipe's length.
 * ChangeState tells the single listener about a new state, SetState does not, and Reset restores
 * READY at scale 4.
 */
using UnityEngine;

public class PipeMaker : MonoBehaviour
{
    public enum PipeState
    {
        NOTHING,
        READY,
        BUILDING,
        DRILLING,
        DRILLED
    }

    public interface IPipeListener
    {
        void PipeStateChange(PipeState state);
    }

    public GameObject PipeTop, Pipe, PipeRing, PipeBottom;
    public ParticleSystem WaterParticle;

    private PipeState pipeState = PipeState.READY;
    private IPipeListener listener;
    /// <summary>
    /// pipeHeight turns Pipe's y scale into world length: a scale of 20 gives 20 × 0.15 = 3 units.
    /// </summary>
    private float RingCount = 0, pipeHeight = 0.15f, pipeBuildSpeed = 35, MaxSize = 50;

    private void FixedUpdate()
    {
        if (GM.self.GetGameState() != GM.GameState.GAME && GM.self.GetGameState() != GM.GameState.TUTORIAL)
            return;

        if (pipeState == PipeState.READY)
        {
            // The first three children are hidden while READY and shown in every other state.
            transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
            transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
            transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = false;
        }
        else
        {
            transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
            transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
            transform.GetChild(2).GetComponent<SpriteRenderer>().enabled = true;
        }

        if (pipeState == PipeState.BUILDING)
        {
            Vector3 size = Pipe.transform.localScale;

            // Growth stops at MaxSize. At 35 per second, a pipe starting at scale 4 reaches 50 in
            // about 1.3 seconds.
            if (size.y < MaxSize)
            {
                size.y += pipeBuildSpeed * Time.deltaTime;
                Pipe.transform.localScale = size;
                ManagePipes();
            }
        }

        if (pipeState == PipeState.DRILLING)
        {
            // The target sinks the object by the pipe's length below -0.26, so a scale of 20 aims
            // for y = -0.26 - 3 = -3.26.
            float Amount = Pipe.transform.localScale.y * pipeHeight;
            Vector3 pos = Pipe.transform.position;
            pos.y = -0.26f - Amount;

            transform.position = Vector3.Lerp(Pipe.transform.position, pos, 7 * Time.deltaTime);
            transform.eulerAngles = Vector3.Lerp(transform.eulerAngles, new Vector3(0, 0, 0), 30 * Time.deltaTime);

            // The Lerp only approaches the target, so this 0.01 tolerance is what ends drilling.
            if (Mathf.Abs(pos.y - Pipe.transform.position.y) <= 0.01f)
                ChangeState(PipeState.DRILLED);
        }
    }

    private void Update()
    {
        if (GM.self.GetGameState() == GM.GameState.TUTORIAL)
        {
            if (Pipe.transform.localScale.y == 4 && pipeState == PipeState.READY)
                ChangeState(PipeState.BUILDING);

            if (Pipe.transform.localScale.y > 20 && pipeState == PipeState.BUILDING)
            {
                ChangeState(PipeState.DRILLING);
                // Clamps the tutorial pipe to exactly 20 and moves the top piece to match, so the
                // tutorial drills a fixed length.
                Pipe.transform.localScale = new Vector3(1, 20, 1);
                ManagePipes();
            }

            return;
        }

        if (GM.self.GetGameState() != GM.GameState.GAME)
            return;

        if (Input.GetMouseButtonDown(0) && pipeState == PipeState.READY)
        {
            ChangeState(PipeState.BUILDING);
        }

        if (Input.GetMouseButtonUp(0) && pipeState == PipeState.BUILDING)
        {
            ChangeState(PipeState.DRILLING);
        }
    }

    private void ManagePipes()
    {
        Vector3 pos = PipeTop.transform.localPosition;
        pos.y = -0.01f + Pipe.transform.localScale.y * pipeHeight;
        PipeTop.transform.localPosition = pos;

        // Adds at most one ring per call, each 0.5 above the last. At scale 10 the length is 1.5,
        // so three rings go in at 0, 0.5 and 1.0 over successive calls.
        if (RingCount < Pipe.transform.localScale.y * pipeHeight / 0.5f)
        {
            GameObject newring = Instantiate(PipeRing);
            newring.transform.SetParent(transform);
            newring.transform.localPosition = new Vector3(0, RingCount * 0.5f, 0);
            RingCount++;
        }
    }

    public void Reset()
    {
        pipeState = PipeState.READY;

        // Removes every object tagged PipeRing in the scene, not only this pipe's children.
        // Destroy takes effect at the end of the frame.
        GameObject[] rings = GameObject.FindGameObjectsWithTag("PipeRing");
        for (int i = 0; i < rings.Length; i++)
        {
            Destroy(rings[i]);
        }

        RingCount = 0;
        Pipe.transform.localScale = new Vector3(1, 4, 1);
        ManagePipes();
    }

    public void SetState(PipeState state)
    {
        pipeState = state;
    }

    public PipeState GetState()
    {
        return pipeState;
    }

    public void SetPumping(bool state)
    {
        if (state)
        {
            // The isPlaying check keeps repeated calls from restarting the effect.
            if (!WaterParticle.isPlaying)
            {
                WaterParticle.Play();
                WaterParticle.playbackSpeed = 1.5f;
            }
        }
        else
        {
            WaterParticle.Stop();
        }
    }

    public bool ParticlePlaying()
    {
        return WaterParticle.isPlaying;
    }

    private void ChangeState(PipeState state)
    {
        SetState(state);
        if (listener == null)
            return;
        listener.PipeStateChange(state);
    }

    public void SetPipeListener(IPipeListener listener)
    {
        this.listener = listener;
    }
}
