/*
 * Test scene for a start animation, driven by two on-screen buttons. Start caches four Animators
 * and sets the default speeds, and Update copies the speed fields into those Animators each frame.
 * The first button starts the animations and begins slowing the segments to a stop. After 0.1 real
 * seconds it also shows and animates the player figure. The second button undoes all of this.
 * OnGUI scrolls the road segments and the bicycle toward the centre object and wraps them back
 * when they pass a limit.
 */
using UnityEngine;
 
public class StartWindow : MonoBehaviour
{
    public GameObject TrafficObject;
    public GameObject CameraHandlerObject;
    public Transform SegmentsObject;
    public Transform CenterObject;
    public Transform BicycleObject;
    public GameObject BusObject;

    public GameObject PlayerManObject;

    private Animator CameraAnim;
    private Animator TrafficAnim;
    private Animator BusAnim;
    private Animator PlayerManAnim;

    public float SegmentSpeed;
    public float BicycleSpeed;
    public float CameraSpeed;
    public float BusDoorSpeed;
    public float TrafficSpeed;

    private bool SlowDown;
    private float OnClickTime;
    private float ElapsedTime;
     
    // Use this for initialization
    void Start () 
    {
        //Init Animation Components
        TrafficAnim = TrafficObject.GetComponent<Animator>();
        CameraAnim = CameraHandlerObject.GetComponent<Animator>();
        BusAnim = BusObject.GetComponent<Animator>();
        PlayerManAnim = PlayerManObject.GetComponent<Animator>();

        CameraSpeed = 1;
        SegmentSpeed = 1;
        BicycleSpeed = 2;
        BusDoorSpeed = 2;
        // The player figure stays hidden until the delayed reveal in Update.
        SlowDown = false;
        PlayerManObject.SetActive(false);
    }
    
    // Update is called once per frame
    void Update() 
    {
        // These assignments run before the slowdown branch, so that branch can override the
        // traffic speed in the same frame.
        TrafficAnim.speed = SegmentSpeed;
        CameraAnim.speed = CameraSpeed;
        BusAnim.speed = BusDoorSpeed;



        if (SlowDown && SegmentSpeed > 0)
        {
            TrafficAnim.speed = (float)1;
            // The speed falls by 0.005 per frame, not per second, so it takes 200 frames to go
            // from 1 to 0.
            SegmentSpeed = SegmentSpeed - 0.005f;
        }
        // Clamps to zero, since the last decrement can overshoot below zero.
        if (SegmentSpeed < 0)
        {
            SegmentSpeed = 0;
        }

        //Player Man Animation Blend
        if (OnClickTime != 0)
        {
            // Real time is used, so changes to Time.timeScale do not delay the reveal.
            ElapsedTime = Time.realtimeSinceStartup - OnClickTime;

            if (ElapsedTime >= 0.1f)
            {
                PlayerManObject.SetActive(true);
                PlayerManAnim.SetBool("StartScene", true);
            }
        }
    }
    
    void OnGUI()
    {
        if (GUI.Button(new Rect(10, 10, 250, 60), "Test Camera Flight") )
        {
            CameraAnim.SetBool("StartScene", true);
            TrafficAnim.SetBool("StartScene", true);
            BusAnim.SetBool("StartScene", true);
             

            SegmentSpeed = 1;
            SlowDown = true;
            // Recorded so Update can delay the player reveal by 0.1 s.
            OnClickTime = Time.realtimeSinceStartup;

        }
        if (GUI.Button(new Rect(300, 10, 320, 60), "Reset"))
        {
            CameraAnim.SetBool("StartScene", false);
            TrafficAnim.SetBool("StartScene", false);
            BusAnim.SetBool("StartScene", false); 
            PlayerManAnim.SetBool("StartScene", false);

            PlayerManObject.SetActive(false);

            SegmentSpeed = 1;
            SlowDown = false;

            // Resetting the time to zero stops Update from showing the player again.
            OnClickTime = 0;
            ElapsedTime = 0;
           
        }

        // These run on each OnGUI call, and Unity makes that call once per GUI event, which can be
        // more than once per frame.
        MoveSegment(); 
        MoveBicylce(); 
    }

    void MoveSegment()
    {
        // At speed 1 this moves 0.015 units per second along z in the centre object's space.
        SegmentsObject.Translate(0, 0, -0.015f * Time.deltaTime * SegmentSpeed, CenterObject);

        if (SegmentsObject.localPosition.z <= (CenterObject.localPosition.z - 1.79746))
        {
            // The position snaps back to the centre's z so the strip loops, and x and y are kept.
            SegmentsObject.localPosition = new Vector3(SegmentsObject.localPosition.x, SegmentsObject.localPosition.y, CenterObject.localPosition.z);
        }
     
    }

    void MoveBicylce()
    {
        BicycleObject.Translate(0, 0, -0.1f * Time.deltaTime * BicycleSpeed, CenterObject);

        if (BicycleObject.localPosition.z <= (CenterObject.localPosition.z - 1.5))
        {
            // The bicycle jumps from 1.5 behind the centre to 3 ahead of it, a 4.5-unit jump. At
            // speed 2 it covers 0.2 units per second.
            BicycleObject.localPosition = new Vector3(BicycleObject.localPosition.x, BicycleObject.localPosition.y, CenterObject.localPosition.z + 3);
        }

    }
}
