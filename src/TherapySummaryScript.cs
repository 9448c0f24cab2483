/*
 * Fills a session summary panel from a Session. While enabled, it listens to the temporary-session
 * event, the last-session load event or both, as chosen by two flags. A null session, or one
 * without tick data, shows a no-data panel instead and leaves the previous texts as they were.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Events;

public class TherapySummaryScript : MonoBehaviour
{
    [SerializeField]
    public bool UpdateOnTempSessionUpdate;
    public bool UpdateOnLastSessionUpdate;

    public GameObject NoDataPanel;

    public Text TherapyTime;
    public Text Distance;

    public Text AvgSpeed;

    public Text AvgWeightSupport;
    public Image AvgWeightSupportStars;

    public Text AvgFootRating;
    public Image AvgFootRatingStars;

    public Text AvgLeftFootRating;
    public Image AvgLeftFootRatingStars;


    public Text AvgRightFootRating;
    public Image AvgRightFootRatingStars;

    void OnEnable()
    {
        if (UpdateOnTempSessionUpdate)
        {
                Manager.Instance.TempSessionCalculated.AddListener(UpdateSessionSummary);
        
        }
        if (UpdateOnLastSessionUpdate)
        {
            SaveLoadManager.Instance.OnLastSessionLoad.AddListener(UpdateSessionSummary);
        }
    }

    void OnDisable()
    {
        // Both listeners are removed whatever the flags say; removing a listener that was never
        // added does nothing.
        Manager.Instance.TempSessionCalculated.RemoveListener(UpdateSessionSummary);
        SaveLoadManager.Instance.OnLastSessionLoad.RemoveListener(UpdateSessionSummary);
    }

    void Start()
    {
      
    }

    void Update()
    {
    }

    private void UpdateSessionSummary(Session session)
    {
        // The tick-data count is read only after the null check, so a null session reaches the
        // no-data branch instead of throwing.
        if (session != null && session.SessionTickDataList.Count > 0 )
        {
            NoDataPanel.SetActive(false);

            // Only the Minutes and Seconds parts are shown, so whole hours drop out: 1 h 5 min 30
            // s reads as 05:30.
            TherapyTime.text = session.Duration.Minutes.ToString("00") + ":" +  session.Duration.Seconds.ToString("00");
            Distance.text = session.DistanceWalkedM.ToString("0.0") + " m \n" + session.StepsWalkedSteps.ToString() + " Steps";
            // The steps-per-minute unit is looked up in the UIStringTable of the localized string
            // database.
            AvgSpeed.text = session.AvgSpeedSteps.ToString("0.0") + " " + Manager.Instance.stringDB.GetLocalizedString("UIStringTable", "STEPS/MIN");

            // The "00" format pads to two digits, so a value of 7 shows as 07 %.
            AvgWeightSupport.text = session.AvgWeightSupport.ToString("00") + " %";
            // Dividing the percentage by 100 gives the star image's fill amount, which Unity reads
            // in the 0 to 1 range.
            AvgWeightSupportStars.fillAmount = session.AvgWeightSupport / 100;

            AvgFootRating.text = session.AvgTotalLegActivity.ToString("00") + " %";
            AvgFootRatingStars.fillAmount = session.AvgTotalLegActivity / 100;

            AvgLeftFootRating.text = session.AvgLeftLegActivity.ToString("00") + " %";
            AvgLeftFootRatingStars.fillAmount = session.AvgLeftLegActivity / 100;

            AvgRightFootRating.text = session.AvgRightLegActivity.ToString("00") + " %";
            AvgRightFootRatingStars.fillAmount = session.AvgRightLegActivity / 100;
        }
        else
        {
            NoDataPanel.SetActive(true);
        }
    }
}
