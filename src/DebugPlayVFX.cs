/*
 * Spawns two particle effects once in Awake and replays them on key presses in LateUpdate. The
 * stun instance is parented under this object at StunOffset, so it follows this object; the ram
 * instance stays unparented and is moved to this object's pose each time space is pressed, just
 * before it plays.
 */
using UnityEngine;

public class DebugPlayVFX : MonoBehaviour
{
    // ram
    public GameObject oParticleSystemRam;

    private ParticleSystem pParticleSystemRam;
    private GameObject oInstanceRam;

    // stun
    public GameObject oParticleSystemStun;

    public Vector3 StunOffset;

    private ParticleSystem pParticleSystemStun;
    private GameObject oInstanceStun;


    void Awake()
    {
        oInstanceRam = Instantiate(oParticleSystemRam, Vector3.zero,
                                   Quaternion.identity) as GameObject;
        pParticleSystemRam = oInstanceRam.GetComponent<ParticleSystem>();

        oInstanceStun = Instantiate(oParticleSystemStun, Vector3.zero,
                                    Quaternion.identity) as GameObject;
        oInstanceStun.transform.parent = this.transform;
        oInstanceStun.transform.localRotation = Quaternion.identity;
        oInstanceStun.transform.localPosition = StunOffset;
        pParticleSystemStun = oInstanceStun.GetComponent<ParticleSystem>();
    }

    void LateUpdate()
    {
        if(Input.GetKeyDown("space"))
        {
            oInstanceRam.transform.position = this.transform.position;
            oInstanceRam.transform.rotation = this.transform.rotation;
            // Yaw plus 45 degrees, divided by degrees per radian because startRotation takes
            // radians; a yaw of 45 gives 90/57.29578, about 1.571.
            pParticleSystemRam.startRotation = (oInstanceRam.transform.eulerAngles.y + 45.0f)/57.29578f;
            pParticleSystemRam.Play();
        }

        if(Input.GetKeyDown("s"))
        {
            pParticleSystemStun.Play();
        }            
    }
}
