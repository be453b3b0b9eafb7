/*
 * Drives the LA2R3ACYCLICSAMPLE window through its controls, against a stubs/lanio-unit process
 * that is given a file of readings and prints what happens on its standard output. Each test gets
 * a new window and may start a Unit with readings. It then sets the address and the CONNECT,
 * CYCLICTIME and CYCLICTRANSMIT controls, and checks either the message box text that Message
 * captures or the AI1–AI3 boxes that Changes samples. Unit.Said lets a test wait until the process
 * has printed a given line before it asserts. Dispose kills the process and deletes the readings
 * file, so the next test's unit can listen again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The unit stand-in listens on one fixed port, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LA2R3AcyclicsampleCsharp.Tests
{
    /// <summary>
    /// Runs the unit stand-in (stubs/lanio-unit) on readings that the test gives.
    /// </summary>
    sealed class Unit : IDisposable
    {
        /// <summary>
        /// Holds the readings one per line and is passed to the process as its argument.
        /// </summary>
        private readonly string file = Path.GetTempFileName();
        /// <summary>
        /// Filled by the OutputDataReceived handler on another thread and drained by Said, so it
        /// must be a thread-safe collection.
        /// </summary>
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        private readonly Process process;

        /// <summary>
        /// Returns only after the process prints a line starting with "listening", so no test
        /// connects before the unit is ready.
        /// </summary>
        public Unit(params string[] readings)
        {
            File.WriteAllLines(file, readings);
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs parent directories from the test's base directory until stubs/lanio-unit is
            // found.
            while (!File.Exists(Path.Combine(dir, "stubs", "lanio-unit")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            process = Process.Start(new ProcessStartInfo(Path.Combine(dir, "stubs", "lanio-unit"), file)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Null Data marks the end of the stream and is skipped; the handler is attached before
            // BeginOutputReadLine so no line is missed.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            Said("listening");
        }

        /// <summary>Waits for the unit to print a line that starts with text.</summary>
        public void Said(string text)
        {
            string line;
            // Each wait lasts up to 5000 ms. Lines that don't match are thrown away, so a later
            // Said never sees lines an earlier call passed over.
            while (lines.TryTake(out line, 5000))
            {
                if (line.StartsWith(text))
                    return;
            }
            // Reached when no line arrives within 5 s of the previous one.
            throw new Exception("the unit did not say " + text);
        }

        public void Stop()
        {
            // Kill would throw on a process that has already exited.
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        public void Dispose()
        {
            // Stops the process before the readings file is deleted.
            Stop();
            File.Delete(file);
        }
    }

    public class WindowTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets a fresh window.
        /// </summary>
        private readonly LA2R3ACYCLICSAMPLE window = new LA2R3ACYCLICSAMPLE();

        public WindowTests()
        {
            window.Show();
        }

        public void Dispose()
        {
            window.Dispose();
        }

        /// <summary>
        /// Searches nested controls too; indexing [0] throws if no control has the name.
        /// </summary>
        private T Find<T>(string name) where T : Control
        {
            return (T)window.Controls.Find(name, true)[0];
        }

        /// <summary>Runs the action and returns the text of the message box it shows, which is
        /// closed; null when it shows none.</summary>
        private static string Message(Action action)
        {
            string text = null;
            // A Forms timer ticks only while a message loop runs on this thread, here the modal
            // loop of a message box the action opens. If no box opens, the timer is disposed
            // without ticking and text stays null.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    // A message box is recognised by its private instance field msgbox_text; the
                    // first such open form is taken.
                    FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (field != null)
                    {
                        text = (string)field.GetValue(form);
                        // Closing the box ends its modal loop, so action returns.
                        form.Close();
                        return;
                    }
                }
            };
            timer.Start();
            action();
            // Disposed so the timer cannot close a box in a later call.
            timer.Dispose();
            return text;
        }

        private void ConnectAndSet(int cyclictime)
        {
            Find<TextBox>("IPADDRESS").Text = "127.0.0.1";
            Find<CheckBox>("CONNECT").Checked = true;
            // This is a list index, not seconds; the tests' comments tie index 1 to 0.1 s and
            // index 3 to 0.5 s.
            Find<ComboBox>("CYCLICTIME").SelectedIndex = cyclictime;
            Assert.Null(Message(() => Find<Button>("CYCLICTIME_SET").PerformClick()));
        }

        private string Shown()
        {
            // A reading "1 2 3 4 5" shows as "1 2 3".
            return Find<TextBox>("AI1").Text + " " + Find<TextBox>("AI2").Text + " " + Find<TextBox>("AI3").Text;
        }

        /// <summary>Pumps the window until AI1-AI3 have changed count times or the seconds are
        /// up; returns what they showed, with the seconds since this call.</summary>
        private List<Tuple<double, string>> Changes(int count, double seconds = 15)
        {
            var changes = new List<Tuple<double, string>>();
            string last = Shown();
            var clock = Stopwatch.StartNew();
            // Returns fewer than count entries when the time runs out first.
            while (changes.Count < count && clock.Elapsed.TotalSeconds < seconds)
            {
                // Processes pending window messages so the window can update its boxes while this
                // loop runs on the UI thread.
                Application.DoEvents();
                // Only a change of text counts, so two equal readings in a row count as one
                // change.
                if (Shown() != last)
                {
                    last = Shown();
                    changes.Add(Tuple.Create(clock.Elapsed.TotalSeconds, last));
                }
                Thread.Sleep(2);
            }
            return changes;
        }

        [Fact]
        public void WindowOpensWithReplacementLibrary()
        {
            Assert.True(window.Visible);
        }

        [Fact]
        public void ConnectTickedConnectsAndUntickedDisconnects()
        {
            using (var unit = new Unit("1 2 3 4 5"))
            {
                var connect = Find<CheckBox>("CONNECT");
                Find<TextBox>("IPADDRESS").Text = "127.0.0.1";
                Assert.Null(Message(() => connect.Checked = true));
                // Blocks until the unit reports the connection.
                unit.Said("connect");
                Assert.True(connect.Checked);
                var cyclic = Find<CheckBox>("CYCLICTRANSMIT");
                cyclic.Checked = true;
                // Unticking CONNECT is expected to untick CYCLICTRANSMIT as well, which is checked
                // after the unit reports the close.
                connect.Checked = false;
                unit.Said("close");
                Assert.False(cyclic.Checked);
            }
        }

        [Fact]
        public void ConnectWithEmptyAddressOrNoUnitSaysConnectError()
        {
            var connect = Find<CheckBox>("CONNECT");
            // An empty address and a correct address with no unit running must both fail the same
            // way.
            foreach (string address in new[] { "", "127.0.0.1" })
            {
                Find<TextBox>("IPADDRESS").Text = address;
                Assert.Equal("Connect error", Message(() => connect.Checked = true));
                Assert.False(connect.Checked);
            }
        }

        [Fact]
        public void ReadingsComeAtTheIntervalSet()
        {
            using (new Unit("1 2 3 4 5", "6 7 8 9 10"))
            {
                ConnectAndSet(3); // 0.5sec; the unit starts at 1sec
                Find<CheckBox>("CYCLICTRANSMIT").Checked = true;
                List<Tuple<double, string>> changes = Changes(4);
                Assert.Equal(4, changes.Count);
                // Three intervals lie between the first and fourth change. Changes at 1.0, 1.5,
                // 2.0 and 2.5 s give (2.5 − 1.0) / 3 = 0.5.
                Assert.InRange((changes[3].Item1 - changes[0].Item1) / 3, 0.4, 0.7);
            }
        }

        [Fact]
        public void CyclicTransmitShowsReadingsInOrderUntilUnticked()
        {
            using (new Unit("1 2 3 4 5", "6 7 8 9 10", "11 12 13 14 15"))
            {
                ConnectAndSet(1); // 0.1sec
                var cyclic = Find<CheckBox>("CYCLICTRANSMIT");
                Assert.Null(Message(() => cyclic.Checked = true));
                // After the last reading the unit starts again from the first.
                Assert.Equal(new[] { "1 2 3", "6 7 8", "11 12 13", "1 2 3" }, Changes(4).Select(c => c.Item2));
                cyclic.Checked = false;
                // At most the reading already under way still shows.
                Assert.InRange(Changes(3, 1).Count, 0, 1);
            }
        }

        [Fact]
        public void ClosingTheWindowWhileTransmittingClosesTheConnectionAndEndsTheLibrary()
        {
            using (var unit = new Unit("1 2 3 4 5", "6 7 8 9 10"))
            {
                // Index 0, the first entry in the interval list.
                ConnectAndSet(0);
                Find<CheckBox>("CYCLICTRANSMIT").Checked = true;
                // The window must show two readings before it is closed.
                Assert.Equal(2, Changes(2).Count);
                // A second Init holds the library, so the window itself must close the connection.
                FENBERIO.LALanio.Init();
                window.Close();
                // Proves the window's closing sent a close to the unit.
                unit.Said("close");
                // Balances the extra Init above.
                FENBERIO.LALanio.End();
                // Once the window's End has run too, the library takes no connection.
                Assert.Equal(-1, FENBERIO.LALanio.ConnectDirect("127.0.0.1", 2000));
            }
        }

        [Fact]
        public void ErrorValueShowsErrorInAllThreeBoxes()
        {
            // The window must show this reading as error in all three boxes.
            using (new Unit("134217728 1 2 3 4"))
            {
                ConnectAndSet(0);
                Find<CheckBox>("CYCLICTRANSMIT").Checked = true;
                Assert.Equal(new[] { "error error error" }, Changes(1).Select(c => c.Item2));
            }
        }

        [Fact]
        public void SetAndCyclicTransmitWhileDisconnectedSayNotConnected()
        {
            // With no connection, both the set button and the tick must answer "not connected".
            Find<ComboBox>("CYCLICTIME").SelectedIndex = 4;
            Assert.Equal("not connected", Message(() => Find<Button>("CYCLICTIME_SET").PerformClick()));
            Assert.Equal("not connected", Message(() => Find<CheckBox>("CYCLICTRANSMIT").Checked = true));
        }

        [Fact]
        public void SetAndStartFailWhenTheUnitIsGone()
        {
            using (var unit = new Unit("1 2 3 4 5"))
            {
                ConnectAndSet(4);
                // Killing the unit after a connection succeeded makes the following calls fail on
                // a connection that had worked.
                unit.Stop();
                Assert.Equal("CyclicTime Set error", Message(() => Find<Button>("CYCLICTIME_SET").PerformClick()));
                var cyclic = Find<CheckBox>("CYCLICTRANSMIT");
                Assert.Equal("Cyclic Start error", Message(() => cyclic.Checked = true));
                // A failed start leaves the box unticked.
                Assert.False(cyclic.Checked);
            }
        }
    }
}
