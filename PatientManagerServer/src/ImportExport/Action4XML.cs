/*
 * Holds a settable copy of a Noah4Action's fields, filled either by the copying constructor or
 * property by property after the empty constructor. Null UserInitials and Description become empty
 * strings. XmlString and ConvertedBlob are never set by either constructor, so they stay null
 * until a caller assigns them.
 */
using System;
using NoahSystemCS_SharedLib;

namespace PatientManagerServer.ImportExport
{
    class Action4XML
    {
        private int _SessionID;
        private int _UserID;
        private string _UserInitials;
        private int _ModuleID;
        private string _Description;
        private short _DeviceType;
        private short _DataTypeCode;
        private short _DataFmtStd;
        private short _DataFmtExt;
        private DateTime _LastModifiedDate;
        private DateTime _CreateDate;
        private byte[]  _PublicBlob;
        private byte[] _ConvertedBlob;
        private bool _Removed;
        private bool _Hidden;
        private DateTime _ActionGroup;
        private string _XmlString;

        /// <summary>
        /// Leaves every field at its default: zero numbers, false flags, DateTime.MinValue dates,
        /// and null strings and arrays, so a caller must set each property it needs.
        /// </summary>
        public Action4XML()
        {
            
        }

        /// <summary>
        /// The order of the assignments does not matter, because each property setter only stores
        /// its value and none reads another field.
        /// </summary>
        public Action4XML(Noah4Action action)
        {
            this.SessionID = action.SessionID;
            this.UserID = action.UserID;
            // Null is replaced by an empty string so code reading these two strings later does not
            // have to check for null.
            this.UserInitials = action.UserInitials ?? string.Empty;
            this.ModuleID = action.ModuleID;
            this.Description = action.Description ?? string.Empty;
            this.DeviceType = action.DeviceType;
            this.DataTypeCode = action.DataTypeCode;
            this.DataFmtStd = action.DataFmtStd;
            this.DataFmtExt = action.DataFmtExt;
            this.LastModifiedDate = action.LastModifiedDate;
            // Stores the array reference that action.PublicBlob returns without copying the bytes,
            // so changing the contents through either object changes both.
            this.PublicBlob = action.PublicBlob;
            this.Removed = action.Removed;
            this.Hidden = action.Hidden;
            this.ActionGroup = action.ActionGroup;
            this.CreateDate = action.CreateDate;
        }

        public DateTime CreateDate
        {
            get { return this._CreateDate; }
            set { this._CreateDate = value; }
        }

        /// <summary>
        /// Not touched by either constructor, so it stays null until a caller assigns it.
        /// </summary>
        public string XmlString
        {
            get { return this._XmlString; }
            set { this._XmlString = value; }
        }

        public int SessionID
        {
            get { return this._SessionID; }
            set { this._SessionID = value; }
        }
        public int UserID
        {
            get { return this._UserID; }
            set { this._UserID = value; }
        }
        public string UserInitials
        { 
            get { return this._UserInitials; }
            set { this._UserInitials = value; }
        }
        public int ModuleID
        {
            get { return this._ModuleID; }
            set { this._ModuleID = value; }
        }
        public string Description
        { 
            get { return this._Description; }
            set { this._Description = value; }
        }
        public short DeviceType
        {
            get { return this._DeviceType; }
            set { this._DeviceType = value; }
        }
        public short DataTypeCode
        {
            get { return this._DataTypeCode; }
            set { this._DataTypeCode = value; }
        }
        public short DataFmtStd
        {
            get { return this._DataFmtStd; }
            set { this._DataFmtStd = value; }
        }
        public short DataFmtExt
        {
            get { return this._DataFmtExt; }
            set { this._DataFmtExt = value; }
        }
        public DateTime LastModifiedDate
        {
            get { return this._LastModifiedDate; }
            set { this._LastModifiedDate = value; }
        }
        public byte[] PublicBlob
        {
            get { return this._PublicBlob; }
            set { this._PublicBlob = value; }
        }

        public bool Removed
        {
            get { return this._Removed; }
            set { this._Removed = value; }
        }

        public bool Hidden
        {
            get { return this._Hidden; }
            set { this._Hidden = value; }
        }

        public DateTime ActionGroup
        {
            get { return this._ActionGroup; }
            set { this._ActionGroup = value; }
        } 
        /// <summary>
        /// Like XmlString, it is set only from outside and stays null on a freshly built object.
        /// </summary>
        public byte[] ConvertedBlob
        {
            get { return this._ConvertedBlob; }
            set { this._ConvertedBlob = value; }
        }
    }
}
