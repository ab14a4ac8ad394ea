/*
 * Declares callback signatures for a sender-and-arguments click handler and a single-flag state
 * notification.
 */
using System;
using System.Windows.Forms;

namespace MELTAZA.Galmevia.OBUIWizard
{
    public delegate void ButtonClicked(object sender, EventArgs e);
    public delegate void StateChanged(bool bState);
}
