/*
 * Declares an internal holder for a filtered attendance list and a DataTable.
 */
using System.Collections.Generic;
using FaceTransfer;
using System.Data;

namespace NorvaLia
{
    internal class HoldGridData
    {
        private List<Attendance> filteredList;
        private DataTable originalDataSource;
    }
}
