// Stand-in for the commercial GrapeCity ElTabelle grid (not available): a small working replacement
// on WinForms' DataGridView with only the members MT0302 calls.
// One record (MRow) = one grid row. The template cells become the columns: all template-row-0 cells
// (by column), then all row-1 cells. Every cursor move goes through Go(), which raises LeaveCell first.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace GrapeCity.Win.ElTabelle;

public enum MKeyAction { NextCell, CurrentRowInsert, FirstCell, EditReset }
public enum EditType { Click }
public enum MoveStatus { SpreadChanging, ArrowKey }
public delegate void MLeaveCellEventHandler(object sender, MLeaveCellEventArgs e);

public class MLeaveCellEventArgs : EventArgs
{
    public MLeaveCellEventArgs(MoveStatus status) { MoveStatus = status; }
    public MoveStatus MoveStatus { get; }   // ArrowKey for arrow-key moves, else SpreadChanging
    public bool Cancel { get; set; }        // true: the cursor stays on the old cell
}

public class MHeader { public string Caption { get; set; } public Color ForeColor { get; set; } public Size Size { get; internal set; } }

public class MTemplateCell { internal int Column, Row; internal string Key; internal MHeader Header; public bool CanActivate { get; set; } }

public class MIndex<T>   // [column, row] access to template parts
{
    readonly Func<int, int, T> get;
    internal MIndex(Func<int, int, T> get) { this.get = get; }
    public T this[int column, int row] => get(column, row);
}

public class Template
{
    internal readonly List<MTemplateCell> List = new();
    public Template() { ColumnHeaders = new((c, r) => Find(c, r).Header); Cells = new(Find); }
    public MIndex<MHeader> ColumnHeaders { get; }
    public MIndex<MTemplateCell> Cells { get; }

    public void AddCell(int intColumn, int intRow, string strKey, string strCaption, int intWidth, bool blnCanActivate)
    {
        List.RemoveAll(c => c.Column == intColumn && c.Row == intRow);
        List.Add(new MTemplateCell
        {
            Column = intColumn, Row = intRow, Key = strKey, CanActivate = blnCanActivate,
            Header = new MHeader { Caption = strCaption, Size = new(intWidth, 20) }
        });
        List.Sort((a, b) => a.Row != b.Row ? a.Row - b.Row : a.Column - b.Column);
    }

    MTemplateCell Find(int column, int row) => List.Find(c => c.Column == column && c.Row == row)
        ?? throw new ArgumentOutOfRangeException(nameof(column), $"no template cell at [{column},{row}]");
}

// A cell of one record. Unknown key or row: reads give null / "", writes are ignored.
public class MCell
{
    readonly MultiRowSheet s; readonly int r, c;
    internal MCell(MultiRowSheet s, int r, int c) { this.s = s; this.r = r; this.c = c; }
    DataGridViewCell G => r >= 0 && c >= 0 && r < s.MaxMRows && c < s.ColumnCount ? s.Rows[r].Cells[c] : null;
    Control Editor => G != null && s.IsCurrentCellInEditMode && s.CurrentCellAddress == new Point(c, r) ? s.EditingControl : null;

    public object Value
    {
        get { var v = G?.Value; return v == null || v is DBNull || v as string == "" ? null : v; }
        set { if (G == null) return; G.Value = value; if (Editor != null) Editor.Text = MultiRowSheet.Fmt(value); }
    }

    // the text shown; for the cell being edited, the text typed so far
    public string Text { get => G == null ? "" : Editor?.Text ?? MultiRowSheet.Fmt(G.Value); set => Value = value; }

    public bool CanActivate { get => s.CanAct(r, c); set { if (G != null) s.Info(r).Can[c] = value; } }
}

public class MRow
{
    readonly MultiRowSheet s; readonly int r;
    internal MRow(MultiRowSheet s, int r) { this.s = s; this.r = r; }
    // an explicit color wins over MRowColorPattern; Color.Empty goes back to the pattern
    public Color BackColor { get => s.Rows[r].DefaultCellStyle.BackColor; set { s.Info(r).Back = value; s.Recolor(); } }
}

public class MRowList { readonly MultiRowSheet s; internal MRowList(MultiRowSheet s) { this.s = s; } public MRow this[int i] => new(s, i); }

