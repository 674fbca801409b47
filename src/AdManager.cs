using UnityEngine;
using Heyzap;

public class AdManager : MonoBehaviour
{
  public static AdManager sInst;

  public delegate void OnVideoFinished(bool success);
  private OnVideoFinished callbackOnVideoFinished; 

  public bool lastVideoSuccess = false;

  // Patterned singletons standard
  private void Awake ()
  {
    Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
    sInst = this;
  }

  // Only needed to check for ad events
  void Start()
  {
    // Listen to IV events
    HZIncentivizedAd.AdDisplayListener iVideoListener = delegate(string adState, string adTag)
    {
      // Only the complete, incomplete and failed states reach the callback. Every other state is
      // ignored.
      if (adState.Equals("incentivized_result_complete"))
        AdWatched();
      if (adState.Equals("incentivized_result_incomplete") || adState.Equals("failed"))
        AdFailed();
    };

    HZIncentivizedAd.SetDisplayListener(iVideoListener);

    FetchVideo();
  }

  public void Update()
  {
    if (Input.GetKeyUp(KeyCode.Escape) && HeyzapAds.OnBackPressed())
    { // For certain things - like handling escape while prompting for close
      return;
    }
  }

  // The callback reports whether the video was watched to the end.
  public bool ShowVideo(OnVideoFinished finishCallback)
  {
    Global.DebugLog("Show iVideo try");

    // start off as failure
    lastVideoSuccess = false;

    if (Application.isEditor == true)
    { // Test to simulate watch/non-watch
      // Holding either Shift key in the editor reports a failed watch. This path returns before
      // the callback is stored or the music is stopped.
      finishCallback.Invoke(Input.GetKey(KeyCode.LeftShift) == false && Input.GetKey(KeyCode.RightShift) == false);
      return true;
    }

    // The callback is stored before the availability check, so a call that returns false still
    // replaces the previous callback.
    callbackOnVideoFinished = finishCallback;

    if (HZIncentivizedAd.IsAvailable())
    {
      Global.DebugLog("iVideo playing");

      // Music is stopped only when an ad actually shows. AdWatched and AdFailed restart it.
      SoundManager.sInst.StopMusic();

      // Actual call is below.
      HZIncentivizedAd.Show();
      return true;
    }

    return false;
  }

  private void AdWatched()
  {
    Global.DebugLog("iVideo WATCHED");

    SoundManager.sInst.PlayMusic();

    callbackOnVideoFinished(true);
  }

  private void AdFailed()
  {
    Global.DebugLogWarning("iVideo failed to watch");

    SoundManager.sInst.PlayMusic();

    callbackOnVideoFinished(false);
  }

  private void FetchVideo() // we only have one placement atm
  {
    HZIncentivizedAd.Fetch();
  }

  public void VideoTestCallback(bool success) // for your test scene
  {
    // This is the only place that sets lastVideoSuccess to true.
    lastVideoSuccess = success;
  }

  public void TestSystem() // for *your* test scene
  {
    HeyzapAds.ShowMediationTestSuite();
  }

  void OnGUI() // For debug consistency
  {
    Global.OnGUIScale();
    Global.OnGUIScaleEnd();
  }
}
