// Stand-in for the commercial GrapeCity ElTabelle grid (not available): a small working replacement
// on WinForms' DataGridView with only the members MT0302 calls.
// Model: one MRow (record) = one DataGridView row; the template cells are flattened into columns,
// all template-row-0 cells first (by column), then all row-1 cells (by column).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.Win.ElTabelle
{
    public enum MKeyAction { NextCell, CurrentRowInsert, FirstCell, EditReset }
    public enum EditType { Click }
    public enum MoveStatus { SpreadChanging, ArrowKey }
    public delegate void MLeaveCellEventHandler(object sender, MLeaveCellEventArgs e);

    public class MLeaveCellEventArgs : EventArgs
    {
        public MLeaveCellEventArgs(MoveStatus status) { MoveStatus = status; }
        public MoveStatus MoveStatus { get; }
        public bool Cancel { get; set; }
    }

    public class MHeader
    {
        public string Caption { get; set; }
        public Color ForeColor { get; set; }
        public Size Size { get; internal set; }
    }

    public class MTemplateCell
    {
        internal int Column, Row;
        internal string Key;
        internal MHeader Header;
        public bool CanActivate { get; set; }
    }

    public class Template
    {
        internal readonly List<MTemplateCell> List = new List<MTemplateCell>();
        public Template() { ColumnHeaders = new MHeaderList(this); Cells = new MTemplateCellList(this); }
        public MHeaderList ColumnHeaders { get; }
        public MTemplateCellList Cells { get; }

        public void AddCell(int intColumn, int intRow, string strKey, string strCaption, int intWidth, bool blnCanActivate)
        {
            List.RemoveAll(c => c.Column == intColumn && c.Row == intRow);
            List.Add(new MTemplateCell
            {
                Column = intColumn, Row = intRow, Key = strKey, CanActivate = blnCanActivate,
                Header = new MHeader { Caption = strCaption, Size = new Size(intWidth, 20) }
            });
            List.Sort((a, b) => a.Row != b.Row ? a.Row - b.Row : a.Column - b.Column);
        }

        internal MTemplateCell Find(int column, int row) =>
            List.Find(c => c.Column == column && c.Row == row)
            ?? throw new ArgumentOutOfRangeException(nameof(column), $"no template cell at [{column},{row}]");
    }

    public class MHeaderList
    {
        readonly Template t;
        internal MHeaderList(Template t) { this.t = t; }
        public MHeader this[int column, int row] => t.Find(column, row).Header;
    }

    public class MTemplateCellList
    {
        readonly Template t;
        internal MTemplateCellList(Template t) { this.t = t; }
        public MTemplateCell this[int column, int row] => t.Find(column, row);
    }

    // A cell of one record. A cell at an unknown key or row is detached: reads give null/"", writes are ignored.
    public class MCell
    {
        readonly MultiRowSheet s; readonly int r, c;
        internal MCell(MultiRowSheet s, int r, int c) { this.s = s; this.r = r; this.c = c; }
        DataGridViewCell G => r >= 0 && c >= 0 && r < s.MaxMRows && c < s.ColumnCount ? s.Rows[r].Cells[c] : null;
        bool Editing => G != null && s.IsCurrentCellInEditMode && s.EditingControl != null && s.CurrentCellAddress == new Point(c, r);

        public object Value
        {
            get { var v = G?.Value; return v == null || v is DBNull || v as string == "" ? null : v; }
            set
            {
                var g = G; if (g == null) return;
                g.Value = value;
                if (Editing) s.EditingControl.Text = MultiRowSheet.Fmt(value);
            }
        }

        public string Text
        {
            get { var g = G; return g == null ? "" : Editing ? s.EditingControl.Text : MultiRowSheet.Fmt(g.Value); }
            set { Value = value; }
        }

        public bool CanActivate
        {
            get => s.CanAct(r, c);
            set { if (G != null) s.Info(r).Can[c] = value; }
        }
    }

    public class MRow
    {
        readonly MultiRowSheet s; readonly int r;
        internal MRow(MultiRowSheet s, int r) { this.s = s; this.r = r; }
        // Explicit color wins over MRowColorPattern; Color.Empty goes back to the pattern.
        public Color BackColor
        {
            get => s.Rows[r].DefaultCellStyle.BackColor;
            set { s.Info(r).Back = value; s.Recolor(); }
        }
    }

    public class MRowList
    {
        readonly MultiRowSheet s;
        internal MRowList(MultiRowSheet s) { this.s = s; }
        public MRow this[int i] => new MRow(s, i);
    }

    public class MRowHeader
    {
        readonly MultiRowSheet s; readonly int r;
        internal MRowHeader(MultiRowSheet s, int r) { this.s = s; this.r = r; }
        public string Caption
        {
            get => s.Rows[r].HeaderCell.Value as string ?? "";
            set => s.Rows[r].HeaderCell.Value = value;
        }
    }

    public class MRowHeaderList
    {
        readonly MultiRowSheet s;
        internal MRowHeaderList(MultiRowSheet s) { this.s = s; }
        public MRowHeader this[int mrow, int column, int row] => new MRowHeader(s, mrow);
        public int GetColumnWidth(int i) => s.RowHeadersVisible ? s.RowHeadersWidth : 0;
    }

    public class MShortcuts
    {
        internal readonly Dictionary<Keys, MKeyAction[]> Map = new Dictionary<Keys, MKeyAction[]>();
        internal readonly HashSet<Keys> Pass = new HashSet<Keys>();   // keys the grid must ignore

        public void Add(Keys key, MKeyAction[] actions) { Pass.Remove(key); Map[key] = actions ?? new MKeyAction[0]; }

        // {-1} (no real action) means: the key does nothing in the grid and goes on to the form.
        public void Add(Keys key, int[] actions)
        {
            var a = (actions ?? new int[0]).Where(x => x >= 0).Select(x => (MKeyAction)x).ToArray();
            if (a.Length > 0) Add(key, a);
            else { Map.Remove(key); Pass.Add(key); }
        }
    }

    public class MultiRowSheet : DataGridView
    {
        internal class RowInfo { public Color Back; public Dictionary<int, bool> Can = new Dictionary<int, bool>(); }

        static readonly Point None = new Point(-1, -1);
        Template tpl = new Template();
        MTemplateCell[] cols = new MTemplateCell[0];
        bool[] tplCan = new bool[0];
        int pendingRows;
        bool inLeave, clickHadFocus, alternate;
        int busy;   // >0 while we switch edit mode / current cell ourselves (Mono raises Enter/Leave then)
        Point? redirect;
        Color[] pattern;
        readonly HashSet<Control> hooked = new HashSet<Control>();

        public event MLeaveCellEventHandler LeaveCell;

        public MultiRowSheet()
        {
            AllowUserToAddRows = AllowUserToDeleteRows = AllowUserToOrderColumns = false;
            AllowUserToResizeRows = AllowUserToResizeColumns = false;
            MultiSelect = false;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            EditMode = DataGridViewEditMode.EditOnEnter;
            EnableHeadersVisualStyles = false;
            ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(0, 64, 128);
            ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            RowHeaders = new MRowHeaderList(this);
            MRows = new MRowList(this);
            Shortcuts = new MShortcuts();
        }

        // ---- setup ----
        public Template Template { get => tpl; set { tpl = value ?? new Template(); ApplyTemplate(); } }
        public MHeaderList ColumnHeaders => tpl.ColumnHeaders;
        public MRowHeaderList RowHeaders { get; }
        public MRowList MRows { get; }
        public MShortcuts Shortcuts { get; }
        public bool AlternateMRowColor { get => alternate; set { alternate = value; Recolor(); } }
        public Color[] MRowColorPattern { get => pattern; set { pattern = value; Recolor(); } }
        public bool KeepHighlighted { get; set; } = true;
        public EditType EditType { get; set; }      // Click: arriving on a cell starts editing (EditOnEnter)
        public bool HighlightEditText { get; set; }
        public bool ExitOnArrows { get; set; }
        public bool AllowUserToAddMRows { get => AllowUserToAddRows; set => AllowUserToAddRows = value; }

        void ApplyTemplate()
        {
            var list = tpl.List;
            if (ColumnCount == 0 || !cols.SequenceEqual(list))
            {
                int n = MaxMRows;
                Columns.Clear();
                foreach (var c in list)
                    Columns.Add(new DataGridViewTextBoxColumn
                    {
                        Name = c.Key, MinimumWidth = 2, Width = Math.Max(2, c.Header.Size.Width),
                        Visible = c.Header.Size.Width > 0, SortMode = DataGridViewColumnSortMode.NotSortable
                    });
                cols = list.ToArray();
                pendingRows = n;
                if (ColumnCount > 0) MaxMRows = n;
            }
            tplCan = cols.Select(c => c.CanActivate).ToArray();
            for (int i = 0; i < cols.Length; i++)
            {
                Columns[i].HeaderText = cols[i].Header.Caption;
                Columns[i].HeaderCell.Style.ForeColor = cols[i].Header.ForeColor;
            }
            Invalidate();
        }

        // ---- records ----
        public int MaxMRows
        {
            get => ColumnCount == 0 ? pendingRows : Rows.Count - (AllowUserToAddRows ? 1 : 0);
            set
            {
                value = Math.Max(0, value);
                if (ColumnCount == 0) { pendingRows = value; return; }
                if (CurrentCellAddress.Y >= value) { Commit(); CurrentCell = null; }
                if (MaxMRows < value) Rows.Add(value - MaxMRows);
                while (MaxMRows > value) Rows.RemoveAt(MaxMRows - 1);
                Recolor();
                FixCurrent();
            }
        }

        internal RowInfo Info(int r)
        {
            var row = Rows[r];
            return (RowInfo)(row.Tag ?? (row.Tag = new RowInfo()));
        }

        internal void Recolor()
        {
            for (int i = 0; i < MaxMRows; i++)
            {
                var b = Info(i).Back;
                if (b.IsEmpty && alternate && pattern != null && pattern.Length > 0) b = pattern[i % pattern.Length];
                Rows[i].DefaultCellStyle.BackColor = b;
            }
        }

        internal bool CanAct(int r, int c)
        {
            if (r < 0 || c < 0 || r >= MaxMRows || c >= ColumnCount || !Columns[c].Visible) return false;
            return (Rows[r].Tag as RowInfo)?.Can.TryGetValue(c, out var b) == true ? b : tplCan[c];
        }

        // ---- cells ----
        int KeyCol(string key) => Array.FindIndex(cols, c => c.Key == key);
        public MCell this[int mrow, string key] => new MCell(this, mrow, KeyCol(key));
        public MCell ActiveCell => new MCell(this, CurrentCellAddress.Y, CurrentCellAddress.X);
        public int ActiveMRowIndex => CurrentCellAddress.Y;

        public string ActiveCellKey
        {
            get => CurrentCellAddress.X >= 0 && CurrentCellAddress.X < cols.Length ? cols[CurrentCellAddress.X].Key : "";
            set
            {
                int c = KeyCol(value);
                Go(() => { int r = Math.Max(0, ActiveMRowIndex); return CanAct(r, c) ? new Point(c, r) : None; },
                   MoveStatus.SpreadChanging, true);
            }
        }

        internal static string Fmt(object v) =>
            v == null || v is DBNull ? "" :
            v is decimal d ? d.ToString(d == decimal.Truncate(d) ? "#,##0" : "#,##0.##") : v.ToString();

        // ---- actions ----
        public void KeyAction(MKeyAction a)
        {
            switch (a)
            {
                case MKeyAction.NextCell: Go(() => Step(1), MoveStatus.SpreadChanging, true, true); break;
                case MKeyAction.FirstCell: Go(() => First(Math.Max(0, ActiveMRowIndex)), MoveStatus.SpreadChanging, true); break;
                case MKeyAction.EditReset: Commit(false); break;
                case MKeyAction.CurrentRowInsert: InsertRecord(); break;
            }
        }

        void InsertRecord()
        {
            if (ColumnCount == 0) return;
            var p = CurrentCellAddress;
            int r = Math.Max(0, p.Y);
            Commit();
            Rows.Insert(r, 1);
            Recolor();
            var t = CanAct(r, p.X) ? new Point(p.X, r) : First(r);
            if (t.Y >= 0) SetCur(t);
            StartEdit(false);
        }

        Point First(int r)
        {
            for (int c = 0; c < ColumnCount; c++) if (CanAct(r, c)) return new Point(c, r);
            return None;
        }

        // next/previous activatable cell in flattened order, across records
        Point Step(int dir)
        {
            var p = CurrentCellAddress; int n = ColumnCount, total = MaxMRows * n;
            int i = p.Y < 0 ? (dir > 0 ? -1 : total) : p.Y * n + p.X;
            for (i += dir; i >= 0 && i < total; i += dir) if (CanAct(i / n, i % n)) return new Point(i % n, i / n);
            return None;
        }

        Point Side(int dir)
        {
            var p = CurrentCellAddress; if (p.Y < 0) return First(0);
            for (int c = p.X + dir; c >= 0 && c < ColumnCount; c += dir) if (CanAct(p.Y, c)) return new Point(c, p.Y);
            return None;
        }

        Point Vert(int dir)
        {
            var p = CurrentCellAddress; if (p.Y < 0) return First(0);
            for (int r = p.Y + dir; r >= 0 && r < MaxMRows; r += dir) if (CanAct(r, p.X)) return new Point(p.X, r);
            return None;
        }

        // The one place the cursor moves: raises LeaveCell on the old cell, honours Cancel and redirects.
        void Go(Func<Point> target, MoveStatus st, bool raise, bool evenIfNone = false)
        {
            if (inLeave) { var p = target(); if (p.Y >= 0) redirect = p; return; }   // redirect from a LeaveCell handler
            Point cur = CurrentCellAddress, t = target();
            if (t == cur) { StartEdit(false); return; }
            if (t.Y < 0 && !evenIfNone) return;
            if (raise && cur.Y >= 0 && LeaveCell != null)
            {
                var e = new MLeaveCellEventArgs(st);
                redirect = null; inLeave = true;
                try { LeaveCell(this, e); } finally { inLeave = false; }
                if (e.Cancel) { redirect = null; StartEdit(false); return; }
                t = redirect ?? (t.Y < 0 ? target() : t);
                redirect = null;
            }
            Commit();
            if (t.Y >= 0 && t.Y < MaxMRows && t.X < ColumnCount && t != CurrentCellAddress) SetCur(t);
            StartEdit(false);
        }

        void SetCur(Point p)
        {
            Commit();
            var mode = EditMode;   // no auto-edit (which grabs focus) while the grid is not focused
            if (!ContainsFocus) EditMode = DataGridViewEditMode.EditProgrammatically;
            try { Quiet(() => CurrentCell = Rows[p.Y].Cells[p.X]); } finally { EditMode = mode; }
        }

        void Quiet(Action a)
        {
            bool had = ContainsFocus;
            busy++;
            try { a(); if (had && !ContainsFocus) Focus(); } finally { busy--; }
        }

        // Leaves edit mode; keep: the typed text becomes the value, else the old value stays (EditReset).
        void Commit(bool keep = true, bool leaving = false)
        {
            var cell = CurrentCell;
            if (cell == null || busy > 0 || !IsCurrentCellInEditMode) return;
            object old = cell.Value;
            string t = EditingControl?.Text ?? "";
            if (!keep && EditingControl != null) EditingControl.Text = Fmt(old);
            var ctx = leaving ? DataGridViewDataErrorContexts.LeaveControl : DataGridViewDataErrorContexts.Commit;
            if (leaving) { busy++; try { if (!EndEdit(ctx)) CancelEdit(); } finally { busy--; } }
            else Quiet(() => { if (!EndEdit(ctx)) CancelEdit(); });
            cell.Value = keep && t != Fmt(old) ? t : old;
        }

        void StartEdit(bool force)
        {
            var cell = CurrentCell;
            if (cell == null || busy > 0 || !IsHandleCreated || !Visible || !(force || ContainsFocus)) return;
            cell.Selected = true;
            if (IsCurrentCellInEditMode && EditingControl == null) Quiet(() => CancelEdit());   // Mono: edit begun before shown
            if (!IsCurrentCellInEditMode) { busy++; try { BeginEdit(HighlightEditText); } finally { busy--; } }
            if (EditingControl is TextBox tb)
            {
                if (HighlightEditText) tb.SelectAll(); else tb.Select(tb.TextLength, 0);
            }
        }

        void FixCurrent()
        {
            var p = CurrentCellAddress;
            if (p.Y >= 0 && !CanAct(p.Y, p.X)) { var f = First(p.Y); if (f.Y >= 0) SetCur(f); else CurrentCell = null; }
        }

        // ---- keyboard ----
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if ((msg.Msg == 0x100 || msg.Msg == 0x104) && HandleKey(keyData)) return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        bool HandleKey(Keys k)
        {
            if (Shortcuts.Pass.Contains(k)) return false;
            if (Shortcuts.Map.TryGetValue(k, out var acts)) { foreach (var a in acts) KeyAction(a); return true; }
            bool editing = IsCurrentCellInEditMode;
            Keys code = k & Keys.KeyCode, mods = k & Keys.Modifiers;
            bool horiz = code == Keys.Left || code == Keys.Right;
            if (horiz || code == Keys.Up || code == Keys.Down)
            {
                if (editing && horiz && (mods != 0 || !ExitOnArrows)) return false;   // caret keys for the editor
                if (mods != 0) return true;                                            // no grid jumps
                Go(() => code == Keys.Left ? Side(-1) : code == Keys.Right ? Side(1) : Vert(code == Keys.Up ? -1 : 1),
                   MoveStatus.ArrowKey, true);
                return true;
            }
            switch (k)
            {
                case Keys.Enter: case Keys.Tab: KeyAction(MKeyAction.NextCell); return true;
                case Keys.Shift | Keys.Tab: Go(() => Step(-1), MoveStatus.SpreadChanging, true); return true;
                case Keys.Home: case Keys.End: return !editing;
            }
            return code == Keys.PageUp || code == Keys.PageDown || k == (Keys.Control | Keys.Home) || k == (Keys.Control | Keys.End);
        }

        // Mono's grid drops keys the editor wants instead of offering them to the form's KeyPreview (F-keys).
        static readonly bool mono = Type.GetType("Mono.Runtime") != null;
        static readonly System.Reflection.MethodInfo keyPreview =
            typeof(Control).GetMethod("ProcessKeyPreview", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        protected override bool ProcessKeyPreview(ref Message m)
        {
            if (mono && m.Msg == 0x100 && Parent != null && IsCurrentCellInEditMode && EditingControl is IDataGridViewEditingControl ec
                && ec.EditingControlWantsInputKey((Keys)(int)m.WParam | ModifierKeys, false))
            {
                var args = new object[] { m };
                bool done = (bool)keyPreview.Invoke(Parent, args);
                m = (Message)args[0];
                return done;
            }
            return base.ProcessKeyPreview(ref m);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Shortcuts.Pass.Contains(e.KeyData)) return;
            base.OnKeyDown(e);
        }

        // ---- mouse ----
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x201 || m.Msg == 0x203) clickHadFocus = ContainsFocus;   // WM_LBUTTONDOWN / DBLCLK
            base.WndProc(ref m);
        }

        // DataGridView's own click handling would move the current cell behind our back, so it is replaced.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            bool raise = clickHadFocus;
            clickHadFocus = false;
            if (!ContainsFocus) Focus();
            if (!ContainsFocus || e.Button != MouseButtons.Left) return;
            var h = HitTest(e.X, e.Y);
            if (h.Type != DataGridViewHitTestType.Cell || !CanAct(h.RowIndex, h.ColumnIndex)) return;
            Go(() => new Point(h.ColumnIndex, h.RowIndex), MoveStatus.SpreadChanging, raise);
        }

        // The editor covers the current cell: pass its mouse moves and double clicks on as the grid's own.
        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            base.OnEditingControlShowing(e);
            var c = e.Control;
            if (c == null || !hooked.Add(c)) return;
            c.DoubleClick += (s, a) => OnDoubleClick(a);
            c.MouseMove += (s, a) =>
            {
                var p = PointToClient(c.PointToScreen(a.Location));
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
            };
        }

        // ---- focus ----
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            if (busy > 0) return;
            var p = CurrentCellAddress;
            if (MaxMRows > 0 && !CanAct(p.Y, p.X)) { var f = First(Math.Max(0, p.Y)); if (f.Y >= 0) SetCur(f); }
            StartEdit(true);
        }

        protected override void OnLeave(EventArgs e)
        {
            if (busy == 0) { Commit(true, true); if (!KeepHighlighted) ClearSelection(); }
            base.OnLeave(e);
        }

        // ---- display / parse ----
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value is decimal)
            {
                e.Value = Fmt(e.Value);
                e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                e.FormattingApplied = true;
            }
            base.OnCellFormatting(e);
        }

        protected override void OnCellParsing(DataGridViewCellParsingEventArgs e)
        {
            base.OnCellParsing(e);
            if (e.ParsingApplied || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            var old = Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            if (e.Value as string == Fmt(old)) e.Value = old;
            e.ParsingApplied = true;
        }
    }
}
