/*
 * Wraps a fixed array of DataRow objects in a forward cursor, so table data can be read row by row
 * with typed accessors. Each constructor fills the array once, and _RowIndex starts at -1, before
 * the first row. MoveNext, MoveTo, MoveEnd and ResetIndex then move that index. Every typed Get
 * method reads through GetData, which steps to row 0 by itself if no move has happened yet, and
 * turns DBNull into a fixed default value.
 */
using System;
using System.Data;
namespace Velleto.Db
{
    public class DataReaderEx
    {

        int _RowIndex = -1;
        DataRow[] _DataRows = null;
        public DataRow[] DataRows
        {
            get { return _DataRows; }
        }
        /// <summary>
        /// Reads the array directly, without the automatic step that GetData takes. At index -1
        /// (before any move, or after ResetIndex) this throws IndexOutOfRangeException.
        /// </summary>
        public DataRow CurrentRow
        {
            get { return _DataRows[_RowIndex]; }
        }
        public int RowIndex
        {
            get { return _RowIndex; }
        }
        public DataReaderEx(DataTable dataTable)
        {
            // Copies row references into a new array sized to the table at this moment. Rows added
            // to the table later are not seen, but edits to the copied rows are, since they are
            // the same objects.
            _DataRows = new DataRow[dataTable.Rows.Count];
            for (int x = 0; x < dataTable.Rows.Count; x++)
            {
                _DataRows[x] = dataTable.Rows[x];
            }
        }
        public DataReaderEx(DataRow dr)
        {
            _DataRows = new DataRow[1];
            _DataRows[0] = dr;
        }
        public DataReaderEx(DataRow[] drs)
        {
            // Keeps the caller's array itself, not a copy, so later changes to its elements show
            // through this reader.
            _DataRows = drs;
        }
        public bool MoveNext()
        {

            // Advances only while a next row exists. With 3 rows the index goes -1, 0, 1, 2, and
            // the fourth call returns false, leaving it at 2. With no rows, Length - 1 is -1, so
            // the first call already returns false.
            if (_RowIndex >= _DataRows.Length - 1) return false;
            else _RowIndex++;
            return true;
        }
        public void ResetIndex()
        {
            // Puts the cursor back before the first row, so a while (MoveNext()) loop can run over
            // the rows again.
            _RowIndex = -1;
        }
        public void MoveTo(int rowIndex)
        {
            // A value past the last row throws, with the largest valid index in the message. For 5
            // rows, MoveTo(4) lands on the last row and MoveTo(5) throws.
            if (rowIndex <= _DataRows.Length - 1)
            {
                _RowIndex = rowIndex;
            }
            else
                throw new Exception("rowIndex 超出范围(最大值为" + (_DataRows.Length - 1).ToString() + ")");
        }
        public void MoveEnd()
        {
            // On an empty array this sets -1, the same as the starting position.
            _RowIndex = _DataRows.Length - 1;
        }
        public object this[string ColumnName]
        {
            get { return GetData(ColumnName); }
        }
        public object this[int ColumnIndex]
        {
            get { return GetData(ColumnIndex); }
        }
        public int RowCount
        {
            get
            {
                return _DataRows.Length;
            }
        }
        /// <summary>
        /// If no move has happened yet, the first read steps to row 0 by itself. So a caller that
        /// reads a field before its first MoveNext() will then see MoveNext() go to row 1. With no
        /// rows the step fails, the index stays -1, and indexing the array throws.
        /// </summary>
        public object GetData(string ColumnName)
        {
            if (_RowIndex == -1)
            {
                MoveNext();
            }
            return _DataRows[_RowIndex][ColumnName];
        }
        public object GetData(int ColumnIndex)
        {
            if (_RowIndex == -1)
            {
                MoveNext();
            }
            return _DataRows[_RowIndex][ColumnIndex];
        }
        public string GetString(string ColumnName)
        {
            object obj= GetData(ColumnName);
            // A DBNull cell becomes an empty string. Any other value uses its own ToString(), so
            // numbers come back formatted for the current culture.
            if (obj.GetType() == typeof(System.DBNull))
            {
                return "";
            }
            else
            {
                return obj.ToString();
            }
            
        }
        public string GetString(int ColumnIndex)
        {
            object obj = GetData(ColumnIndex);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return "";
            }
            else
            {
                return obj.ToString();
            }
            
        }
        public Int32 GetInt(string ColumnName)
        {
            object obj = GetData(ColumnName);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0;
            }
            else
            {
                // Convert.ToInt32 parses strings and rounds fractions to the nearest even integer:
                // 2.5 gives 2 and 3.5 gives 4. Values outside the Int32 range throw
                // OverflowException.
                return Convert.ToInt32(obj);
            }
            
        }
        public Int32 GetInt(int ColumnIndex)
        {
            object obj = GetData(ColumnIndex);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(obj);
            }
        }
        public Int64 GetLong(string ColumnName)
        {
            object obj = GetData(ColumnName);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0L;
            }
            else
            {
                return Convert.ToInt64(obj);
            }
        }
        public Int64 GetLong(int ColumnIndex)
        {
            object obj = GetData(ColumnIndex);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0L;
            }
            else
            {
                return Convert.ToInt64(obj);
            }
        }
        public Int16 GetShort(string ColumnName)
        {
            object obj = GetData(ColumnName);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0;
            }
            else
            {
                // A value outside -32768..32767, such as 40000, makes Convert.ToInt16 throw
                // OverflowException instead of wrapping.
                return Convert.ToInt16(obj);
            }
        }
        public Int16 GetShort(int ColumnIndex)
        {
            object obj = GetData(ColumnIndex);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0;
            }
            else
            {
                return Convert.ToInt16(obj);
            }
        }
        public Double GetDouble(string ColumnName)
        {
            object obj = GetData(ColumnName);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0.0;
            }
            else
            {
                return Convert.ToDouble(obj);
            }
        }
        public Double GetDouble(int ColumnIndex)
        {
            object obj = GetData(ColumnIndex);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0.0;
            }
            else
            {
                return Convert.ToDouble(obj);
            }
        }
        public decimal GetDecimal(string ColumnName)
        {
            object obj = GetData(ColumnName);
            if (obj.GetType() == typeof(System.DBNull))
            {
                // DBNull gives 0 here, as in the other numeric getters, so a null cell and a
                // stored zero cannot be told apart.
                return 0;
            }
            else
            {
                return Convert.ToDecimal(obj);
            }
        }
        public decimal GetDecimal(int ColumnIndex)
        {
            object obj = GetData(ColumnIndex);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0;
            }
            else
            {
                return Convert.ToDecimal(obj);
            }
        }
        public Single GetSingle(string ColumnName)
        {
            object obj = GetData(ColumnName);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0F;
            }
            else
            {
                return Convert.ToSingle(obj);
            }
        }
        public Single GetSingle(int ColumnIndex)
        {
            object obj = GetData(ColumnIndex);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return 0F;
            }
            else
            {
                return Convert.ToSingle(obj);
            }
        }
        public bool GetBoolean(string ColumnName)
        {
            object obj = GetData(ColumnName);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return false;
            }
            else
            {
                // Convert.ToBoolean accepts bool values, numbers (nonzero is true) and the strings
                // True/False in any case. Other strings throw FormatException.
                return Convert.ToBoolean(obj);
            }
        }
        public bool GetBoolean(int ColumnIndex)
        {
            object obj = GetData(ColumnIndex);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return false;
            }
            else
            {
                return Convert.ToBoolean(obj);
            }
        }
        /// <summary>
        /// 得到指定的DateTime
        /// </summary>
        /// <param name="ColumnName">字段名</param>
        /// <returns>如果为NULL值则返回为1970-1-1 0:0:0</returns>
        public DateTime GetDateTime(string ColumnName)
        {
            object obj = GetData(ColumnName);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return DateTime.Parse("1970-01-01 00:00:00");
            }
            else
            {
                return Convert.ToDateTime(obj);
            }
        }
        /// <summary>
        /// 得到指定的DateTime，
        /// </summary>
        /// <param name="ColumnIndex">序号</param>
        /// <returns>如果为NULL值则返回为1970-1-1 0:0:0</returns>
        public DateTime GetDateTime(int ColumnIndex)
        {
            object obj = GetData(ColumnIndex);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return DateTime.Parse("1970-01-01 00:00:00");
            }
            else
            {
                return Convert.ToDateTime(obj);
            }
        }
        public byte[] GetBytes(string ColumnName)
        {
            object obj = GetData(ColumnName);
            // Unlike the value-type getters, DBNull here yields null, so callers must check before
            // using the array.
            if (obj.GetType() == typeof(System.DBNull))
            {
                return null;
            }
            else
            {
                // This is a direct cast, so a non-binary cell throws InvalidCastException. The
                // array returned is the same object the row holds.
                return (byte[])obj;
            }
        }
        public byte[] GetBytes(int ColumnIndex)
        {
            object obj = GetData(ColumnIndex);
            if (obj.GetType() == typeof(System.DBNull))
            {
                return null;
            }
            else
            {
                return (byte[])obj;
            }
        }
    }
}
