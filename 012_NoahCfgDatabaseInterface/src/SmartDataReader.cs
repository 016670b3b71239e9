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
            int ret_value = reader.IsDBNull(reader.GetOrdinal(column)) ? 0 : (int)reader[column];
            return ret_value;
        }

        public short GetInt16(string column)
        {
            short ret_value = reader.IsDBNull(reader.GetOrdinal(column)) ? (short)0 : (short)reader[column];
            return ret_value;
        }

        public float GetFloat(string column)
        {
            float ret_value = reader.IsDBNull(reader.GetOrdinal(column)) ? (float)0.0 : (float)float.Parse(reader[column].ToString());
            return ret_value;
        }

        public bool GetBoolean(string column)
        {
            bool ret_value = reader.IsDBNull(reader.GetOrdinal(column)) ? false : (bool)reader[column];
            return ret_value;
        }

        public string GetString(string column)
        {
            string ret_value = reader.IsDBNull(reader.GetOrdinal(column)) ? null : reader[column].ToString();
            return ret_value;
        }
        public DateTime GetDateTime(string column)
        {
            DateTime ret_value= reader.IsDBNull(reader.GetOrdinal(column)) ? defaultDate : (DateTime)reader[column];
            return ret_value;
        }

        public byte[] GetImage(string column)
        {
            byte[] ret_value = reader.IsDBNull(reader.GetOrdinal(column)) ? null : (byte[])reader[column];
            return ret_value;
        }

        public bool Read()
        {
            return reader.Read();
        }

        #region IDisposable Members

        public void Dispose()
        {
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
