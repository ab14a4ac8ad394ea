/*
 * Tab identifiers for the editors, where each tab pairs an integer code with a string name and
 * code 0 marks an unknown tab.
 */
namespace MELTAZA.ELNOREN.Editors
{
    public static class Agreements
    {
        public const int PHS_UNKNOWNTAB = 0;

        public const int PHS_MYOTEST_CODE = 1;
        public const string PHS_MYOTEST = "MoyTestTab";

        /// <summary>
        /// eTabDesignations.EdCmb takes this value, so changing it also changes that designation.
        /// </summary>
        public const int PHS_SELECTION_CODE = 2;
        public const string PHS_SELECTION = "SelectionTab";

        public const int PHS_SETUP_CODE = 3;
        public const string PHS_SETUP = "SetupTab";

        public const int PHS_CUSTOMIZING_CODE = 4;
        public const string PHS_CUSTOMIZING = "CustomizingTab";


    }
}
