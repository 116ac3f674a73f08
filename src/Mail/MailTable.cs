/*
 * Keeps mail headers as rows of an ADO.NET DataTable, exposes them as a collection of MailHeader,
 * and offers a DataView for binding. Adding flattens a header into fixed column positions.
 * Enumeration and GetInfoById rebuild each header by asking MailReaderManager for the message
 * named by the row's source path and entry id, then stamping the row's Id as CacheId. Begin,
 * Commit and Rollback wrap BeginLoadData/EndLoadData with AcceptChanges or RejectChanges, and
 * outside a transaction each Add and Remove accepts its change at once. Only Commit and Clear
 * raise DataUpdated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Zaltenor.MailDex.Lib.Messaging;
using Zaltenor.MailDex.Lib.Util;
using Zaltenor.Mail;
using Zaltenor.Toys;


namespace Zaltenor.Mail {
    public class MailTable : IMailTable {

        #region TableEnumerator

        /// <summary>
        /// Turns each DataRow of the underlying row enumerator into a freshly read MailHeader on
        /// MoveNext. Because null also marks the end, a row whose message cannot be read stops the
        /// enumeration, and later rows are not visited.
        /// </summary>
        public class TableEnumerator : IEnumerator<MailHeader> {

            private MailHeader _current;
            private IEnumerator _table_enum;
            private string dateFormat;

            public TableEnumerator(IEnumerator table_enumerator, string dateFormat) {
                this.dateFormat = dateFormat;
                this._table_enum = table_enumerator;
            }

            #region IEnumerator<MailHeader> Members

            public MailHeader Current {
                get { return _current; }
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Only drops the reference, so a later MoveNext or Reset throws
            /// NullReferenceException.
            /// </summary>
            public void Dispose() {
                _table_enum = null;
            }

            #endregion

            #region IEnumerator Members

            object IEnumerator.Current {
                get { return _current; }
            }

            public bool MoveNext() {
                if (_table_enum.MoveNext()) {
                    MailTable._RowToHeader(_table_enum.Current as DataRow, out _current);
                } else {
                    _current = null;
                }
                return _current != null;
            }

            public void Reset() {
                _current = null;
                _table_enum.Reset();
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Create table
        /// </summary>
        public MailTable(string dateFormat) {
            // In design mode nothing is built: _data_table and _data_view stay null and no
            // localization handler is attached, so members that touch the table then throw
            // NullReferenceException.
            if (!DesignMode) {
                this.dateFormat = dateFormat;
                _data_table = new DataTable();
                _DeployTable(_data_table);
                _data_view = new DataView(_data_table);
                LocalizerContext.EventUpdate += new EventHandler(_LocalizerContext_EventUpdate);
            }
        }

        public bool DesignMode {
            get {
                return Context.DesignMode;
            }
        }

        /// <summary>
        /// Wrap table
        /// </summary>
        public MailTable(DataTable table, bool deploy) {
            // Column access elsewhere is by position, so a wrapped table is expected to have the
            // column order _DeployTable creates. This path leaves dateFormat null and does not
            // subscribe to localization updates.
            _data_table = table;
            if (deploy)
                _DeployTable(_data_table);
            _data_view = new DataView(_data_table);
        }

        public event EventHandler DataUpdated;

        /// <summary>
        /// Begin does nothing while a transaction is open, so transactions do not nest, and the
        /// first Commit or Rollback ends the whole thing. BeginLoadData suspends notifications,
        /// index maintenance and constraints until EndLoadData.
        /// </summary>
        public void Begin() {
            if (!_in_transaction) {
                _data_table.BeginLoadData();
                _in_transaction = true;
            }
        }

        /// <summary>
        /// RejectChanges returns every row to its state at the last AcceptChanges: rows added since
        /// then disappear and rows deleted since then come back. No DataUpdated is raised.
        /// </summary>
        public void Rollback() {
            if (_in_transaction) {
                _data_table.RejectChanges();
                _data_table.EndLoadData();
                _in_transaction = false;
            }
        }

        /// <summary>
        /// AcceptChanges makes pending deletions final and marks added rows unchanged. DataUpdated
        /// is raised only after load mode has ended.
        /// </summary>
        public void Commit() {
            if (_in_transaction) {
                _data_table.AcceptChanges();
                _data_table.EndLoadData();
                _in_transaction = false;
                _OnDataUpdated();
            }
        }

        public System.Data.DataView Data {
            get { return _data_view; }

        }

        /// <summary>
        /// Joins a caller's open transaction instead of committing it. Only when none was open does
        /// it wrap the batch in its own Begin/Commit, giving one DataUpdated for the whole array.
        /// </summary>
        public void Add(MailHeader[] array) {
            bool in_transaction = _in_transaction;
            if (!in_transaction)
                Begin();
            foreach (MailHeader item in array) {
                Add(item);
            }
            if (!in_transaction)
                Commit();
        }

        /// <summary>
        /// Returns null both for an unknown id and when the row's message can no longer be read.
        /// </summary>
        public MailHeader GetInfoById(int id) {
            MailHeader info = null; DataRow dr = _GetRowById(id);
            if (dr != null) _RowToHeader(dr, out info);
            return info;
        }

        public MailHeader[] SelectIf(MailHeader info_mask) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Because Begin does nothing inside an open transaction, calling this during one commits
        /// or rolls back that outer transaction too. On any exception the rows already removed are
        /// restored and the exception is rethrown.
        /// </summary>
        public void RemoveRange(IEnumerable<MailHeader> headers) {
            try {
                Begin();
                foreach (MailHeader item in headers) {
                    this.Remove(item);
                }
                Commit();
            } catch {
                Rollback();
                throw;
            }
        }

        #region ICollection<T> Members

        /// <summary>
        /// Until Commit, this still counts rows deleted during an open transaction, because Delete
        /// on an already accepted row only marks it.
        /// </summary>
        public int Count {
            get {
                return _data_table.Rows.Count;
            }
        }

        public void Add(MailHeader item) {
            // NewRow fills the auto-increment Id, and _HeaderToRow starts at column 1 and never
            // writes it. Adding the same header twice therefore gives two rows with different Ids.
            DataRow dr = _data_table.NewRow();
            _HeaderToRow(item, ref dr);
            _data_table.Rows.Add(dr);
            // Outside a transaction the row is accepted at once, so a later Rollback cannot undo
            // it, and no DataUpdated is raised here.
            if (!_in_transaction) {
                _data_table.AcceptChanges();
            }
        }

        public void Clear() {
            _data_table.Clear();
            _OnDataUpdated();
        }

        /// <summary>
        /// Matches on CacheId alone; no other header field is compared.
        /// </summary>
        public bool Contains(MailHeader item) {
            return _GetRowById(item.CacheId) != null;
        }

        /// <summary>
        /// Walks this collection's enumerator, so each element is read afresh through
        /// MailReaderManager and copying stops at the first unreadable row. The array needs room
        /// from index onward.
        /// </summary>
        public void CopyTo(MailHeader[] array, int index) {
            foreach (MailHeader item in this) {
                array[index++] = item;
            }
        }

        public bool IsReadOnly {
            get {
                return false;
            }
        }

        /// <summary>
        /// Delete on a row added in the current transaction removes it at once. On an accepted row
        /// it only marks it Deleted until Commit, and _GetRowById skips such rows.
        /// </summary>
        public bool Remove(MailHeader item) {
            bool removed;
            DataRow dr = _GetRowById(item.CacheId);
            if (dr == null) {
                removed = false;
            } else {
                dr.Delete();
                if (!_in_transaction)
                    _data_table.AcceptChanges();
                removed = true;
            }
            return removed;
        }

        #endregion

        #region IEnumerable<MailHeader> Members

        /// <summary>
        /// Each enumeration reads every message again through _RowToHeader; nothing is cached
        /// between passes.
        /// </summary>
        public IEnumerator<MailHeader> GetEnumerator() {
            return new MailTable.TableEnumerator(_data_table.Rows.GetEnumerator(), dateFormat);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return new MailTable.TableEnumerator(_data_table.Rows.GetEnumerator(), dateFormat);
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// An array that is not a MailHeader[] becomes null here, and the inner CopyTo then throws
        /// NullReferenceException as soon as there is a row to copy.
        /// </summary>
        public void CopyTo(Array array, int index) {
            CopyTo(array as MailHeader[], index);
        }

        public bool IsSynchronized {
            get {
                return false;
            }
        }

        private object _lock = new object();
        public object SyncRoot {
            get {
                return _lock;
            }
        }

        #endregion

        #region Private methods

        private void _LocalizerContext_EventUpdate(object sender, EventArgs e) {
            _data_table.BeginLoadData();
            _UpdateLocalization();
            _data_table.EndLoadData();
        }

        /// <summary>
        /// Only the visible columns get a caption here. Id, EntryId, the Data columns,
        /// SourceSubFormat and Tag keep their column names, which are the default captions.
        /// </summary>
        private void _UpdateLocalization() {
            column_Subject.Caption = Localizer.MailTable_FieldSubject;
            column_From.Caption = Localizer.MailTable_FieldFrom;
            column_To.Caption = Localizer.MailTable_FieldTo;
            column_CC.Caption = Localizer.MailTable_FieldCC;
            column_BCC.Caption = Localizer.MailTable_FieldBCC;
            column_DeliveryTime.Caption = Localizer.MailTable_FieldDeliveryTime;
            column_SubmitTime.Caption = Localizer.MailTable_FieldSubmitTime;
            column_SourceFormat.Caption = Localizer.MailTable_FieldSourceFormat;
            column_SourcePath.Caption = Localizer.MailTable_FieldSourcePath;
            column_InternalPath.Caption = Localizer.MailTable_FieldInternalPath;
            column_HasAttachments.Caption = Localizer.MailTable_FieldHasAttachments;
            column_SizeKB.Caption = Localizer.MailTable_FieldSize_KB;
            column_Filename.Caption = Localizer.MailTable_FieldFilename;
        }

        /// <summary>
        /// Builds the columns in a fixed order that _HeaderToRow and _RowToHeader rely on by index:
        /// 0 Id, 1 EntryId, 2 Subject, 3 From, 4 FromData, 5 To, 6 ToData, 7 CC, 8 CCData, 9 BCC,
        /// 10 BCCData, 11 DeliveryTime, 12 SubmitTime, 13 SourceFormat, 14 SourcePath, 15
        /// InternalPath, 16 HasAttachments, 17 SizeKB, 18 File, 19 SourceSubFormat, 20 Tag.
        /// Inserting or reordering a column shifts those indexes.
        /// </summary>
        private void _DeployTable(DataTable table) {
            table.BeginInit();

            // Id
            column_Id = new DataColumn("Id", typeof(int));
            column_Id.Unique = true;
            // With the default seed 0 and step 1, each new row gets the next Id, which later
            // becomes the header's CacheId.
            column_Id.AutoIncrement = true;
            column_Id.ColumnMapping = MappingType.Hidden; // XML serialization
            column_Id.AllowDBNull = false;
            table.Columns.Add(column_Id);

            // EntryId
            column_EntryId = new DataColumn("EntryId", typeof(string));
            column_EntryId.ColumnMapping = MappingType.Hidden;
            table.Columns.Add(column_EntryId);

            // Subject
            column_Subject = new DataColumn("Subject", typeof(string));
            table.Columns.Add(column_Subject);

            // From
            column_From = new DataColumn("From", typeof(string));
            table.Columns.Add(column_From);

            // From (data)
            column_FromData = new DataColumn("FromData", typeof(string));
            column_FromData.ColumnMapping = MappingType.Hidden; // XML serialization
            table.Columns.Add(column_FromData);

            // To
            column_To = new DataColumn("To", typeof(string));
            table.Columns.Add(column_To);

            // To (data)
            column_ToData = new DataColumn("ToData", typeof(string));
            column_ToData.ColumnMapping = MappingType.Hidden;
            table.Columns.Add(column_ToData);

            // CC
            column_CC = new DataColumn("CC", typeof(string));
            table.Columns.Add(column_CC);

            // CC (data)
            column_CCData = new DataColumn("CCData", typeof(string));
            column_CCData.ColumnMapping = MappingType.Hidden;
            table.Columns.Add(column_CCData);

            // BCC
            column_BCC = new DataColumn("BCC", typeof(string));
            table.Columns.Add(column_BCC);

            // BCC (data)
            column_BCCData = new DataColumn("BCCData", typeof(string));
            column_BCCData.ColumnMapping = MappingType.Hidden;
            table.Columns.Add(column_BCCData);

            // DeliveryTime
            column_DeliveryTime = new DataColumn("DeliveryTime", typeof(DateTime));
            table.Columns.Add(column_DeliveryTime);

            // SubmitTime
            column_SubmitTime = new DataColumn("SubmitTime", typeof(DateTime));
            table.Columns.Add(column_SubmitTime);

            // SourceFormat
            column_SourceFormat = new DataColumn("SourceFormat", typeof(string));
            table.Columns.Add(column_SourceFormat);

            // SoursePath
            column_SourcePath = new DataColumn("SourcePath", typeof(string));
            table.Columns.Add(column_SourcePath);

            // InternalPath
            column_InternalPath = new DataColumn("InternalPath", typeof(string));
            table.Columns.Add(column_InternalPath);

            // HasAttachments
            column_HasAttachments = new DataColumn("HasAttachments", typeof(bool));
            table.Columns.Add(column_HasAttachments);

            // SizeKB
            column_SizeKB = new DataColumn("SizeKB", typeof(decimal));
            table.Columns.Add(column_SizeKB);

            // Filename
            column_Filename = new DataColumn("File", typeof(string));
            table.Columns.Add(column_Filename);

            // SourceSubFormat
            column_SourceSubFormat = new DataColumn("SourceSubFormat", typeof(string));
            table.Columns.Add(column_SourceSubFormat);

            // Tag
            column_Tag = new DataColumn("Tag", typeof(object));
            table.Columns.Add(column_Tag);

            // Captions are set after all columns exist, still inside BeginInit.
            _UpdateLocalization();
            table.EndInit();
        }

        private DataRow _GetRowById(int id) {
            DataRow row = null;
            // Linear scan, so each lookup costs O(rows). Cast (int)item[0] throws if a row has a
            // null Id. A row marked deleted is removed already and is not found.
            foreach (DataRow item in _data_table.Rows) {
                if (item.RowState != DataRowState.Deleted && (int)item[0] == id) {
                    row = item;
                    break;
                }
            }
            return row;
        }

        /// <summary>
        /// Writes by column index, never by name. The Data columns receive PackToString output
        /// while the display columns receive ToString, and a null recipient list becomes an empty
        /// string in both.
        /// </summary>
        private void _HeaderToRow(MailHeader header, ref DataRow row) {
            row[1] = header.EntryId;                      // EntryId
            row[2] = header.Subject;                      // Subject
            row[3] = header.From;                         // From
            row[4] = header.From != null ? header.From.PackToString() : string.Empty;  // From (data)
            row[5] = header.To != null ? header.To.ToString() : string.Empty;          // To
            row[6] = header.To != null ? header.To.PackToString() : string.Empty;      // To (data)
            row[7] = header.CC != null ? header.CC.ToString() : string.Empty;          // CC
            row[8] = header.CC != null ? header.CC.PackToString() : string.Empty;      // CC (data)
            row[9] = header.BCC != null ? header.BCC.ToString() : string.Empty;        // BCC
            row[10] = header.BCC != null ? header.BCC.PackToString() : string.Empty;    // BCC (data)
            // A missing time is stored as DBNull rather than DateTime.MinValue, so the view sorts
            // and filters it as null.
            if (header.HasDeliveryTime) {
                row[11] = header.DeliveryTime;
            } else {
                row[11] = DBNull.Value;
            }
            if (header.HasSubmitTime) {
                row[12] = header.SubmitTime;  // SubmitTime
            } else {
                row[12] = DBNull.Value;
            }
            row[13] = header.SourceFormat.ToString();     // SourceFormat
            row[14] = header.SourcePath;                  // SourcePath
            row[15] = header.InternalPath;                // InternalPath
            row[16] = header.HasAttachments;              // HasAttachments
            // Math.Round rounds halves to even by default, so 2.5 becomes 2, 3.5 becomes 4 and 2.6
            // becomes 3. The long is then stored in the decimal column.
            row[17] = (long)Math.Round(header.SizeKB); // SizeKB
            row[18] = header.Filename;                    // Filename
            row[19] = header.SourceSubFormat.ToString();  // SourceSubFormat
        }
        /// <summary>
        /// Ignores the stored display columns. Only SourcePath (14) and EntryId (1) locate the
        /// message, and only Id (0) is copied back, as CacheId. header stays null when the message
        /// cannot be read or wrapped.
        /// </summary>
        private static void _RowToHeader(DataRow row, out MailHeader header) {
            header = null;
            Message msg = MailReaderManager.Instance.ReadMessage(row[14] as string, row[1] as string);
            if (msg == null) return;

            header = Zaltenor.MV.Mail.MessageToMailHeader.Wrap(msg, row[14] as string);
            if (header == null) return;

            header.CacheId = (int)row[0];
        }

        private void _OnDataUpdated() {
            if (DataUpdated != null)
                DataUpdated(this, EventArgs.Empty);
        }

        private string _TimeToString(DateTime time) {
            string str;
            if (time.Year == 1)
                str = "";
            else
                str = time.ToString();
            return str;
        }

        private DateTime _StringToTime(string time) {
            DateTime datetime;
            if (String.IsNullOrEmpty(time))
                datetime = DateTime.MinValue;
            else
                datetime = DateTime.Parse(time);
            return datetime;
        }

        #endregion

        #region Private members

        private DataTable _data_table;
        private DataView _data_view;
        /// <summary>
        /// True between Begin and Commit or Rollback. Add and Remove check it to decide whether to
        /// accept each change at once.
        /// </summary>
        private bool _in_transaction = false;
        private string dateFormat;

        private DataColumn column_Id;
        private DataColumn column_EntryId;
        private DataColumn column_Subject;
        private DataColumn column_From;
        private DataColumn column_FromData;
        private DataColumn column_To;
        private DataColumn column_ToData;
        private DataColumn column_CC;
        private DataColumn column_CCData;
        private DataColumn column_BCC;
        private DataColumn column_BCCData;
        private DataColumn column_DeliveryTime;
        private DataColumn column_SubmitTime;
        private DataColumn column_SourceFormat;
        private DataColumn column_SourcePath;
        private DataColumn column_InternalPath;
        private DataColumn column_HasAttachments;
        private DataColumn column_SizeKB;
        private DataColumn column_Filename;
        private DataColumn column_SourceSubFormat;
        private DataColumn column_Tag;

        #endregion
    }
}
