/*
 * Keeps one row per input or output of a module and keeps that list matched to the module. Setting
 * DataSource rebuilds the rows from the module's IOs. AddIO adds an IO to the module first and
 * then a row for it. RemoveIO removes the IO from the module first and then its row. After each
 * change the rows are renumbered from 1. IsOutput must be set before DataSource, since it picks
 * which IO list is read and changed.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Dorderix.Xml;
using VM.Core;

namespace Apps.XmlParser.ParamTab
{
    /// <summary>
    /// The editable rows of a module's inputs or outputs, one row per IO of DataSource. Adding a
    /// row adds an IO to the module, deleting a row removes it.
    /// </summary>
    public class DynamicIOContainer<T> : BaseNode, IDynamic where T : DynamicIO, new()
    {
        private VmModule dataSource;

        public bool IsOutput { get; set; }

        public ObservableCollection<T> Items { get; } = new ObservableCollection<T>();

        public VmModule DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                Items.Clear();
                if (dataSource == null)
                    return;
                // Copies the IO list first, so rows are built from a fixed snapshot.
                foreach (var io in (IsOutput ? dataSource.Outputs : dataSource.Inputs).ToList())
                {
                    AddRow(io);
                }
            }
        }

        private string InOutName
        {
            get { return IsOutput ? "Output" : "Input"; }
        }

        private T AddRow(VmIO io, int index = -1)
        {
            var row = new T { IoDataSource = io };
            row.SetParentNode(this);
            // An index of -1 or past the end appends the row. Example: with three rows, index 1
            // inserts the new row second, and the rows are numbered "1" to "4".
            if (index < 0 || index > Items.Count)
                Items.Add(row);
            else
                Items.Insert(index, row);
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].IndexA = (i + 1).ToString();
            }
            return row;
        }

        public object AddIO(string name = null, string type = null, int index = -1)
        {
            // Without a module, no IO is added and null is returned.
            if (dataSource == null)
                return null;
            var io = VmModuleExtern.AddIOByNameType(dataSource, InOutName, name, type);
            return AddRow(io, index);
        }

        public void RemoveIO(object obj)
        {
            var row = obj as T;
            if (row == null || dataSource == null)
                return;
            // The module's IO goes first; the row follows and the rest are renumbered.
            dataSource.RemoveIo(InOutName, row.IoDataSource);
            Items.Remove(row);
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].IndexA = (i + 1).ToString();
            }
        }
    }
}
