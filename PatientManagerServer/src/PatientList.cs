using System;
using System.Collections.Generic;
using System.Linq;
using BusinessSystemExternalControlsLibrary;
using NoahSystemCS_SharedLib;
using PatientManagerServer;

namespace PatientManagerServer
{
    /// <summary>
    /// A class to support returning virtual list of patients. 
    /// </summary>
    public class PatientList
    {
        private const int DEFAULT_PAGE_SIZE = 100;
        private const int DEFAULT_BUFFER_SIZE = 4;

        public List<Patient> patientsToAdd;

        string _columns;
        string _sortInf;
        readonly bool _bSortByRecentAction;
        readonly int _sortRecentActionUserId;
        int _bufferPageSize;
        int _totalRecordCount;
        int _pageSize;

        int _page;
        PatientManager _server;
        List<Patient> _bufferedPatients;

        public PatientList(PatientManager server, int pageSize, string columns, string sortInf, bool bSortByRecentAction, int SortRecentActionUserID)
            : this(server, pageSize, columns, sortInf, DEFAULT_BUFFER_SIZE, bSortByRecentAction, SortRecentActionUserID)
        {
        }

        //length of paged data in patients, invariant
        // total buffer size = pageSize * bufferSize.

        public PatientList(PatientManager server, int pageSize, string columns, string sortInf, int bufferPageSize, bool bSortByRecentAction, int SortRecentActionUserID)
        {
            _server = server;
            _totalRecordCount = _server.GetPatientCountBySearchField(null, null);

            _columns = columns;
            _sortInf = sortInf;

            _bSortByRecentAction = bSortByRecentAction;
            _sortRecentActionUserId = SortRecentActionUserID;

            _bufferPageSize = (bufferPageSize != 0) ? bufferPageSize : DEFAULT_BUFFER_SIZE;
            _pageSize = (pageSize != 0) ? pageSize : DEFAULT_PAGE_SIZE;
            _page = 0;

            _bufferedPatients = new List<Patient>();

            //initialize the _bufferPageSize pages
            InitializeBuffer();

            //load one page to retrieve the page held in the patients variable
            LoadFromBuffer(_pageSize);
        }

        /// <summary>
        /// Initialize buffer. Loads all data upto buffer
        /// </summary>
        private void InitializeBuffer()
        {
            int bufferSize = (_bufferPageSize * _pageSize); 

            List<Patient> buffered = new List<Patient>();

            _server.GetPatientSorted(
                bufferSize, 
                _page, 
                _columns, _sortInf, out buffered, _bSortByRecentAction, _sortRecentActionUserId, null);

            _bufferedPatients.AddRange(buffered);
            _page = _bufferPageSize;
        }

        /// <summary>
        /// Remove items from header list
        /// </summary>
        private void RemoveFromBuffer(int count, int patientAddedCount)
        {


          if(_bufferedPatients.Count < count)
           {
                _bufferedPatients.RemoveRange(0, patientAddedCount);
                return;
            }
            _bufferedPatients.RemoveRange(0, count);
        }

        /// <summary>
        /// Appends another page size amount of data to the buffer. Calls db
        /// </summary>
        private void AddToBuffer()
        {
            if ((_pageSize * _page) >= _totalRecordCount)  //no more records
                return;


            List<Patient> additions = new List<Patient>();
            _server.GetPatientSorted(_pageSize, ++_page, _columns, _sortInf, out additions, _bSortByRecentAction, _sortRecentActionUserId, null);

            if (additions.Count > 0)
            {
                //add in page amount of records from the db to the end of the buffer
                for (int i = 0; i < additions.Count; i ++ )
                    _bufferedPatients.Add(additions[i]);
            }
        }

        /// <summary>
        /// Pop count items from the buffer and reload buffer if required. 
        /// </summary>
        /// <param name="count"></param>
        /// <returns>True</returns>
        public bool LoadFromBuffer(int count)
        {
            if (_bufferedPatients.Count <= 0)  //Server can't return any more than what we have
            {
                if (patientsToAdd != null)
                    patientsToAdd.Clear();
                return false;
            }

            //add the items to the list.
            patientsToAdd = new List<Patient>();
            
            patientsToAdd.AddRange(_bufferedPatients.Take(count).ToList());

            //remove the added items from the buffer.
            RemoveFromBuffer(count, patientsToAdd.ToList().Count);

            //check if need to cache more records
            int overlap = _bufferPageSize * _pageSize - _pageSize;
            if (_bufferedPatients.Count <= overlap)
                AddToBuffer();

            return true;
        }
    }
}
