// Stands in for Root.Reports (the PDF report library): the table layout manager, which lays rows of
// cells out in containers and asks for a new container (page) through eNewContainer when one is full.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Root.Reports
{
    public enum TlmTextMode { eSingleLine, eSingleLineScaled, eMultiLine }

    public enum TlmHeightMode { eAdjust, eFixed, eqContainer }

    public class TlmCellDef
    {
        public double rAlignH;
        public double rAlignV;
        public PenProp penProp_LineBottom;
        public BrushProp brushProp_Back;
        public TlmTextMode tlmTextMode = TlmTextMode.eSingleLine;
    }

    public abstract class TlmBase : IDisposable
    {
        public class NewContainerEventArgs : EventArgs
        {
            internal NewContainerEventArgs(Container container)
            {
                this.container = container;
            }

            public readonly Container container;
        }

        public delegate void NewContainerEventHandler(object oSender, NewContainerEventArgs ea);

        public event NewContainerEventHandler eNewContainer;

        protected void OnNewContainer(Container container) => eNewContainer?.Invoke(this, new NewContainerEventArgs(container));

        public abstract void Dispose();
    }

    public class TlmColumnMM
    {
        public TlmColumnMM(TableLayoutManager tlm, string header, double widthMM)
        {
            sHeader = header;
            rWidthMM = widthMM;
            tlm.Columns.Add(this);
        }

        public readonly string sHeader;
        public readonly double rWidthMM;
        public TlmCellDef tlmCellDef_Default { get; } = new TlmCellDef();
    }

    public class TableLayoutManager : TlmBase
    {
        private const double PaddingMM = 0.8;

        private sealed class Cell
        {
            public readonly List<(double y, RepObj obj)> Items = new List<(double, RepObj)>();
            public double Cursor;
            public double Height;
        }

        private sealed class Row
        {
            public BrushProp Back;
            public PenProp LineBottom;
            public Cell[] Cells;
            public bool Header;
        }

        private readonly FontProp headerFont;
        private readonly List<Row> rows = new List<Row>();
        private bool closed;

        internal readonly List<TlmColumnMM> Columns = new List<TlmColumnMM>();

        public TableLayoutManager(FontProp fontProp_Header)
        {
            headerFont = fontProp_Header;
        }

        public double rContainerHeightMM;
        public TlmHeightMode tlmHeightMode = TlmHeightMode.eAdjust;
        public TlmCellDef tlmCellDef_Header { get; } = new TlmCellDef();
        public TlmCellDef tlmCellDef_Default { get; } = new TlmCellDef();

        public void NewRow()
        {
            rows.Add(new Row
            {
                Back = tlmCellDef_Default.brushProp_Back,
                LineBottom = tlmCellDef_Default.penProp_LineBottom,
                Cells = Columns.Select(_ => new Cell()).ToArray()
            });
        }

        public void Add(int iColumn, RepObj repObj)
        {
            if (rows.Count == 0) NewRow();
            var cell = rows[rows.Count - 1].Cells[iColumn];
            if (repObj is RepString text && Columns[iColumn].tlmCellDef_Default.tlmTextMode == TlmTextMode.eSingleLineScaled)
            {
                var room = Columns[iColumn].rWidthMM - 2 * PaddingMM;
                if (text.Width > room && text.Width > 0) text.scale = room / text.Width;
            }
            cell.Items.Add((cell.Cursor, repObj));
            cell.Height = Math.Max(cell.Height, cell.Cursor + repObj_Height(repObj));
        }

        public void NewLineMM(int iColumn, double rLineFeedMM)
        {
            if (rows.Count == 0) NewRow();
            rows[rows.Count - 1].Cells[iColumn].Cursor += rLineFeedMM;
        }

        private static double repObj_Height(RepObj obj) => obj is RepString s ? s.fontProp.rLineFeedMM * s.scale : obj.Height;

        /// <summary>Lays the rows out: a header row on top of each container, a new container when a row does not fit.</summary>
        public override void Dispose()
        {
            if (closed) return;
            closed = true;
            var width = Columns.Sum(c => c.rWidthMM);
            Container container = null;
            double y = 0;
            foreach (var row in rows)
            {
                var height = row.Cells.Max(c => c.Height) + 2 * PaddingMM;
                if (container == null || y + height > container.rHeightMM)
                {
                    container = new Container(width, rContainerHeightMM);
                    OnNewContainer(container);
                    y = DrawRow(container, HeaderRow(), 0);
                }
                y = DrawRow(container, row, y);
            }
        }

        private Row HeaderRow()
        {
            var row = new Row { Header = true, Back = tlmCellDef_Header.brushProp_Back, LineBottom = tlmCellDef_Header.penProp_LineBottom, Cells = Columns.Select(_ => new Cell()).ToArray() };
            for (var i = 0; i < Columns.Count; i++)
            {
                var text = new RepString(headerFont, Columns[i].sHeader);
                var room = Columns[i].rWidthMM - 2 * PaddingMM;
                if (text.Width > room) text.scale = room / text.Width;
                row.Cells[i].Items.Add((0, text));
                row.Cells[i].Height = repObj_Height(text);
            }
            return row;
        }

        private double DrawRow(Container container, Row row, double y)
        {
            var height = row.Cells.Max(c => c.Height) + 2 * PaddingMM;
            var width = Columns.Sum(c => c.rWidthMM);
            if (row.Back != null) container.AddMM(0, y, new RepRect(row.Back, width, height));
            double x = 0;
            for (var i = 0; i < Columns.Count; i++)
            {
                var cell = row.Cells[i];
                var def = row.Header ? tlmCellDef_Header : Columns[i].tlmCellDef_Default;
                var alignV = row.Header ? tlmCellDef_Header.rAlignV : def.rAlignV;
                var top = y + PaddingMM + (height - 2 * PaddingMM - cell.Height) * alignV;
                foreach (var (dy, obj) in cell.Items)
                {
                    var left = x + PaddingMM + (Columns[i].rWidthMM - 2 * PaddingMM - obj.Width) * (row.Header ? 0 : def.rAlignH);
                    container.AddMM(left, top + dy, obj);
                }
                x += Columns[i].rWidthMM;
            }
            if (row.LineBottom != null) container.AddMM(0, y + height, new RepLineMM(row.LineBottom, width, 0));
            return y + height;
        }
    }
}
