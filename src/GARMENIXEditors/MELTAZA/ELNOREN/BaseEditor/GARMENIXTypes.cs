namespace MELTAZA.ELNOREN.BaseEditor
{
    /// <summary>
    /// The result of comparing the active program with a table of programs
    /// (GARMENIXEdBASE.FuzzyCompareProgram2ActiveProgram): per attribute group whether the best match
    /// matched fully (YELLOW main setup, GREEN common, AMBER timers, BLUE switch matrix), the index of
    /// the best match per group and overall, the matrix count of the best matrix match and the keys.
    /// </summary>
    public class ProgramsGroup
    {
        public bool YELLOW;
        public bool GREEN;
        public bool AMBER;
        public bool BLUE;
        public int yellow_bestmatch;
        public int blue_bestmatch;
        public int blue_max;
        public int overall_bestmatch;
        public string Key;
        public string Overall_Key;
    }

    /// <summary>
    /// How well the patient's signal on a channel serves (stored with the program as a number).
    /// </summary>
    public enum PatientSignalPerformance
    {
        unknown
    }

    /// <summary>
    /// Where the editors stand with the prosthesis.
    /// </summary>
    public enum GARMENIXModeRunStatus
    {
        Connecting,
        IsFirstlyConnected,
        IsReconnected
    }

    /// <summary>
    /// Which function channel 1 drives, and so which way round the output matrix goes to the hand.
    /// </summary>
    public enum UseWhichChannelAndWhichButtonText
    {
        CH1_Schliessen,
        CH1_Oeffnen
    }

    /// <summary>
    /// Where a serialised program goes: the job's data blob or the library value sets.
    /// </summary>
    public enum DatastationStorageDestination
    {
        DataBlob,
        LibraryValueSets
    }

    /// <summary>
    /// The first block of the hand's TMEM (user, company, program, date), see GARMENIXEdBASE's TMEM block.
    /// </summary>
    public struct stTMEM1
    {
    }
}

namespace MELTAZA.ELNOREN.BaseEditor
{
    /// <summary>The inputs of the switch matrix an event button triggers on the hand.</summary>
    public enum eTriggerInput : byte { TimeOut, PulseRed, PulseBlue, LongCoCo, LongOpen, CoCo, FourChannelStart }

    /// <summary>The two states of the switch matrix (A column deactivated, B column activated).</summary>
    public enum eState : byte { Deactivated, Activated }

    /// <summary>Start or stop of a manual hand movement.</summary>
    public enum eMotionState : byte { mStop, mStart }

    /// <summary>Who stopped the dump (the stack tag of the stop).</summary>
    public enum eDumpCalledFrom { FROM_ERROR_RECEIVED = 1 }

    /// <summary>What the dump sends (the stack tag of the start).</summary>
    public enum eDumpSource { DUMP_FROM_BOOSTER_PLUS_ABLEITUNG = 2 }

    /// <summary>The bits of the hand's error dump, indexes of ErrorDumpBitmask and ErrorDumpText.</summary>
    public enum eErrorBitNo
    {
        ERRORBIT_ACCUVOLTAGE,
        ERRORBIT_ACCUMINIMUMTIME,
        ERRORBIT_WRONGROM,
        ERRORBIT_SWITCHMATRIX,
        ERRORBIT_MUSWARNING,
        ERRORBIT_HARDWAREFAIT,
        ERRORBIT_PROGRAMMING,
        ERRORBIT_UNKNOWNERROR
    }

    /// <summary>
    /// Regulates the editor-window controls for greater or smaller panels (GARMENIXEdBASE._oAdjCtrls).
    /// </summary>
    public class AdjustableControls
    {
    }
}
