/*
 * Every 31st frame, once counter passes 30, the x velocity range of the particles is rewritten
 * from the shared game speed. With speed above zero, particles drift left at about run speed;
 * otherwise they get a small range of -0.5 to 0.5.
 */
using UnityEngine;

public class ButterFlyController : MonoBehaviour
{
    private ParticleSystem ps;
    private ParticleSystem.VelocityOverLifetimeModule overlt;
    private ParticleSystem.MinMaxCurve minMaxSpeed;
    private int counter;
    // Start is called before the first frame update
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
        // The module works as a handle on ps, but MinMaxCurve is a struct, so the edited copy has
        // to be assigned back to overlt.x.
        overlt = ps.velocityOverLifetime;
        minMaxSpeed = overlt.x;
        counter = 0;
    }

    // Update is called once per frame
    void Update()
    {
        counter++;
        if(counter > 30)
        {
            if (GameManagerController.speed > 0)
            {
                // For example, speed 5 gives a range from -4 to -5.
                minMaxSpeed.constantMin = -1 * (GameManagerController.speed - 1);
                minMaxSpeed.constantMax = -1 * (GameManagerController.speed);
                overlt.x = minMaxSpeed;
            }
            else
            {
                minMaxSpeed.constantMin = -0.5f;
                minMaxSpeed.constantMax = 0.5f;
                overlt.x = minMaxSpeed;
            }
            counter = 0;
        }
        
    }
}