public class MRowHeader
{
    readonly DataGridViewRow row;
    internal MRowHeader(DataGridViewRow row) { this.row = row; }
    public string Caption { get => row.HeaderCell.Value as string ?? ""; set => row.HeaderCell.Value = value; }
}

public class MRowHeaderList
{
    readonly MultiRowSheet s;
    internal MRowHeaderList(MultiRowSheet s) { this.s = s; }
    public MRowHeader this[int mrow, int column, int row] => new MRowHeader(s.Rows[mrow]);
    public int GetColumnWidth(int i) => s.RowHeadersVisible ? s.RowHeadersWidth : 0;   // the row header width
}

public class MShortcuts
{
    internal readonly Dictionary<Keys, MKeyAction[]> Map = new();
    internal readonly HashSet<Keys> Pass = new();   // keys the grid leaves to the form

    public void Add(Keys key, MKeyAction[] actions) { Pass.Remove(key); Map[key] = actions ?? new MKeyAction[0]; }

    // {-1}: the key does nothing in the grid
    public void Add(Keys key, int[] actions)
    {
        var a = (actions ?? new int[0]).Where(x => x >= 0).Select(x => (MKeyAction)x).ToArray();
        if (a.Length > 0) Add(key, a);
        else { Map.Remove(key); Pass.Add(key); }
    }
}

public class MultiRowSheet : DataGridView
{
    internal class RowInfo { public Color Back; public Dictionary<int, bool> Can = new(); }

    static readonly Point None = new(-1, -1);
    static readonly bool mono = Type.GetType("Mono.Runtime") != null;
    static readonly MethodInfo keyPreview = typeof(Control).GetMethod("ProcessKeyPreview", BindingFlags.NonPublic | BindingFlags.Instance);
    Template tpl = new();
    MTemplateCell[] cols = new MTemplateCell[0];
    bool[] tplCan = new bool[0];
    int pendingRows, busy;   // busy > 0: we are switching edit mode / current cell (Mono raises Enter then)
    bool inLeave, clickHadFocus, refeed, alternate;
    Point? redirect;
    Color[] pattern;
    readonly HashSet<Control> hooked = new();

    public event MLeaveCellEventHandler LeaveCell;

    public MultiRowSheet()
    {
        AllowUserToAddRows = AllowUserToDeleteRows = AllowUserToOrderColumns = false;
        AllowUserToResizeRows = AllowUserToResizeColumns = MultiSelect = false;
        SelectionMode = DataGridViewSelectionMode.CellSelect;
        EditMode = DataGridViewEditMode.EditOnEnter;
        EnableHeadersVisualStyles = false;
        ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(0, 64, 128);
        ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
        RowHeaders = new(this); MRows = new(this); Shortcuts = new();
    }

    // ---- setup ----
    public Template Template { get => tpl; set { tpl = value ?? new Template(); ApplyTemplate(); } }
    public MIndex<MHeader> ColumnHeaders => tpl.ColumnHeaders;
    public MRowHeaderList RowHeaders { get; }
    public MRowList MRows { get; }
    public MShortcuts Shortcuts { get; }
    public bool AlternateMRowColor { get => alternate; set { alternate = value; Recolor(); } }
    public Color[] MRowColorPattern { get => pattern; set { pattern = value; Recolor(); } }
    public bool KeepHighlighted { get; set; } = true;
    public EditType EditType { get; set; }   // Click: arriving on a cell starts editing
    public bool HighlightEditText { get; set; }
    public bool ExitOnArrows { get; set; }
    public bool AllowUserToAddMRows { get => AllowUserToAddRows; set => AllowUserToAddRows = value; }

