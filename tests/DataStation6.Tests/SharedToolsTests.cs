/*
 * Exercises the shared helper libraries end to end: AES, DES and RSA crypto, MD5 hashing,
 * translations read from an encrypted DataSet file, the DLL index, undo and redo of a combo edit,
 * the named-pipe handoff of a command line, and the hover message tip. Where the code under test
 * depends on its entry assembly, base folder or process, the test compiles a small C# program at
 * run time and runs it in its own AppDomain or mono process. Results come back through AppDomain
 * data or pipe events. Tests that write files use a fresh folder from TempDir.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using MELTAZA.ELNOREN.Data;
using MELTAZA.ELNOREN.OBCryptoLib;
using MELTAZA.ELNOREN.Tools;
using MELTAZA.ELNOREN.Tools.Undo;
using Microsoft.CSharp;
using RalleRex;
using Xunit;

namespace DataStation6.Tests
{
    public class SharedToolsTests
    {
        /// <summary>
        /// Creates a new folder under the system temp path, named by a fresh GUID, and returns its
        /// full path, so each caller starts with an empty directory of its own; nothing removes it
        /// afterwards.
        /// </summary>
        static string TempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        [Fact]
        public void AesEncryptsAndDecryptsStringAndFile()
        {
            // The derived key is held inside OBAesCrypto and used by every following Encrypt and
            // Decrypt call, so it must come first; the later key call with another password
            // replaces it for the calls after that.
            OBAesCrypto.AesKeyGenerator("test-password", "test-salt");
            string cipher = OBAesCrypto.EncryptString("Müller, 3 Paar Schuhe", Encoding.UTF8);
            Assert.NotEqual("Müller, 3 Paar Schuhe", cipher);
            Assert.Equal("Müller, 3 Paar Schuhe", OBAesCrypto.DecryptString(cipher, Encoding.UTF8));

            string file = Path.Combine(TempDir(), "data.aes");
            // SaveFile writes the encrypted byte array and ReadFile hands it back to
            // DecryptString, so the round trip covers the byte-array path and the file, not only
            // strings.
            OBCryptoBase.SaveFile(file, OBAesCrypto.EncryptByteArray(Encoding.UTF8.GetBytes("file content")));
            Assert.Equal("file content", OBAesCrypto.DecryptString(OBCryptoBase.ReadFile(file), Encoding.UTF8));

            // another password does not give the text back
            OBAesCrypto.AesKeyGenerator("other-password", "test-salt");
            // The test passes only if DecryptString returns some value under the wrong key rather
            // than throwing, and that value differs from the plain text.
            Assert.NotEqual("Müller, 3 Paar Schuhe", OBAesCrypto.DecryptString(cipher, Encoding.UTF8));
        }

        [Fact]
        public void DesEncryptsAndDecryptsStringAndDataSetFile()
        {
            // Unlike AES, DES needs no key call first, and string encryption yields a byte array
            // rather than a string.
            byte[] cipher = OBDesCrypto.EncryptString("patient 42");
            Assert.Equal("patient 42", OBDesCrypto.DecryptString(cipher));

            var ds = new DataSet("Export");
            DataTable t = ds.Tables.Add("Patients");
            t.Columns.Add("Name");
            t.Rows.Add("Muster");
            string file = Path.Combine(TempDir(), "export.dat");
            OBDesCrypto.EncryptDataSet(file, ds);

            // Reading the file as text shows that the row value is not stored in readable form.
            Assert.DoesNotContain("Muster", File.ReadAllText(file));
            // The second argument names the data set expected in the file, here "Export", the name
            // the set was built with.
            Assert.Equal("Muster", OBDesCrypto.DecryptDataSet(file, "Export").Tables["Patients"].Rows[0]["Name"]);
            // the file header must match the code asked for
            Assert.Null(OBDesCrypto.DecryptDataSet(file, "Import"));
        }

        [Fact]
        public void RsaKeyPairThatCannotBeWrittenOrReadFails()
        {
            string missing = Path.Combine(TempDir(), "missing");
            // The folder "missing" is never created, so writing a key pair into it and reading a
            // private key from it must both raise some IOException subtype; ThrowsAny also accepts
            // derived types such as DirectoryNotFoundException.
            Assert.ThrowsAny<IOException>(() => OBRsaCrypto.KeyGenerator(Path.Combine(missing, "public.xml"), Path.Combine(missing, "private.xml")));
            Assert.ThrowsAny<IOException>(() => OBRsaCrypto.DecryptText(Path.Combine(missing, "private.xml"), new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void Md5HashOfNoTextFails()
        {
            // the stored form of a personal password stays the same
            Assert.Equal("5F9706BFAF87B74CDA08AE7B830DC6D0", OBHash.CalcMD5HashAsHex("password"));
            // no text gives no empty hash, which would match an empty stored value
            Assert.Throws<ArgumentNullException>(() => OBHash.CalcMD5HashAsHex(null));
        }

        /// <summary>
        /// Writes the file Translations reads: a DataSet and a table, both named "Texts", with a
        /// long TextID key and one column per language. Row 101 has an empty German text, which
        /// exercises the fallback.
        /// </summary>
        static string WriteTextDatabase()
        {
            var ds = new DataSet("Texts");
            DataTable t = ds.Tables.Add("Texts");
            t.Columns.Add("TextID", typeof(long));
            t.Columns.Add("English");
            t.Columns.Add("Deutsch");
            t.Rows.Add(100L, "Patient", "Patientin");
            t.Rows.Add(101L, "Device", "");
            // the text database is a BinaryFormatter DataSet under DES, with the key the code holds
            string file = Path.Combine(TempDir(), "texts" + Guid.NewGuid().ToString("N") + ".dat");
            // DES takes an 8-byte key and an 8-byte IV, so both byte arrays must be exactly that
            // long.
            using (var des = new DESCryptoServiceProvider { Key = Encoding.ASCII.GetBytes("CHANGEME"), IV = Encoding.ASCII.GetBytes("CHANGEME") })
            using (var fs = File.Create(file))
            using (var cs = new CryptoStream(fs, des.CreateEncryptor(), CryptoStreamMode.Write))
            {
                // The CryptoStream is disposed at the end of the using block, which writes the
                // final padded block; reading the file before then would find it cut short.
                new BinaryFormatter().Serialize(cs, ds);
            }
            return file;
        }

        [Fact]
        public void TranslationsLookUpTextByKeyAndLanguage()
        {
            // The second argument is the language that the GetTranslation overload without a
            // language argument uses.
            var translations = new Translations(WriteTextDatabase(), "English");
            bool found;

            // found tells whether the database supplied the text; a hit sets it true.
            Assert.Equal("Patient", translations.GetTranslation(100, "default", out found));
            Assert.True(found);
            Assert.Equal("Patientin", translations.GetTranslation(100, "default", "Deutsch", out found));
            Assert.True(found);

            // a missing key or an empty text answers the default text
            Assert.Equal("Kunde", translations.GetTranslation(999, "Kunde", out found));
            Assert.False(found);
            // Trace: id 101 exists, but its Deutsch value is "", so the default "Gerät" comes back
            // and found is false.
            Assert.Equal("Gerät", translations.GetTranslation(101, "Gerät", "Deutsch", out found));
            Assert.False(found);

            // a language the database lacks answers "#id: default"
            Assert.Equal("#100: Patient", translations.GetTranslation(100, "Patient", "Klingon", out found));
            // The languages are the table's columns other than TextID, in column order.
            Assert.Equal(new[] { "English", "Deutsch" }, translations.GetAvailableLanguages());

            // built from a loaded data set, the languages come from that set
            var loaded = new DataSet("Texts");
            DataTable texts = loaded.Tables.Add("Texts");
            texts.Columns.Add("TextID", typeof(long));
            texts.Columns.Add("English");
            // This constructor takes an already loaded set, so it needs no file and no default
            // language.
            Assert.Equal(new[] { "English" }, new Translations(loaded).GetAvailableLanguages());
        }

        /// <summary>
        /// Compiles an empty class into Orthosis.dll in the given folder with the given
        /// AssemblyFileVersion, so several copies share one file name and differ only in file
        /// version, which is what the index compares.
        /// </summary>
        static string CompileLibrary(string folder, string fileVersion)
        {
            Directory.CreateDirectory(folder);
            var options = new CompilerParameters { OutputAssembly = Path.Combine(folder, "Orthosis.dll") };
            string source = "[assembly: System.Reflection.AssemblyFileVersion(\"" + fileVersion + "\")] public class Orthosis {}";
            // CompileAssemblyFromSource reports failures in Errors rather than throwing, so this
            // assert is the only check that the dll was built.
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options, source).Errors.HasErrors);
            return options.OutputAssembly;
        }

        // the index reads its configuration (exclusions.xml) beside the entry assembly, so it runs
        // in a domain started from a program in the root, as in DataStation; args[1] holds the
        // machine settings as name=value;...
        const string Indexer = @"
            class Indexer {
                static void Main(string[] args) {
                    var settings = new MELTAZA.ELNOREN.Tools.ApplicationSettings(args[0], args[0], ""DSFrameworkManager.config"");
                    foreach (string setting in args[1].Split(';')) settings.SetMachineSetting(setting.Split('=')[0], setting.Split('=')[1]);
                    var manager = new MELTAZA.ELNOREN.Tools.DllIndexManager(settings, new System.IO.DirectoryInfo(args[0]), null);
                    manager.StartIndexer();
                    while (manager.IsExecuting) System.Threading.Thread.Sleep(20);
                    manager.DllIndexer.LoadIndex();
                    var found = new string[(args.Length - 2) / 2];
                    for (int i = 0; i < found.Length; i++) found[i] = manager.DllIndexer.GetFileName(args[2 + 2 * i], args[3 + 2 * i]);
                    System.AppDomain.CurrentDomain.SetData(""found"", found);
                }
            }";

        /// <summary>
        /// args[0] is the folder to index and also where indexer.exe is written, args[1] holds the
        /// settings, and the rest are name and version pairs. The domain's base is the library's
        /// folder, so DllIndexManager resolves. GetData must run before Unload, because the data
        /// set by Main goes away with the domain.
        /// </summary>
        static string[] RunIndexer(params string[] args)
        {
            string dll = typeof(DllIndexManager).Assembly.Location;
            var options = new CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Xml.dll", dll }, Path.Combine(args[0], "indexer.exe")) { GenerateExecutable = true };
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options, Indexer).Errors.HasErrors);
            AppDomain domain = AppDomain.CreateDomain("indexer", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(dll) });
            try
            {
                domain.ExecuteAssembly(options.OutputAssembly, args);
                return (string[])domain.GetData("found");
            }
            finally
            {
                // Unloading in finally releases the domain and its loaded assemblies even when the
                // indexer or an assert throws.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void DllIndexFindsTheNewestVersionOfAName()
        {
            string root = TempDir();
            string v1 = CompileLibrary(Path.Combine(root, "v1"), "1.2.0.0");
            string v2 = CompileLibrary(Path.Combine(root, "v2"), "1.10.0.0");
            string v3 = CompileLibrary(Path.Combine(root, "sub", "v3"), "1.9.5.0");

            // no version that high: the newest; the exact version asked; else the next higher one
            Assert.Equal(new[] { v2, v1, v3, "" },
                RunIndexer(root, "UseLatestDll=false", "Orthosis.dll", "2.0.0.0", "Orthosis.dll", "1.2.0.0", "Orthosis.dll", "1.9", "Missing.dll", "1.0.0.0"));
            // the machine setting UseLatestDll always gives the newest
            Assert.Equal(new[] { v2 }, RunIndexer(root, "UseLatestDll=true", "Orthosis.dll", "1.2.0.0"));
            // an excluded name gives the path of its exclusion, also with the session cache on
            File.WriteAllText(Path.Combine(root, "exclusions.xml"), "<Exclusions><Dll><OriginalFileName>Orthosis.dll</OriginalFileName><Path>" + v3 + "</Path></Dll></Exclusions>");
            Assert.Equal(new[] { v3, v3 }, RunIndexer(root, "UseExclusions=true;UseSessionCache=true;WriteIndexToFile=true", "Orthosis.dll", "2.0.0.0", "Orthosis.dll", "2.0.0.0"));
        }

        [Fact]
        public void UndoAndRedoAComboEdit()
        {
            using (var combo = new OBComboBox())
            {
                combo.Items.AddRange(new object[] { "Left", "Right", "Both" });
                combo.SelectedItem = "Left";
                // StoreCurrentValue records "Left" as the prior value, so the change to "Right"
                // gives ComboValidateCommand something to record.
                combo.StoreCurrentValue();
                combo.SelectedItem = "Right";

                var manager = new CommandManager();
                int executed = 0;
                manager.UndoableCommandExecuted += (s, e) => executed++;
                manager.ExecuteCommand(new ComboValidateCommand(combo));
                // The event fires once for each command that enters the history, so the counter
                // counts recorded edits.
                Assert.Equal(1, executed);

                manager.Undo();
                Assert.Equal("Left", combo.SelectedItem);
                manager.Redo();
                Assert.Equal("Right", combo.SelectedItem);
                manager.Undo();
                Assert.Equal("Left", combo.SelectedItem);

                // an unchanged selection does not enter the history
                combo.StoreCurrentValue();
                // After the undo, the selection is "Left" and was just stored, so the next command
                // sees no change: the counter stays at 1 even though the history was cleared.
                manager.Clear();
                manager.ExecuteCommand(new ComboValidateCommand(combo));
                Assert.Equal(1, executed);

                // a new edit after an undo leaves the undone one nothing to redo
                combo.SelectedItem = "Right";
                manager.ExecuteCommand(new ComboValidateCommand(combo));
                manager.Undo();
                combo.SelectedItem = "Both";
                manager.ExecuteCommand(new ComboValidateCommand(combo));
                // The "Both" edit came after an undo, so the undone "Right" edit is gone and Redo
                // has nothing to apply; the selection stays "Both".
                manager.Redo();
                Assert.Equal("Both", combo.SelectedItem);
            }
        }

        [Fact]
        public void CommandLineGoesToTheRunningInstanceOverThePipe()
        {
            // the second instance, as DataStation's SendCommandLineArguments does it; the running
            // instance's process name is read as the second process sees it
            const string client = @"
                class Client {
                    static void Main(string[] args) {
                        var text = new System.Text.StringBuilder();
                        for (int i = 2; i < args.Length; i++) text.AppendLine(args[i]);
                        string running = System.Diagnostics.Process.GetProcessById(int.Parse(args[0])).ProcessName;
                        var c = new RalleRex.OBPipeClient(""WelrozoPipeServer"", running, args[1]);
                        c.SendMessage(text.ToString());
                        c.Dispose();
                    }
                }";
            string dir = TempDir();
            string dll = typeof(OBPipeClient).Assembly.Location;
            // System.Core.dll holds the named pipe types on .NET Framework, and the library path
            // lets the client bind to OBPipeClient.
            var options = new CompilerParameters(new[] { "System.dll", "System.Core.dll", dll }, Path.Combine(dir, "client.exe")) { GenerateExecutable = true };
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, client);
            Assert.False(compiled.Errors.HasErrors);

            // DataStation names the pipe after the user's SID, which Mono does not give: a unique name stands in
            string pipeName = Guid.NewGuid().ToString("N");
            var received = new List<string>();
            // Each NewMessage releases the semaphore once, so each launch can wait for exactly its
            // own message.
            var done = new SemaphoreSlim(0);
            System.ComponentModel.BackgroundWorker worker;
            using (var server = new OBPipeServer())
            {
                server.NewMessage += (s, e) => { received.Add(e.Message); done.Release(); };
                server.StartServer(pipeName);
                // The private pipeWorker is read by reflection so that, after Dispose, the test
                // can check that its background loop stops.
                worker = (System.ComponentModel.BackgroundWorker)typeof(OBPipeServer).GetField("pipeWorker", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(server);

                // a second start later sends its command line to the same running instance
                foreach (string file in new[] { "patient.bd6", "job.bd6" })
                {
                    // The client gets this process's id, from which it reads the process name,
                    // then the pipe name, then "-open" and a file; it joins args from index 2 with
                    // AppendLine, giving the strings expected below.
                    var start = new ProcessStartInfo("mono", "\"" + options.OutputAssembly + "\" " + Process.GetCurrentProcess().Id + " " + pipeName + " -open " + file)
                    {
                        UseShellExecute = false
                    };
                    // MONO_PATH lets the child process load the RalleRex assembly from beside the
                    // library.
                    start.EnvironmentVariables["MONO_PATH"] = Path.GetDirectoryName(dll);
                    using (Process p = Process.Start(start))
                    {
                        // The client may exit before the server thread raises NewMessage, so the
                        // test waits for the exit and then separately for the message.
                        Assert.True(p.WaitForExit(30000));
                    }
                    Assert.True(done.Wait(10000));
                }
            }
            // The messages arrive in launch order because each launch waits for its message before
            // the next one starts.
            Assert.Equal(new[] { "-open" + Environment.NewLine + "patient.bd6" + Environment.NewLine, "-open" + Environment.NewLine + "job.bd6" + Environment.NewLine }, received);
            // the disposed server's worker ends and does not start again
            Assert.True(SpinWait.SpinUntil(() => !worker.IsBusy, 5000));
            Thread.Sleep(200);
            // The worker is checked again after a pause, which catches a worker that restarts
            // after briefly reporting idle.
            Assert.False(worker.IsBusy);

            // a server that names itself otherwise gets no message, and the client lets it go
            string otherPipe = Guid.NewGuid().ToString("N");
            // A raw pipe server answers with the name "OtherServer" instead of the name the client
            // expects, "WelrozoPipeServer".
            using (var other = new System.IO.Pipes.NamedPipeServerStream(otherPipe))
            using (var c = new OBPipeClient("WelrozoPipeServer", Process.GetCurrentProcess().ProcessName, otherPipe))
            {
                var reply = System.Threading.Tasks.Task.Run(() =>
                {
                    other.WaitForConnection();
                    var stream = new StreamString(other);
                    stream.WriteString("OtherServer");
                    return stream.ReadString();
                });
                c.SendMessage("-open patient.bd6");
                Assert.True(reply.Wait(10000));
                // The fake server must read back an empty string, meaning no command line reached
                // it, and the ten-second wait shows the client did not hang on the mismatch.
                Assert.Equal("", reply.Result);
            }
        }

        class HoverBox : System.Windows.Forms.TextBox
        {
            /// <summary>
            /// Exposes the protected OnMouseHover, so the test can raise a hover without a mouse.
            /// </summary>
            public void Hover() { OnMouseHover(EventArgs.Empty); }
        }

        /// <summary>
        /// Finds the tip form by its type name among the open forms and returns null when none is
        /// open.
        /// </summary>
        static System.Windows.Forms.Form OpenTip()
        {
            foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
                if (f.GetType().Name == "OBMsgForm")
                    return f;
            return null;
        }

        [Fact]
        public void MessageTipOpensOnHoverWithItsTextAndNoneOnceTheTextIsCleared()
        {
            using (var owner = new System.Windows.Forms.Form())
            {
                var box = new HoverBox();
                owner.Controls.Add(box);
                owner.Show();
                var tip = new OBMsgTip { ShowTitleBar = true };
                tip.SetOBMsgTip(box, "The patient ID must not be empty.");

                // the tip form reads its image list from its resources when it is created
                box.Hover();
                System.Windows.Forms.Form shown = OpenTip();
                Assert.NotNull(shown);
                // The text label is looked up by its control name on the tip form.
                Assert.Equal("The patient ID must not be empty.", shown.Controls["lblShowText"].Text);
                shown.Close();
                // DoEvents processes the close, so the form leaves OpenForms before the next
                // lookup.
                System.Windows.Forms.Application.DoEvents();

                tip.SetOBMsgTip(box, "");
                box.Hover();
                // After the text is set to empty, a hover must open no tip form.
                Assert.Null(OpenTip());
            }
        }
    }
}
