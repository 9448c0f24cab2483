/*
 * Describes a patient profile together with therapy and device settings. Fields can be filled by
 * the copy constructor, by a client message for the device values, or by the therapy-session
 * canvas for the game type and display flags. AttachUniqueID scans the player save folder and
 * gives the player the lowest four-digit ID that continues the run of existing file names from
 * 0000. Sessions is kept out of serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using static SaveLoadManager;

[Serializable]
public class Player
{
    // Output:
    public String ID = "0000"; // will be automatically set by "AttachUniqueID"

    // Player Information:
    public String name = "";

    public int weight;

    // input:
    public int age;

    public AffectedSide affectedSide = AffectedSide.Both;
    public ShoeSize shoeSize = ShoeSize._EUR40;

    [SerializeField] public String commentary = "";

    /// <summary>
    /// NonSerialized, so the session list is not stored together with the player data.
    /// </summary>
    [NonSerialized]
    public List<Session> Sessions = new List<Session>();

    public HipHorizontal hipHorizontal;
    public HipVertical hipVertical;

    /// <summary>
    /// Header and Space change only how the Unity Inspector lays out the fields that follow.
    /// </summary>
    [Header("Therapy Settings")]
    [Space]
    public int timerTime;

    public Drv1MoveMode Drv1ModeMode;
    public int ExpectedParticipation = 4;
    public GameTypes TherapyGameType = GameTypes.GaitTutor;

    public StopMode StopMode;

    public bool ShowGaitSymmetry = true;
    public bool ShowFeetLoad = true;
    public bool ShowWeightSupport = true;

    [Header("Device Settings")]
    [Space]
    public int drv1Speed = 30;

    public bool LinkStepLength = true;

    public int StepLengthLeft = 450;
    public int StepLengthRight = 450;

    [Space]
    public bool Drv3On = false;

    public int Drv3Phase = 0;
    public int Drv3Amp = 25;

    [Space]
    public bool Drv7On = false;

    public int Drv7Phase = 0;
    public int Drv7Amp = 12;

    [Space]
    public int HapticLeft = 25;

    public int HapticRight = 25;

    [Space]
    public bool SpasmDetection = false;

    public int SpasmDetectionForceLevel = 150;

    [Space]
    public CompareAllSessionsOptions compareAllSessionsOpt;

    public SessionDetailOptions SessionDetailsOpt;

    // Default constructor
    public Player()
    {
    }

    // copy constructor
    public Player(Player previousPlayer)
    {
        this.ID = previousPlayer.ID;
        this.name = previousPlayer.name;
        this.weight = previousPlayer.weight;
        this.age = previousPlayer.age;

        this.affectedSide = previousPlayer.affectedSide;
        this.hipHorizontal = previousPlayer.hipHorizontal;
        this.hipVertical = previousPlayer.hipVertical;
        this.shoeSize = previousPlayer.shoeSize;
        this.commentary = previousPlayer.commentary;

        this.timerTime = previousPlayer.timerTime;
        this.Drv1ModeMode = previousPlayer.Drv1ModeMode;
        this.LinkStepLength = previousPlayer.LinkStepLength;
        this.ExpectedParticipation = previousPlayer.ExpectedParticipation;
        this.TherapyGameType = previousPlayer.TherapyGameType;

        this.ShowGaitSymmetry = previousPlayer.ShowGaitSymmetry;
        this.ShowFeetLoad = previousPlayer.ShowFeetLoad;
        this.ShowWeightSupport = previousPlayer.ShowWeightSupport;

        this.drv1Speed = previousPlayer.drv1Speed;
        this.StopMode = previousPlayer.StopMode;
        this.StepLengthLeft = previousPlayer.StepLengthLeft;
        this.StepLengthRight = previousPlayer.StepLengthRight;

        this.Drv3On = previousPlayer.Drv3On;
        this.Drv3Phase = previousPlayer.Drv3Phase;
        this.Drv3Amp = previousPlayer.Drv3Amp;
        this.Drv7On = previousPlayer.Drv7On;
        this.Drv7Phase = previousPlayer.Drv7Phase;
        this.Drv7Amp = previousPlayer.Drv7Amp;

        this.HapticLeft = previousPlayer.HapticLeft;
        this.HapticRight = previousPlayer.HapticRight;

        this.SpasmDetection = previousPlayer.SpasmDetection;
        this.SpasmDetectionForceLevel = previousPlayer.SpasmDetectionForceLevel;

        this.Sessions = previousPlayer.Sessions;
        this.TherapyGameType = previousPlayer.TherapyGameType;

        // cannot be altered in current player; stays stored:
        this.compareAllSessionsOpt = previousPlayer.compareAllSessionsOpt;
        this.SessionDetailsOpt = previousPlayer.SessionDetailsOpt;
    }

    /// <summary>
    /// When the message is null this returns false and leaves every field unchanged. Otherwise it
    /// overwrites the drive, step-length, haptic and spasm settings from the message and returns
    /// true.
    /// </summary>
    public bool UpdatePlayerSettingsByClientMessage(ClientMessage clientMessage)
    {
        if (clientMessage == null)
        {
            // This would be the case either if there is a loading/parsing error or if the playedFile is an old one not containging this set of values to read from.
            // In both cases, default values are taken instead.
            return false;
        }

        #region Update from Server settings:
        this.drv1Speed = clientMessage.GetDrv1Speed();
        // The value from the message is cast straight to StopMode, with no range check.
        this.StopMode = (StopMode)clientMessage.GetDrv1StopMode();
        this.StepLengthLeft = clientMessage.GetStepLengthLeft();
        this.StepLengthRight = clientMessage.GetStepLengthRight();

        this.Drv3On = clientMessage.GetDrv3On();
        this.Drv3Phase = clientMessage.GetDrv3Phase();
        this.Drv3Amp = clientMessage.GetDrv3Amplitude();

        this.Drv7On = clientMessage.GetDrv7On();
        this.Drv7Phase = clientMessage.GetDrv7Phase();
        this.Drv7Amp = clientMessage.GetDrv7Amplitude();

        this.HapticLeft = clientMessage.GetHapticFeedbackLeft();
        this.HapticRight = clientMessage.GetHapticFeedbackRight();

        this.SpasmDetection = clientMessage.GetSpasmDetectionOn();
        this.SpasmDetectionForceLevel = clientMessage.GetSpasmDetectionForceLevel();
        #endregion Update from Server settings:

        return true;
    }

    /// <summary>
    /// Sets only the game type and the three display flags; the device settings stay untouched.
    /// </summary>
    public void UpdatePlayerSettingsByTherapySessionCanvas(GameTypes gameTypes, bool showGaitSymmetry, bool showFeetLoad, bool showWeightSupport)
    {
        this.TherapyGameType = gameTypes;

        this.ShowGaitSymmetry = showGaitSymmetry;
        this.ShowFeetLoad = showFeetLoad;
        this.ShowWeightSupport = showWeightSupport;
    }

    /// <summary>
    /// Assigns the next free ID based on the file names in SavePathForPlayers. The IDs must appear
    /// in sorted order for the counting below to work.
    /// </summary>
    public void AttachUniqueID()
    {
        int pNewUniqueID = 0;
        String IDString = "0000";

        // Directory.GetFiles throws if the folder does not exist.
        string[] files = Directory.GetFiles(SavePathForPlayers);
        // Skips ".meta" files. Ordinal ordering of zero-padded names puts lower IDs first, which
        // the sequential matching relies on.
        IEnumerable<string> withoutMetaFiles = files.Where(o => !o.Contains(".meta")).OrderBy(o => o, StringComparer.Ordinal);

        foreach (var fileName in withoutMetaFiles.Select(Path.GetFileName))
        {
            // Removes the extension, then keeps at most the first four characters, so a name
            // padded with underscores still gives its four-digit ID.
            string IDFileName = fileName.Replace(SaveDataFileExtension, "");
            // IDFileName is now polluted with any number of underscores "___"

            IDFileName = (IDFileName.Length > 4) ? IDFileName.Substring(0, 4) : IDFileName;

            // When the text is not a number, TryParse sets the value to 0.
            int.TryParse(IDFileName, out int IDFileNameVal);

            // The ID only advances when a file matches the current candidate, so the names are
            // taken in order: with files 0000, 0001, 0002 the result is 0003.
            if (IDFileNameVal == pNewUniqueID)
            {
                // A gap stops the ID from advancing. With files 0000 and 0002, the candidate
                // becomes 1 after 0000, 0002 does not match 1, and the result is 0001.
                pNewUniqueID = IDFileNameVal + 1;
            }
        }

        // Pads to at least four digits, so 3 becomes "0003"; a value of 10000 prints in full.
        IDString = pNewUniqueID.ToString("0000");

        this.ID = IDString;
    }
}
