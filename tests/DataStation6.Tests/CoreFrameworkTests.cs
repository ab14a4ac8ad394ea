/*
 * Checks two framework pieces: plugin action dispatch, where a response comes back both as the
 * return value and on the action, and OBLogger's filtering of entries by LogSeverityLevel, read
 * back from a temporary log file.
 */
using System;
using System.IO;
using System.Linq;
using MELTAZA.ELNOREN.Editors;
using MELTAZA.ELNOREN.Plugins;
using MELTAZA.ELNOREN.Tools;
using Xunit;

namespace DataStation6.Tests
{
    public class CoreFrameworkTests
    {
        [Fact]
        public void EditorPluginAnswersActionsThroughPerformAction()
        {
            // The signing options plugin of the first commit; none of these actions touches its (WPF) editor.
            IDSPlugin plugin = new SigningOptionEditorPlugin();

            // The response PerformAction returns is the same object the action then holds in
            // Response.
            IDSPluginAction action = plugin.CreateAction("CheckAllowMDI");
            IDSPluginActionResponse response = plugin.PerformAction(action);
            Assert.Equal(ActionResult.Success, response.Result);
            Assert.Equal(true, response.GetResponseDataValue("AllowMDI"));
            Assert.Same(response, action.Response);

            // The string overload builds the action itself.
            response = plugin.PerformAction("GetDisplayOptions");
            Assert.Equal(ActionResult.Success, response.Result);
            Assert.Equal(true, response.GetResponseDataValue("IncludeInSaveDialog"));

            // an action nobody handles keeps the "not handled" result that subclasses test for
            Assert.Equal(ActionResult.NotHandled, plugin.PerformAction("NoSuchAction").Result);
        }

        [Fact]
        public void OnlyEntriesAtOrAboveTheLevelReachTheLogFile()
        {
            // A fresh file name keeps lines from other runs out. The old level is kept so the
            // finally block can restore the shared static setting.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            int oldLevel = OBLogger.LogSeverityLevel;
            OBLogger.OBLogPath = path;
            OBLogger.LogSeverityLevel = OBLoggerSeverity.Warning;
            try
            {
                OBLogger.WriteOBLog("Test", "very intensive", OBLogger.SeverityLevel.eVeryIntensive);
                OBLogger.WriteOBLog("Test", "debug", OBLogger.OBLogType.Debug);
                // Logged with no severity given, this entry is dropped along with the two before
                // it, so its default level is below Warning.
                OBLogger.WriteOBLog("Test", "diagnostic");
                OBLogger.WriteOBLog("Test", "info", OBLogger.LogSeverity.Info);
                OBLogger.WriteOBLog("Test", "warning", OBLogger.Severity.Warning);
                OBLogger.WriteOBLog("Test", "error", OBLoggerSeverity.Error);
                OBLogger.WriteOBLog("Test", "always", (int)OBLogger.DiagnosticLevels.All);

                string[] lines = File.ReadAllLines(path);
                // Each line is split on " -\t", and its fifth part is cut at " - \t", leaving the
                // message; only the three entries at Warning or above remain, in the order
                // written.
                Assert.Equal(new[] { "warning", "error", "always" }, lines.Select(l => l.Split(new[] { " -\t" }, StringSplitOptions.None)[4].Split(new[] { " - \t" }, StringSplitOptions.None)[0]).ToArray());
                Assert.StartsWith(OBLoggerSeverity.Warning + " -\t", lines[0]);
            }
            finally
            {
                OBLogger.LogSeverityLevel = oldLevel;
                OBLogger.OBLogPath = null;
                File.Delete(path);
            }
        }
    }
}
