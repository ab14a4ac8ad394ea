using MELTAZA.ELNOREN.Data;

namespace MELTAZA.ELNOREN.Editors
{
    // The four tabs of the PHS editor as the legacy job mapping (060, AddMyolinoSoftMappings) names
    // them; the host creates each from phsEditors.dll with the job's data blob, MyoTest first
    // (tab 1 builds the objects the other tabs share). Each initialises itself when built (Editor2):
    // MyoTest checks the licence there, and a refusal (OBEditorLoadException) stops the loading.

    public class PHSEdMyoTest : phsEdBASE
    {
        public PHSEdMyoTest(IDataAccessible dataBlob)
            : base(Agreements.PHS_MYOTEST_CODE, Agreements.PHS_MYOTEST, 341, true)
        {
            SetDataBlob(dataBlob);
            Initialise();
        }
    }

    public class PHSEdSelection : phsEdBASE
    {
        public PHSEdSelection(IDataAccessible dataBlob)
            : base(Agreements.PHS_SELECTION_CODE, Agreements.PHS_SELECTION, 342, false)
        {
            SetDataBlob(dataBlob);
            Initialise();
        }
    }

    public class PHSEdSetup : phsEdBASE
    {
        public PHSEdSetup(IDataAccessible dataBlob)
            : base(Agreements.PHS_SETUP_CODE, Agreements.PHS_SETUP, 343, true)
        {
            SetDataBlob(dataBlob);
            Initialise();
        }
    }

    public class PHSEdCustomizing : phsEdBASE
    {
        public PHSEdCustomizing(IDataAccessible dataBlob)
            : base(Agreements.PHS_CUSTOMIZING_CODE, Agreements.PHS_CUSTOMIZING, 344, true)
        {
            SetDataBlob(dataBlob);
            Initialise();
        }
    }
}
