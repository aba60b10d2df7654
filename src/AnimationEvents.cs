/*
 * Every method here has an empty body, so a call to any of them, including Scrollectest with its
 * Vector2, has no effect.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour {
    public void HidedMM()
    {
    }

    public void HidedMM1()
    {
    }

    public void ShownMM()
    {
    }

    public void BlackShown()
    {
    }

    public void DarkShown()
    {
    }

    public void HidedTut()
    {
    }

    public void Scrollectest(Vector2 vel)
    {
    }
}
