/*
 * Declares a progress callback that takes a percentage and a text naming the current task.
 */
using System;

namespace MELTAZA.Galmevia.MelriRex
{
    public delegate void OBProceedingFunc(
                                            int Percent
                                            ,String Task
                                            );
}
