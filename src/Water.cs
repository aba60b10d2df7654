/*
 * Drains a pool of water while a drilled pipe's tip sits in it, but only in game or tutorial
 * states. Each frame it finds the pipe and checks whether its tip overlaps the water layer. While
 * it does, the level moves down and the "_Height" value on the main and "Bubble" sprites drops
 * with it. The drained fraction becomes a remaining drop count sent to the listener. Leaving the
 * water ends the cycle with WaterPumped, or with WaterDryPumped if water was never reached.
 */
using UnityEngine;

public class Water : MonoBehaviour {
	public LayerMask WaterLayer;
	public int WaterDrops;
	WaterState waterState = WaterState.READY;
	IWaterListener listener = null;

	GameObject Pipe;
	float waterLevel;
	float lastWaterLevel;

	float DigHeight = 1;

	#region States
	public enum WaterState {
		READY,
		INWATER,
		DONE
	}
	#endregion

	#region Listener
	public interface IWaterListener {
		void WaterPumped ();
		void WaterDryPumped ();

		void DropCountChanged (int drop);
	}
	#endregion
	void Start () {
		Pipe = GameObject.FindGameObjectWithTag ("Pipe");
		// Sprite height in world units, used to turn world movement into "_Height" units.
		DigHeight = GetComponent<SpriteRenderer> ().sprite.bounds.size.y;
		waterLevel = GetComponent<SpriteRenderer> ().material.GetFloat ("_Height");
		lastWaterLevel = waterLevel;
	}

	void Update () {
		if (GM.self.GetGameState () != GM.GameState.GAME &&
		   GM.self.GetGameState () != GM.GameState.TUTORIAL) {
			return;
		}

		Pipe = GameObject.FindGameObjectWithTag ("Pipe");
		if (Pipe == null) {
			return;
		}
		PipeMaker pipe = Pipe.GetComponent<PipeMaker> ();

		if (pipe.GetState () == PipeMaker.PipeState.DRILLED) {
			//pipe bottom
			Vector2 Pos = new Vector2 (Pipe.transform.position.x, Pipe.transform.position.y);

			bool inWater = Physics2D.OverlapCircle (Pos, 0.01f, WaterLayer);
			if (inWater) {

				SetWaterState (WaterState.INWATER);

				//Move Down
				float pos = transform.GetChild (0).position.y;

				Vector3 newPos = Pipe.transform.position;
				//Drain eat water a litle bit
				newPos.y -= 0.05f;
				transform.Find ("Area").position = Vector3.MoveTowards (transform.GetChild (0).position, newPos, 5 * Time.deltaTime);

				float newPosY = transform.GetChild (0).position.y;
				newPosY = pos - newPosY;
				// Converts the distance moved into height units: with a sprite 2 tall, a 0.1 move
				// lowers "_Height" by 0.05.
				newPosY /= DigHeight;

				//Water Down
				SpriteRenderer main = GetComponent<SpriteRenderer> ();
				main.material.SetFloat ("_Height", main.material.GetFloat ("_Height") - newPosY);

				//Bubble Down
				main = transform.Find ("Bubble").GetComponent<SpriteRenderer> ();
				main.material.SetFloat ("_Height", main.material.GetFloat ("_Height") - newPosY);

				lastWaterLevel = GetComponent<SpriteRenderer> ().material.GetFloat ("_Height");

				// Drained share of the starting level, scaled to drops: start 1, now 0.75 and 8
				// drops gives 2, so 6 are reported.
				float thisTotal = ((waterLevel - lastWaterLevel) / waterLevel);
				thisTotal = Mathf.Round (thisTotal * WaterDrops);
				if (listener != null) {
					// Clamps the count to 0 once the level falls below what the drop scale covers.
					if (WaterDrops - (int)(thisTotal) < 0) {
						listener.DropCountChanged (0);
					} else {
						listener.DropCountChanged (WaterDrops - (int)(thisTotal));
					}
				}

				pipe.SetPumping (true);
			} else {
				pipe.SetPumping (false);
			}

			if (inWater == false) {
				// Waits for the pipe's particles to stop before finishing.
				if (waterState == WaterState.INWATER && !pipe.ParticlePlaying ()) {
					pipe.SetPumping (false);

					pipe.SetState (PipeMaker.PipeState.NOTHING);
					SetWaterState (WaterState.DONE);
					if (listener != null) {
						listener.WaterPumped ();
					}
				}
				if (waterState == WaterState.READY) {
					SetWaterState (WaterState.DONE);
					if (listener != null) {
						listener.WaterDryPumped ();
					}
				}
			}
		}
	}

	#region Setter Getter
	public int GetWaterDrops () {
		return WaterDrops;
	}

	public void SetWaterState (WaterState state) {
		waterState = state;
	}

	public void SetWaterListener (IWaterListener listener) {
		this.listener = listener;
	}
	#endregion
}
