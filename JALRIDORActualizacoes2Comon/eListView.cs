using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace JALRIDORActualizacoes2Comon
{
    /// <summary>
    /// Uma ListView em modo Details cujas colunas têm nome e tipo. Cada célula guarda o valor
    /// (no Tag do subitem) e mostra o seu texto; as linhas podem ter uma chave (o Name do item).
    /// </summary>
    public class eListView : ListView
    {
        class Coluna
        {
            public string Name;
            public ColumnType Type;
            public string Format;
            public bool IsKey;
        }

        readonly List<Coluna> mColunas = new List<Coluna>();
        string mColToFit = "";
        SortOrder mLastOrder = SortOrder.None;
        int mLastColumn = -1;

        public eListView()
        {
            View = View.Details;
            SmallImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
        }

        /// <summary>Um clique no cabeçalho ordena pela coluna (e inverte a ordem no clique seguinte).</summary>
        [DefaultValue(false)]
        public bool AllowSorting { get; set; }

        [DefaultValue(false)]
        public bool EnableInverte { get; set; }

        /// <summary>A coluna que ocupa a largura que as outras deixam livre.</summary>
        [DefaultValue("")]
        public string ColToFit
        {
            get { return mColToFit; }
            set { mColToFit = value ?? ""; FitColumn(); }
        }

        /// <param name="decimals">Casas decimais (nenhum tipo de coluna actual as usa).</param>
        /// <param name="format">Formato do texto mostrado; vazio usa o do tipo.</param>
        /// <param name="isKey">Coluna cujo valor é a chave da linha que ainda não tem chave.</param>
        public void AppendColumn(string name, string header, int width, HorizontalAlignment alignment, ColumnType type, int decimals, string format, bool isKey = false)
        {
            mColunas.Add(new Coluna { Name = name, Type = type, Format = format, IsKey = isKey });
            Columns.Add(name, header, width, alignment, "");
            FitColumn();
        }

        public int AddNewItem()
        {
            return AddNewItem("");
        }

        public int AddNewItem(string key)
        {
            ListViewItem item = new ListViewItem("");
            item.Name = key;
            for (int i = 1; i < mColunas.Count; i++)
            {
                item.SubItems.Add("");
            }
            return Items.Add(item).Index;
        }

        /// <summary>Guarda o valor e mostra o seu texto; index -1 é a linha seleccionada.</summary>
        public void setColumnValue(int index, string column, object value)
        {
            int col = ColumnIndex(column);
            ListViewItem item = index < 0 ? SelectedItems[0] : Items[index];
            ListViewItem.ListViewSubItem sub = item.SubItems[col];
            sub.Tag = value;
            sub.Text = Texto(mColunas[col], value);
            if (mColunas[col].IsKey && item.Name.Length == 0)
            {
                item.Name = sub.Text;
            }
        }

        public void setColumnValue(string key, string column, object value)
        {
            setColumnValue(Items.IndexOfKey(key), column, value);
        }

        /// <summary>O valor guardado (value true) ou o texto mostrado; index -1 é a linha seleccionada.</summary>
        public object getColumnValue(int index, string column, bool value)
        {
            if (index < 0)
            {
                if (SelectedIndices.Count == 0)
                {
                    return "";
                }
                index = SelectedIndices[0];
            }
            ListViewItem.ListViewSubItem sub = Items[index].SubItems[ColumnIndex(column)];
            return value ? sub.Tag ?? sub.Text : sub.Text;
        }

        public object getColumnValue(string column, bool value)
        {
            return getColumnValue(-1, column, value);
        }

        public void setItemIcon(string key, Bitmap icon)
        {
            SmallImageList.Images.RemoveByKey(key);
            SmallImageList.Images.Add(key, icon);
            Items[key].ImageKey = key;
        }

        public int getItemIndex(string key)
        {
            return Items.IndexOfKey(key);
        }

        public SelectedIndexCollection getSelectedItems()
        {
            return SelectedIndices;
        }

        public void setSelectedItem(int index)
        {
            SelectedItems.Clear();
            Items[index].Selected = true;
            Items[index].Focused = true;
            Items[index].EnsureVisible();
        }

        public void setSelectedItem(string key)
        {
            int index = Items.IndexOfKey(key);
            if (index >= 0)
            {
                setSelectedItem(index);
            }
        }

        public void OrderByField(string column, SortOrder order)
        {
            int col = ColumnIndex(column);
            Comparador comparador = new Comparador(col, mColunas[col].Type, order);
            if (IsHandleCreated)
            {
                ListViewItemSorter = comparador;
                Sort();
                ListViewItemSorter = null;
            }
            else
            {
                // Sem janela, o Sort() do Mono não reordena: reordenam-se os próprios itens.
                ListViewItem[] items = new ListViewItem[Items.Count];
                Items.CopyTo(items, 0);
                Array.Sort(items, comparador);
                Items.Clear();
                Items.AddRange(items);
            }
            mLastColumn = col;
            mLastOrder = order;
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            if (AllowSorting)
            {
                SortOrder order = (e.Column == mLastColumn && mLastOrder == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
                OrderByField(mColunas[e.Column].Name, order);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            FitColumn();
        }

        void FitColumn()
        {
            int col = mColunas.FindIndex(c => c.Name.Equals(mColToFit, StringComparison.OrdinalIgnoreCase));
            if (col < 0)
            {
                return;
            }
            int others = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (i != col)
                {
                    others += Columns[i].Width;
                }
            }
            Columns[col].Width = Math.Max(ClientSize.Width - others - 4, 20);
        }

        int ColumnIndex(string column)
        {
            int col = mColunas.FindIndex(c => c.Name.Equals(column, StringComparison.OrdinalIgnoreCase));
            if (col < 0)
            {
                throw new ArgumentException(string.Format("A coluna {0} não existe", column), nameof(column));
            }
            return col;
        }

        static string Texto(Coluna col, object value)
        {
            if (value == null || value is DBNull)
            {
                return "";
            }
            if (col.Format.Length > 0 && value is IFormattable f)
            {
                return f.ToString(col.Format, null);
            }
            if (col.Type == ColumnType.eData)
            {
                return MainMod.drdatetime(value).ToString("dd-MM-yyyy HH:mm");
            }
            return value.ToString();
        }

        class Comparador : IComparer
        {
            readonly int mCol;
            readonly ColumnType mType;
            readonly SortOrder mOrder;

            public Comparador(int col, ColumnType type, SortOrder order)
            {
                mCol = col;
                mType = type;
                mOrder = order;
            }

            public int Compare(object x, object y)
            {
                ListViewItem.ListViewSubItem a = ((ListViewItem)x).SubItems[mCol];
                ListViewItem.ListViewSubItem b = ((ListViewItem)y).SubItems[mCol];
                int r = mType == ColumnType.eData
                    ? MainMod.drdatetime(a.Tag).CompareTo(MainMod.drdatetime(b.Tag))
                    : string.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase);
                return mOrder == SortOrder.Descending ? -r : r;
            }
        }
    }
}
