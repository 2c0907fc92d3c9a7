/*
 * Test helpers that start the slip screen with fresh sample data and drive it by calling the
 * protected key handler, setting text, and answering modal boxes from a WinForms timer. The tests
 * run one at a time because they share the static state in modMT0302, the last started form, and
 * Application.OpenForms. Grid adds slip-line helpers on top of Ui.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MT0302;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MT0302.Tests
{
    /// <summary>Starts the screen as Main does, against the sample data, and drives it as a user would.</summary>
    static class Ui
    {
        /// <summary>
        /// Lets the reflection helpers reach members of any access level, both static and instance.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Holds the most recently started form so the next Start can close it first.
        /// </summary>
        static frmMT0302 last;

        public static frmMT0302 Start(string pgm = "MT0302")
        {
            // The close runs inside Boxes so that any box it raises is answered instead of
            // blocking.
            if (last != null && !last.IsDisposed) Boxes(() => last.Close());
            // The program name is passed as the argument array, the way Main would receive it.
            modMT0302.subInit(new[] { pgm });
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "db", "sample.sql"))) dir = Path.GetDirectoryName(dir);
            modMT0302.gobjCommDB.pfcExecute(File.ReadAllText(Path.Combine(dir, "db", "sample.sql")));
            var frm = new frmMT0302();
            frm.Show();
            frm.Activate();
            // Lets pending load and activation events run before a test reads any controls.
            Application.DoEvents();
            return last = frm;
        }

        public static void Key(Control ctl, Keys key)
        {
            // Calls the protected Control.OnKeyDown through reflection, so the control's key
            // handlers run without a real keystroke or focus. DoEvents then runs whatever work the
            // key posted.
            typeof(Control).GetMethod("OnKeyDown", Any).Invoke(ctl, new object[] { new KeyEventArgs(key) });
            Application.DoEvents();
        }

        /// <summary>Types into a box and presses Enter.</summary>
        public static void Enter(Control ctl, string text)
        {
            ctl.Focus();
            ctl.Text = text;
            Key(ctl, Keys.Return);
        }

        /// <summary>Runs act, answering each message box with answer; returns their texts.</summary>
        public static List<string> Boxes(Action act, DialogResult answer = DialogResult.OK)
        {
            var texts = new List<string>();
            // The timer ticks every 50 ms on the UI thread and keeps ticking while act waits in a
            // modal box, because the modal loop still pumps messages.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Finds message boxes by their form type name and reads their text from the
                // private msgbox_text field. The list is copied before the loop, because setting
                // DialogResult closes the box.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.Add((string)f.GetType().GetField("msgbox_text", Any).GetValue(f));
                    f.DialogResult = answer;
                }
            };
            timer.Start();
            // DoEvents runs while the timer is still on, so boxes raised by posted work are
            // answered too.
            try { act(); Application.DoEvents(); }
            finally { timer.Stop(); }
            return texts;
        }

        /// <summary>Runs act while the dialog titled title is filled by fill (null: cancelled).</summary>
        public static void Dialog(string title, Action<Form> fill, Action act)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Text == title && x.Visible);
                if (f == null) return;
                // The timer stops at the first match, so fill runs once; a null fill cancels the
                // dialog.
                timer.Stop();
                if (fill == null) f.DialogResult = DialogResult.Cancel; else fill(f);
            };
            timer.Start();
            try { act(); } finally { timer.Stop(); }
        }

        /// <summary>
        /// These reflection helpers throw when no member has the given name.
        /// </summary>
        public static T Field<T>(object obj, string name) => (T)obj.GetType().GetField(name, Any).GetValue(obj);
        public static void SetField(object obj, string name, object value) => obj.GetType().GetField(name, Any).SetValue(obj, value);
        public static object Call(object obj, string name, params object[] args) => obj.GetType().GetMethod(name, Any).Invoke(obj, args);

        /// <summary>
        /// Queries go through the same gobjCommDB object the screen uses.
        /// </summary>
        public static DataTable Sql(string sql, params object[] prm) => modMT0302.gobjCommDB.pfcGetTable(sql, prm);

        /// <summary>Fills the header of a slip and presses Enter on the slip number.</summary>
        public static List<string> Header(frmMT0302 frm, string tenpo, string siire, string tanto, string ddate, string denp)
        {
            Enter(frm.txtTenpo, tenpo);
            Enter(frm.txtSiire, siire);
            Enter(frm.txtTanto, tanto);
            Enter(frm.txtDDate, ddate);
            // Only the Enter on the slip number is wrapped in Boxes, so the returned list holds
            // just the messages from that step.
            return Boxes(() => Enter(frm.txtDenp, denp));
        }
    }
}

namespace MT0302.Tests
{
    static class Grid
    {
        /// <summary>A new slip of supplier siire (store 1, staff 1) with its first line open.</summary>
        public static frmMT0302 NewSlip(string siire = "10", bool itaku = false)
        {
            var frm = Ui.Start();
            // chkItaku is set before the header is entered.
            frm.chkItaku.Checked = itaku;
            Assert.Empty(Ui.Header(frm, "1", siire, "1", "2026/12/14", ""));
            return frm;
        }

        /// <summary>Types text into the active cell and presses Enter; returns the messages (answered with answer).</summary>
        public static List<string> Type(frmMT0302 frm, string text, DialogResult answer = DialogResult.OK)
        {
            return Ui.Boxes(() =>
            {
                // The text is set on the active cell and then Enter is pressed, so the grid's
                // Enter handling commits the value and moves the cursor.
                frm.mrsMEISAI.ActiveCell.Text = text;
                Ui.Key(frm.mrsMEISAI, Keys.Return);
            }, answer);
        }

        public static string Text(frmMT0302 frm, int row, string key) => frm.mrsMEISAI[row, key].Text;
    }
}
