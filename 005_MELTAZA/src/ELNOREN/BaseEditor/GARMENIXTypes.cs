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
