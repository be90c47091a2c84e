/*
 * Emits short particle bursts for cut scenes. FireworksFX and ConfettiFX each pick a world
 * position from the main camera and arm a timer, and Update emits from that position every frame
 * for half a second, then disarms it. A request made while its burst is running is ignored until
 * the burst ends or Restart clears the flags. Without a main camera, requests do nothing.
 */
using UnityEngine;

public class CutSceneParticles : MonoBehaviour
{
    public ParticleSystem fireworks;
    public ParticleSystem confetti;

    private bool isFireworks;
    private float fireworksTime;
    private Vector3 fireworksPos;

    private bool isConfetti;
    private float confettiTime;
    private Vector3 confettiPos;

    public void Restart()
    {
        isFireworks = false;
        isConfetti = false;
    }

    public void FireworksFX()
    {
        if(!Camera.main)
            return;

        if(!isFireworks)
        {
            isFireworks = true;
            fireworksTime = 0.0f;
            // Fireworks start at a random viewport point placed between 1 and 100 units in front
            // of the camera.
            fireworksPos = Camera.main.ViewportToWorldPoint(new Vector3(Random.Range(0.0f, 1.0f),
                                                                        Random.Range(0.0f, 1.0f),
                                                                        Random.Range(1.0f, 100.0f)));
        }
    }

    public void ConfettiFX()
    {
        if(!Camera.main)
            return;

        if(!isConfetti)
        {
            isConfetti = true;
            confettiTime = 0.0f;
            // Confetti starts at the top centre of the view, on the near clip plane.
            confettiPos = Camera.main.ViewportToWorldPoint(new Vector3(0.5f,
                                                                      1.0f,
                                                                      Camera.main.nearClipPlane));
        }
    }

    private void Update()
    {
        if(isFireworks)
        {
            fireworksTime += Time.deltaTime;

            // Emits on each frame until 0.5 seconds have accumulated since the burst was armed.
            if(fireworksTime < 0.5f)
            {
                fireworks.EmitParticles(fireworksPos, Quaternion.identity, Time.deltaTime);
            }
            else
            {
                isFireworks = false;
            }
        }

        if(isConfetti)
        {
            confettiTime += Time.deltaTime;

            if(confettiTime < 0.5f)
            {
                confetti.EmitParticles(confettiPos, Quaternion.identity, Time.deltaTime);
            }
            else
            {
                isConfetti = false;
            }
        }
    }
}
