using System;
using System.Collections.Generic;
using MELTAZA.ELNOREN.Data;
using Xunit;

namespace DataStation6.Tests
{
    // Printing under Mono. The report (OBPrintReport: FixedDocument), the printable controls
    // (FrameworkElement), DSPrintTools' page numbering, DSPrinter and PrintSettingsHelper
    // (System.Printing, ReachFramework) need WPF assemblies Mono lacks; PrintDS6's choice runs.
    public class PrintingTests
    {
        [Fact]
        public void NotesPrintNeedsNoTargetPlugin()
        {
            // the notes list window prints without a report target: a notes list decides alone
            Assert.True(new PrintDS6(null, new List<Guid> { Guid.NewGuid() }).CheckCanPrint());
        }
    }
}
