/*
 * Bridges game code to the SdkSystem ad and exit services through a scene singleton.
 * ShowVideoEvent remembers which VideoEvent was requested and stores the rewarded-video result
 * bool in the matching static Fauil flag, which other code can poll. The Succeed flags and the
 * three static callbacks are not written here. Start polls the video flag every ten seconds, and
 * Update passes the Escape key to the SDK exit when the SDK supports it.
 */
using UnityEngine;

public class AdManagerASC : MonoBehaviour
{
    private static AdManagerASC instance = null;
    private VideoEvent videoEvent;

    [HideInInspector]
    public static bool SucceedAddCountCall = false;
    [HideInInspector]
    public static bool SucceedContinueGameCall = false;
    [HideInInspector]
    public static bool SucceedNewColorCarCall = false;
    [HideInInspector]
    public static bool FauilAddCountCall = false;
    [HideInInspector]
    public static bool FauilContinueGameCall = false;
    [HideInInspector]
    public static bool FauilNewColorCarCall = false;

    private static System.Action<bool> addCountCallback;
    private static System.Action<bool> continueGameCallback;
    private static System.Action<bool> newColorCarCallback;

    public static AdManagerASC Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        // A second copy destroys its own GameObject, so instance keeps the registered one.
        if ((instance != null) && (instance != this))
        {
            Destroy(gameObject);
        }
        else if (instance == null)
        {
            // The first Awake to run claims the slot by looking up the scene's AdManagerASC; the
            // branch above destroys any later copy.
            instance = FindObjectOfType<AdManagerASC>().GetComponent<AdManagerASC>();
            if (instance == null)
            {
                Debug.Log("场景中不存在AdmangerASC");
            }
        }
    }

    public bool succeedClock = true;
    void Start()
    {
        // First poll after one second, then every ten seconds. The method is named by string, so
        // renaming SucceedClockAds stops the polling without a compile error.
        InvokeRepeating("SucceedClockAds", 1f, 10f);
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && SdkSystem.Instance.isSupportExit())
        {
            SdkSystem.Instance.Exit();
        }
    }

    public void ShowVideo(System.Action<bool> action)
    {
        SdkSystem.Instance.ShowReward(action);
    }

    public void ShowVideoEvent(VideoEvent video)
    {
        videoEvent = video;
        switch (video)
        {
            case VideoEvent.None:
                break;
            case VideoEvent.AddCount:
                ShowVideo((x) => { FauilAddCountCall = x; });
                break;
            case VideoEvent.ContinueGame:
                ShowVideo((x) => { FauilContinueGameCall = x; });
                break;
            case VideoEvent.NewColorCar:
                ShowVideo((x) => { FauilNewColorCarCall = x; });
                break;
            default: break;
        }

    }


    void SucceedClockAds()
    {
        if (!succeedClock)
        {
            // Only re-queries the SDK while succeedClock is false. Once getVideoFlag returns true,
            // later polls do nothing until something sets the public field back to false.
            succeedClock = SdkSystem.Instance.getVideoFlag();
        }
    }

    public void ShowInters()
    {
        SdkSystem.Instance.ShowInters();
    }
}
