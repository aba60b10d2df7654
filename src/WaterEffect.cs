/*
 * Each physics step while the game is READY, checks whether a drilled pipe sits in the water
 * layer. On a hit it moves the first child toward the pipe and lowers the sprite material's
 * _Height by that move as a fraction of the sprite height. When water stops and the pipe's
 * particles end, it reports PumpingDone. If water was never hit, it reports DryPumping. Only one
 * listener is kept, since AddListener replaces it.
 */
using UnityEngine;

public class WaterEffect : MonoBehaviour {
    public interface IWaterListener
    {
        void PumpingDone();
        void DryPumping();
    }

    public enum WaterState
    {
        READY = 0,
        INWATER,
        PUMPING,
        DONE,
    }
    public LayerMask WaterLayer;
    private IWaterListener listener;
    private GameObject Pipe;
    private WaterState waterState;
    private float DigHeight = 1.49f;

    void Start()
    {
        Pipe = GameObject.FindGameObjectWithTag("Pipe");
        // Replaces the 1.49 default with the sprite's own height.
        DigHeight = GetComponent<SpriteRenderer>().sprite.bounds.size.y;
    }

    void FixedUpdate()
    {
        if (GameManager.self.GetGameState() != GameManager.GameState.READY)
            return;
        if (Pipe == null)
            Pipe = GameObject.FindGameObjectWithTag("Pipe");
        if (Pipe == null)
            return;
        PipeMaker pipe = Pipe.GetComponent<PipeMaker>();
        if (pipe.GetState() == PipeMaker.PipeState.DRILLED)
        {
            Vector2 pos = new Vector2(Pipe.transform.position.x, Pipe.transform.position.y);
            bool water = (Physics2D.OverlapCircle(pos, 0.01f, WaterLayer) != null);
            if (water)
            {
                ChangeState(WaterState.INWATER);

                float areaY = transform.GetChild(0).position.y;
                Vector3 newPos = Pipe.transform.position;
                newPos.y -= 0.05f;
                transform.GetChild(0).position = Vector3.Lerp(transform.GetChild(0).position, newPos, 0.8f * Time.deltaTime);

                float newAreaY = transform.GetChild(0).position.y;
                areaY = areaY - newAreaY;
                Debug.Log("var = " + areaY);

                // For example, a child moving from y=0.5 to 0.35 with a DigHeight of 1.5 takes 0.1
                // off _Height.
                areaY = areaY / DigHeight;
                Debug.Log("var per = " + areaY);
                GetComponent<SpriteRenderer>().material.SetFloat("_Height", GetComponent<SpriteRenderer>().material.GetFloat("_Height") - areaY);
                pipe.SetPumping(true);
            }
            if (!water && waterState == WaterState.INWATER)
            {
                if (!pipe.ParticlePlaying())
                {
                    pipe.SetPumping(false);
                    pipe.SetState(PipeMaker.PipeState.NOTHING);
                    ChangeState(WaterState.DONE);
                    if (listener != null)
                        listener.PumpingDone();
                }
            }
            // READY means water has not been hit since the last state change, so the drilling is
            // reported as dry.
            if (!water && waterState == WaterState.READY)
            {
                ChangeState(WaterState.DONE);
                if (listener != null)
                    listener.DryPumping();
            }
        }
    }

    public void AddListener(IWaterListener listener)
    {
        this.listener = listener;
    }

    public void ChangeState(WaterState state)
    {
        waterState = state;
    }
}
