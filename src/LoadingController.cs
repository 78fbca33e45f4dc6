/*
 * Runs the splash and loading screen as a timeline driven by a single timer. Start hides
 * everything except the first image and checks network reachability once. Update then advances the
 * timer each frame and picks a phase from its value: show the logo, hold it, fade it, then swap in
 * the loading images, headphone icon, animator and texts. In the last phase it leaves the scene
 * exactly once, going to a scene chosen by whether the saved user data says the tutorial was
 * passed.
 */
using UnityEngine.UI;
using UnityEngine;

public class LoadingController : MonoBehaviour
{
    public Image [] Image;
    public float timer ;
    public Transform loading;
    public Animator animator;
    bool call;
    public Image HeadphoneIcon;
    public Text Instruction;
    public Text Loading;
    bool checkInternet;
    void Start()
    {
        GameSetting.ShowBanner = false;
        Instruction.enabled = false;
        Loading.enabled = false;
        timer = 0;
        HeadphoneIcon.enabled = false;
        Image[0].enabled = true;
        Image[1].enabled = false;
        Image[2].enabled = false;
        Image[3].enabled = false;
        animator.enabled = false;
        checkInternet = CheckInternet();
    }

    void Update()
    {
        // The timer stops growing once it reaches 10 seconds, so after 3.5 seconds only the last
        // branch can match, and the call flag keeps that branch from acting twice.
        if(timer<10)
        timer += Time.deltaTime;

        if (timer>0&&timer<=1)
        {
            Image[1].enabled = true;
        }
        else if(timer>1 && timer<=2)
        {
        }
        else if (timer>2 && timer <= 2.5)
        {
            // Subtracting 2 alpha per second over this half-second window fades the logo out
            // before it is hidden.
            Image i = Image[1].transform.GetComponent<Image>();
            i.color -= new Color(0, 0, 0, 2f * Time.deltaTime);
        }
        else if(timer > 2.5 && timer<=3.5)
        {
            Image[0].enabled = false;
            Image[1].enabled = false;
            Image[2].enabled = true;
            Image[3].enabled = true;
            HeadphoneIcon.enabled = true;
            animator.enabled = true;
            Instruction.enabled = true;
            Loading.enabled = true;
            // Uses the reachability result captured in Start, so this label does not change if the
            // network state changes during the splash.
            if (checkInternet)
            {
                Loading.GetComponent<Text>().text = "Checking Data ... ";
            }
            else
            {
                Loading.GetComponent<Text>().text = "Loading Data ... ";
            }
        }   
        else if(timer>3.5f && !call)
        {
            // The flag is set before the scene change so that later frames, which still have timer
            // above 3.5, skip this branch.
            call = true;
            // Returning players go to Menu and their daily reward data is requested, and the
            // analytics events are sent only if a network was reachable at start. Players who have
            // not passed the tutorial go to Tutorial instead.
            if (Singleton<DataManager>.Instance._UserData.passedtutorial)
            {
                Singleton<GameController>.Instance.ChangeScene("Menu");
                Singleton<DataManager>.Instance.GetDailyRewardData();

                if (checkInternet) {
                    // log self event
                    Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("game_start");
                    Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("splash_screen");
                    Singleton<FirebaseController>.Instance.AnalyticsPlayerEvent("loading");
                }
            }
            else
            {
                Singleton<GameController>.Instance.ChangeScene("Tutorial");
            }
        }
    }
    public void TapToContinue()
    {
    }

    /// <summary>
    /// Returns true for mobile data or a local network connection. This only reports which kind of
    /// connection is available, so true does not prove that a server can be reached.
    /// </summary>
    private bool CheckInternet() {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            return true;
        }
        if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return true;
        }
        return false;
    }
}