    void ApplyTemplate()
    {
        if (ColumnCount == 0 || !cols.SequenceEqual(tpl.List))
        {
            int n = MaxMRows;
            Columns.Clear();
            foreach (var c in tpl.List)
                Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = c.Key, MinimumWidth = 2, Width = Math.Max(2, c.Header.Size.Width),
                    Visible = c.Header.Size.Width > 0, SortMode = DataGridViewColumnSortMode.NotSortable
                });
            cols = tpl.List.ToArray();
            pendingRows = n;
            if (ColumnCount > 0) MaxMRows = n;
        }
        tplCan = cols.Select(c => c.CanActivate).ToArray();
        for (int i = 0; i < cols.Length; i++) { Columns[i].HeaderText = cols[i].Header.Caption; Columns[i].HeaderCell.Style.ForeColor = cols[i].Header.ForeColor; }
        Invalidate();
    }

    // ---- records and cells ----
    public int MaxMRows
    {
        get => ColumnCount == 0 ? pendingRows : Rows.Count - (AllowUserToAddRows ? 1 : 0);
        set
        {
            value = Math.Max(0, value);
            if (ColumnCount == 0) { pendingRows = value; return; }
            if (CurrentCellAddress.Y >= value) { Commit(); Quiet(() => CurrentCell = null); }
            if (MaxMRows < value) Rows.Add(value - MaxMRows);
            while (MaxMRows > value) Rows.RemoveAt(MaxMRows - 1);
            Recolor();
            var p = CurrentCellAddress;
            if (p.Y >= 0 && !CanAct(p.Y, p.X)) { var f = First(p.Y); if (f.Y >= 0) SetCur(f); }
        }
    }

    internal RowInfo Info(int r) => (RowInfo)(Rows[r].Tag ??= new RowInfo());

    internal void Recolor()
    {
        for (int i = 0; i < MaxMRows; i++)
        {
            var b = Info(i).Back;
            if (b.IsEmpty && alternate && pattern?.Length > 0) b = pattern[i % pattern.Length];
            Rows[i].DefaultCellStyle.BackColor = b;
        }
    }

    internal bool CanAct(int r, int c)
    {
        if (r < 0 || c < 0 || r >= MaxMRows || c >= ColumnCount || !Columns[c].Visible) return false;
        return (Rows[r].Tag as RowInfo)?.Can.TryGetValue(c, out var b) == true ? b : tplCan[c];
    }

    int KeyCol(string key) => Array.FindIndex(cols, c => c.Key == key);
    public MCell this[int mrow, string key] => new(this, mrow, KeyCol(key));
    public MCell ActiveCell => new(this, CurrentCellAddress.Y, CurrentCellAddress.X);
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

    internal static string Fmt(object v) => v == null || v is DBNull ? "" :
        v is decimal d ? d.ToString(d == decimal.Truncate(d) ? "#,##0" : "#,##0.##") : v.ToString();

    // ---- moves ----
    public void KeyAction(MKeyAction a)
    {
        if (a == MKeyAction.NextCell) Go(() => Step(1), MoveStatus.SpreadChanging, true, true);
        else if (a == MKeyAction.FirstCell) Go(() => First(Math.Max(0, ActiveMRowIndex)), MoveStatus.SpreadChanging, true);
        else if (a == MKeyAction.EditReset) Commit(false);
        else if (ColumnCount > 0)   // CurrentRowInsert: the cursor stays at the same index, now on the new record
        {
            var p = CurrentCellAddress;
            int r = Math.Max(0, p.Y);
            Commit();
            Rows.Insert(r, 1);
            Recolor();
            var t = CanAct(r, p.X) ? new Point(p.X, r) : First(r);
            if (t.Y >= 0) SetCur(t);
            StartEdit(false);
        }
    }

    Point First(int r)
    {
        for (int c = 0; c < ColumnCount; c++) if (CanAct(r, c)) return new Point(c, r);
        return None;
    }

    // next / previous activatable cell in column order, across records
    Point Step(int dir)
    {
        var p = CurrentCellAddress; int n = ColumnCount, total = MaxMRows * n;
        int i = p.Y < 0 ? (dir > 0 ? -1 : total) : p.Y * n + p.X;
        for (i += dir; i >= 0 && i < total; i += dir) if (CanAct(i / n, i % n)) return new Point(i % n, i / n);
        return None;
    }

    Point Arrow(Keys k)
    {
        var p = CurrentCellAddress;
        if (p.Y < 0) return First(0);
        int dx = k == Keys.Left ? -1 : k == Keys.Right ? 1 : 0, dy = k == Keys.Up ? -1 : k == Keys.Down ? 1 : 0;
        for (int c = p.X + dx, r = p.Y + dy; c >= 0 && c < ColumnCount && r >= 0 && r < MaxMRows; c += dx, r += dy)
            if (CanAct(r, c)) return new Point(c, r);
        return None;
    }

    // Raises LeaveCell on the old cell, then (unless cancelled) commits it and moves to the target,
    // or to the cell the handler asked for. evenIfNone: raise LeaveCell even with nowhere to go.
    void Go(Func<Point> target, MoveStatus st, bool raise, bool evenIfNone = false)
    {
        if (inLeave) { var p = target(); if (p.Y >= 0) redirect = p; return; }
        Point cur = CurrentCellAddress, t = target();
        if (t == cur) { StartEdit(false); return; }
        if (t.Y < 0 && !evenIfNone) return;
        if (raise && cur.Y >= 0 && LeaveCell != null)
        {
            var e = new MLeaveCellEventArgs(st);
            redirect = null; inLeave = true;
            try { LeaveCell(this, e); } finally { inLeave = false; }
            var r = redirect; redirect = null;
            // cancelled: the cursor stays, and the keyboard comes back from a message box the handler showed
            if (e.Cancel) { if (!ContainsFocus && Contains(FindForm()?.ActiveControl)) Focus(); StartEdit(false); return; }
            t = r ?? (t.Y < 0 || evenIfNone ? target() : t);   // NextCell looks again: the handler may open cells
        }
        Commit();
        if (t.Y >= 0 && t.Y < MaxMRows && t.X < ColumnCount && t != CurrentCellAddress) SetCur(t);
        StartEdit(false);
    }

    void SetCur(Point p)
    {
        Commit();
        var mode = EditMode;   // no auto-edit (it grabs the focus) while the grid is not focused
        if (!ContainsFocus) EditMode = DataGridViewEditMode.EditProgrammatically;
        try { Quiet(() => CurrentCell = Rows[p.Y].Cells[p.X]); } finally { EditMode = mode; }
    }

    void Quiet(Action a)   // keeps the focus in the grid while the editor comes and goes
    {
        bool had = ContainsFocus;
        busy++;
        try { a(); if (had && !ContainsFocus) Focus(); } finally { busy--; }
    }

    // Leaves edit mode. keep: the typed text becomes the value; else the old value stays (EditReset).
    void Commit(bool keep = true, bool leaving = false)
    {
        var cell = CurrentCell;
        if (cell == null || busy > 0 || !IsCurrentCellInEditMode) return;
        object old = cell.Value;
        string t = EditingControl?.Text ?? "";
        if (!keep && EditingControl != null) EditingControl.Text = Fmt(old);
        Action end = () => { if (!EndEdit(leaving ? DataGridViewDataErrorContexts.LeaveControl : DataGridViewDataErrorContexts.Commit)) CancelEdit(); };
        if (leaving) { busy++; try { end(); } finally { busy--; } } else Quiet(end);
        cell.Value = keep && t != Fmt(old) ? t : old;
    }

    void StartEdit(bool force)
    {
        var cell = CurrentCell;
        if (cell == null || busy > 0 || !IsHandleCreated || !Visible || !(force || ContainsFocus)) return;
        cell.Selected = true;
        if (IsCurrentCellInEditMode && EditingControl == null) Quiet(() => CancelEdit());   // Mono: begun before shown
        if (!IsCurrentCellInEditMode) { busy++; try { BeginEdit(HighlightEditText); } finally { busy--; } }
        if (EditingControl is TextBox tb) { if (HighlightEditText) tb.SelectAll(); else tb.Select(tb.TextLength, 0); }
    }

    // ---- keyboard ----
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData) =>
        (msg.Msg == 0x100 || msg.Msg == 0x104) && HandleKey(keyData) || base.ProcessCmdKey(ref msg, keyData);

    bool HandleKey(Keys k)
    {
        if (Shortcuts.Pass.Contains(k)) return false;
        if (Shortcuts.Map.TryGetValue(k, out var acts)) { foreach (var a in acts) KeyAction(a); return true; }
        Keys code = k & Keys.KeyCode, mods = k & Keys.Modifiers;
        bool editing = IsCurrentCellInEditMode, horiz = code == Keys.Left || code == Keys.Right;
        if (horiz || code == Keys.Up || code == Keys.Down)
        {
            if (editing && horiz && (mods != 0 || !ExitOnArrows)) return false;   // caret keys for the editor
            if (mods == 0) Go(() => Arrow(code), MoveStatus.ArrowKey, true);
            return true;
        }
        if (k == Keys.Enter || k == Keys.Tab) KeyAction(MKeyAction.NextCell);
        else if (k == (Keys.Shift | Keys.Tab)) Go(() => Step(-1), MoveStatus.SpreadChanging, true);
        else if (code == Keys.Home || code == Keys.End) return !editing || (mods & Keys.Control) != 0;
        else return code == Keys.PageUp || code == Keys.PageDown;   // would move the cursor unseen
        return true;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (Shortcuts.Pass.Contains(e.KeyData)) return;
        if (HandleKey(e.KeyData)) e.Handled = true; else base.OnKeyDown(e);
    }

    // Mono's grid does not offer keys the editor wants to the form's KeyPreview (F-keys): do it here.
    protected override bool ProcessKeyPreview(ref Message m)
    {
        if (mono && !refeed && m.Msg == 0x100 && Parent != null && IsCurrentCellInEditMode && EditingControl is IDataGridViewEditingControl ec
            && ec.EditingControlWantsInputKey((Keys)(int)m.WParam | ModifierKeys, false))
        {
            var args = new object[] { m };
            bool done = (bool)keyPreview.Invoke(Parent, args);
            m = (Message)args[0];
            return done;
        }
        return base.ProcessKeyPreview(ref m);
    }

    // Mono re-sends the key that starts editing to the new editor: preview it once only
    protected override bool ProcessKeyEventArgs(ref Message m)
    {
        refeed = !IsCurrentCellInEditMode;
        try { return base.ProcessKeyEventArgs(ref m); } finally { refeed = false; }
    }

    // ---- mouse ----
    protected override void WndProc(ref Message m)
    {
        if (m.Msg == 0x201 || m.Msg == 0x203) clickHadFocus = ContainsFocus;   // left button down / double
        base.WndProc(ref m);
    }

    // replaces DataGridView's own click handling, which would move the cursor without LeaveCell
    protected override void OnMouseDown(MouseEventArgs e)
    {
        bool raise = clickHadFocus;
        clickHadFocus = false;
        if (!ContainsFocus) Focus();
        if (!ContainsFocus || e.Button != MouseButtons.Left) return;
        var h = HitTest(e.X, e.Y);
        if (h.Type == DataGridViewHitTestType.Cell && CanAct(h.RowIndex, h.ColumnIndex))
            Go(() => new Point(h.ColumnIndex, h.RowIndex), MoveStatus.SpreadChanging, raise);
    }

    // the editor covers the current cell: its mouse moves and double clicks count as the grid's
    protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
    {
        base.OnEditingControlShowing(e);
        var c = e.Control;
        if (c == null || !hooked.Add(c)) return;
        c.DoubleClick += (s, a) => OnDoubleClick(a);
        c.MouseMove += (s, a) => { var p = PointToClient(c.PointToScreen(a.Location)); OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0)); };
        c.Disposed += (s, a) => hooked.Remove(c);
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

    // focus leaves the grid: no LeaveCell, the typed text is committed (Validated follows)
    protected override void OnLeave(EventArgs e)
    {
        if (busy == 0) { Commit(true, true); if (!KeepHighlighted) ClearSelection(); }
        base.OnLeave(e);
    }

    // ---- display ----
    protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
    {
        if (e.Value is decimal) { e.Value = Fmt(e.Value); e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight; e.FormattingApplied = true; }
        base.OnCellFormatting(e);
    }

    // the grid's own commit: unchanged text keeps the original (e.g. decimal) value
    protected override void OnCellParsing(DataGridViewCellParsingEventArgs e)
    {
        base.OnCellParsing(e);
        if (e.ParsingApplied || e.RowIndex < 0 || e.ColumnIndex < 0) return;
        var old = Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
        if (e.Value as string == Fmt(old)) e.Value = old;
        e.ParsingApplied = true;
    }
}
