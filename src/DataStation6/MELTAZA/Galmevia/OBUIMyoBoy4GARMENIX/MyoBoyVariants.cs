using System.Drawing;
using MELTAZA.Galmevia.UICtrls.MyoBoy;

namespace MELTAZA.Galmevia.OBUIMyoBoy4GARMENIX
{
    /// <summary>
    /// MyoBoy as the GARMENIX editors show it: ON, LO and HI at 30.5, 55.56 and 83.33 % of the
    /// scale (the levels its EMG graph draws) and room for the graph's tool bar at the top.
    /// </summary>
    public class MyoBoy4GARMENIX : MyoBoy
    {
        public MyoBoy4GARMENIX()
        {
            Range = eRange.TOP;
            ThresholdON = 30.5;
            ThresholdLO = 55.56;
            ThresholdHI = 83.33;
            Range = eRange.UP;
            TopMargin = 64;
        }
    }
}

namespace MELTAZA.Galmevia.OBUIMyoBoy4Yoda
{
    /// <summary>
    /// MyoBoy as the PHS (Yoda) editors show it: 97 pixels wide, the trackers of both channels
    /// moving together.
    /// </summary>
    public class MyoBoy4Yoda : MyoBoy
    {
        public MyoBoy4Yoda()
        {
            Size = new Size(97, 300);
            TrackerPairsMoveSynchron = true;
        }
    }
}

namespace MELTAZA.Galmevia.UICtrls.DeviceCtrl
{
    /// <summary>
    /// Which device's controls a control serves; any = every device.
    /// </summary>
    public enum ControlType
    {
        any
    }
}
