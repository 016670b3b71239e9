/*
 * Wraps a SqlCeDataReader so that each column is read by name and database nulls become type
 * defaults instead of cast failures. Those defaults are zero for numbers, false for booleans, null
 * for strings and byte arrays, and DateTime.MinValue for dates. Callers advance rows with Read and
 * dispose the wrapper to close the underlying reader.
 */
using System;
using System.Data.SqlServerCe;

namespace NoahCfgDatabaseInterface
{
    class SmartDataReader : IDisposable
    {
        private System.DateTime defaultDate = System.DateTime.MinValue;
        SqlCeDataReader reader;

        public SmartDataReader(SqlCeDataReader reader)
        {
            this.reader = reader;
        }

        public int GetInt32(string column)
        {
            return reader.IsDBNull(reader.GetOrdinal(column)) ? 0 : (int)reader[column];
        }

        public short GetInt16(string column)
        {
            return reader.IsDBNull(reader.GetOrdinal(column)) ? (short)0 : (short)reader[column];
        }

        public float GetFloat(string column)
        {
            // Goes through the value's text form, so any column whose value prints as a number is
            // accepted. The text is parsed using the current culture.
            return reader.IsDBNull(reader.GetOrdinal(column)) ? 0f : float.Parse(reader[column].ToString());
        }

        public bool GetBoolean(string column)
        {
            return reader.IsDBNull(reader.GetOrdinal(column)) ? false : (bool)reader[column];
        }

        public string GetString(string column)
        {
            return reader.IsDBNull(reader.GetOrdinal(column)) ? null : reader[column].ToString();
        }
        public DateTime GetDateTime(string column)
        {
            return reader.IsDBNull(reader.GetOrdinal(column)) ? defaultDate : (DateTime)reader[column];
        }

        public byte[] GetImage(string column)
        {
            return reader.IsDBNull(reader.GetOrdinal(column)) ? null : (byte[])reader[column];
        }

        public bool Read()
        {
            return reader.Read();
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Closes the reader only if it is still open. The reference is then dropped, so the
            // wrapper cannot be used after Dispose.
            if (!this.reader.IsClosed)
            {
                reader.Close();
            }
            reader = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
