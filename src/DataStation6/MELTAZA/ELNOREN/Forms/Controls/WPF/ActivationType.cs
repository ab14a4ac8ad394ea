namespace MELTAZA.ELNOREN.Forms.Controls.WPF
{
    /// <summary>
    /// Determines/specifies the type of the activator (document in Task Pane).
    /// </summary>
    public enum ActivationType
    {
        /// <summary>
        /// The document will be activated when clicked.
        /// </summary>
        Click=0,
        /// <summary>
        /// The document will be activated when double-clicked.
        /// </summary>
        DoubleClick=1,
        /// <summary>
        /// The document will be activated when focused.
        /// </summary>
        Focus=2,
        /// <summary>
        /// The document needs to be activated with <see cref="IOBActivator.ActivateExplicitly"/>.
        /// </summary>
        Explicit=3,
        /// <summary>
        /// The document will be activated when the selection of a list, tree or text changes.
        /// </summary>
        SelectionChanged=4
    }
}
