/*
 * These xUnit tests run the FaceTransfer classes against a live MySQL database reached through
 * ConnectionClass. ConnectionClass takes its user and password from HRMS_DB_USER and
 * HRMS_DB_PASSWORD. Each database test first deletes rows that carry its own keys and then inserts
 * what it needs, so a rerun starts from a known state. Tests that change those variables or
 * Console.Out restore them in finally blocks, because other tests read the same settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using FaceTransfer;
using MySql.Data.MySqlClient;
using Xunit;

namespace Hrms.Tests
{
    public class FaceTransferTests
    {
        [Fact]
        public void ConnectsAndDisconnects()
        {
            ConnectionClass connectionClass = new ConnectionClass();
            MySqlConnection connection = connectionClass.Connection();

            Assert.True(connectionClass.OpenConnection());
            Assert.Equal(ConnectionState.Open, connection.State);
            Assert.True(connectionClass.CloseConnection());
            Assert.Equal(ConnectionState.Closed, connection.State);
        }

        [Fact]
        public void WrongPasswordGivesFalseAndTheMessage()
        {
            string password = Environment.GetEnvironmentVariable("HRMS_DB_PASSWORD");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                // The prefix makes the password differ even when the variable is unset, since null
                // concatenates as empty and gives "wrong-".
                Environment.SetEnvironmentVariable("HRMS_DB_PASSWORD", "wrong-" + password);
                // Console output is captured so the failure message that OpenConnection prints can
                // be checked once the console is restored.
                Console.SetOut(output);
                ConnectionClass connectionClass = new ConnectionClass();
                connectionClass.Connection();
                Assert.False(connectionClass.OpenConnection());
            }
            finally
            {
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("HRMS_DB_PASSWORD", password);
            }
            Assert.Contains("Invalid username/password", output.ToString());
        }

        [Fact]
        public void WithoutTheSettingsThereIsNoUserOrPassword()
        {
            string user = Environment.GetEnvironmentVariable("HRMS_DB_USER");
            string password = Environment.GetEnvironmentVariable("HRMS_DB_PASSWORD");
            try
            {
                // With both variables cleared, the built connection string is expected to carry an
                // empty user and an empty password rather than fail.
                Environment.SetEnvironmentVariable("HRMS_DB_USER", null);
                Environment.SetEnvironmentVariable("HRMS_DB_PASSWORD", null);
                MySqlConnectionStringBuilder settings = new MySqlConnectionStringBuilder(new ConnectionClass().Connection().ConnectionString);
                Assert.Equal(("", ""), (settings.UserID, settings.Password));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HRMS_DB_USER", user);
                Environment.SetEnvironmentVariable("HRMS_DB_PASSWORD", password);
            }
        }

        [Fact]
        public void TheSamePunchAgainLeavesOneRow()
        {
            using (MySqlConnection connection = Db.Open())
            {
                Db.Exec(connection, "DELETE FROM hrms.attendance_log WHERE ac_no = @p0", "T2");
                Attendance punch = new Attendance("T2", new DateTime(2026, 1, 5, 8, 30, 0), false, "M2", "1", "127.0.0.2", new DateTime(2026, 1, 5));
                AttendanceDAO dao = new AttendanceDAO();

                // The same punch is added twice, the second time marked processed. The assertions
                // expect Add to update the existing row instead of adding a duplicate.
                dao.Add(punch, connection);
                punch.IsProcessed = true;
                dao.Add(punch, connection);

                // COUNT(*) comes back from MySQL as a long, hence 1L.
                Assert.Equal(1L, Db.Exec(connection, "SELECT COUNT(*) FROM hrms.attendance_log WHERE ac_no = @p0", "T2"));
                Assert.Equal("M2", Db.Exec(connection, "SELECT machine_id FROM hrms.attendance_log WHERE ac_no = @p0 AND processed = 1", "T2"));
            }
        }

        static void AddMachine(MySqlConnection connection, string machineId, string machineIp, object port, object name, object siteId)
        {
            Db.Exec(connection, "DELETE FROM hrms.attendance_machine WHERE machine_id = @p0", machineId);
            // A null name also nulls status and last_sync_date, which gives a row where only the
            // id, IP and port (possibly null) are set.
            Db.Exec(connection, "INSERT INTO hrms.attendance_machine (machine_id, machine_ip, port_number, machine_name, site_id, status, last_sync_date) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                machineId, machineIp, port, name, siteId, name == null ? null : "Active", name == null ? (object)null : new DateTime(2026, 1, 1));
        }

        [Fact]
        public void FindsMachinesBySiteAndIp()
        {
            using (MySqlConnection connection = Db.Open())
            {
                AddMachine(connection, "M3A", "127.0.0.3", 5005, "Gate", 7);
                AddMachine(connection, "M3B", "127.0.0.3", null, null, null);
                AttendanceMachineDAO dao = new AttendanceMachineDAO();

                // Site "0" matches any site, so both the site-7 machine and the one with a null
                // site come back.
                List<AttendanceMachine> anySite = dao.getAttendanceMachineDetails(connection, "0", "127.0.0.3");
                Assert.Equal(new[] { "M3A", "M3B" }, anySite.Select(m => m.MachineId).OrderBy(id => id));

                AttendanceMachine gate = Assert.Single(dao.getAttendanceMachineDetails(connection, "7", "127.0.0.3"));
                Assert.Equal(("M3A", 5005, "Gate", 7, "Active", new DateTime(2026, 1, 1)),
                    (gate.MachineId, gate.PortNumber, gate.MachineName, gate.SiteId, gate.Status, gate.LastSyncDate));

                // Null columns are expected to read as 0, "" and DateTime.MinValue rather than
                // throw.
                AttendanceMachine empty = anySite.Single(m => m.MachineId == "M3B");
                Assert.Equal(("127.0.0.3", 0, "", 0, "", DateTime.MinValue),
                    (empty.MachineIp, empty.PortNumber, empty.MachineName, empty.SiteId, empty.Status, empty.LastSyncDate));

                // 40000 lies above the 16-bit signed limit of 32767, and the assertion expects
                // port and site back unchanged. A separate IP keeps M3A and M3B out of the result.
                AddMachine(connection, "M3C", "127.0.0.30", 40000, "Dock", 40000);
                AttendanceMachine dock = Assert.Single(dao.getAttendanceMachineDetails(connection, "40000", "127.0.0.30"));
                Assert.Equal((40000, 40000), (dock.PortNumber, dock.SiteId));
            }
        }

        [Fact]
        public void UpdatesAMachine()
        {
            using (MySqlConnection connection = Db.Open())
            {
                AddMachine(connection, "M4", "127.0.0.4", 5005, "Gate", 1);
                AttendanceMachineDAO dao = new AttendanceMachineDAO();

                // The row is found afterwards under the new site 2, so update rewrites the site
                // along with port, name, status and sync date.
                dao.update(new AttendanceMachine("M4", "127.0.0.4", 4370, "Hall", 2, "Inactive", new DateTime(2026, 2, 3, 4, 5, 6)), connection);

                AttendanceMachine machine = Assert.Single(dao.getAttendanceMachineDetails(connection, "2", "127.0.0.4"));
                Assert.Equal((4370, "Hall", "Inactive", new DateTime(2026, 2, 3, 4, 5, 6)),
                    (machine.PortNumber, machine.MachineName, machine.Status, machine.LastSyncDate));
            }
        }

        [Fact]
        public void ListsEnrolledEmployeesInNumericOrder()
        {
            using (MySqlConnection connection = Db.Open())
            {
                Db.Exec(connection, "DELETE FROM hrms.attendance_machine_user WHERE machine_id = @p0", "M5");
                // Serial numbers are stored as text, and row '3' is flagged deleted.
                Db.Exec(connection, "INSERT INTO hrms.attendance_machine_user (machine_id, serial_number, is_deleted) VALUES (@p0, '10', 0), (@p0, '9', 0), (@p0, '3', 1), (@p0, '2', 0)", "M5");

                (List<Attendance> employees, int count) = new AttendanceMachineDAO().GetEmployees(connection, "M5");

                // The expected numeric order 2, 9, 10 differs from text order 10, 2, 9, and the
                // deleted serial 3 is left out.
                Assert.Equal(new[] { "2", "9", "10" }, employees.Select(e => e.AcNo));
                Assert.Equal(3, count);
            }
        }

        [Fact]
        public void FindsTheMachineThatHoldsAnEmployee()
        {
            using (MySqlConnection connection = Db.Open())
            {
                AddMachine(connection, "M6", "127.0.0.6", 4370, "Gate", 1);
                // Deleting by serial number ensures M6 is the only machine that holds T6.
                Db.Exec(connection, "DELETE FROM hrms.attendance_machine_user WHERE serial_number = @p0", "T6");
                Db.Exec(connection, "INSERT INTO hrms.attendance_machine_user (machine_id, serial_number) VALUES (@p0, @p1)", "M6", "T6");
                TransferFaceDAO dao = new TransferFaceDAO();

                TransferFace.MachineInfo found = dao.GetMachine("T6", connection);
                Assert.Equal(("127.0.0.6", 4370), (found.MachineIp, found.PortNumber));

                TransferFace.MachineInfo unknown = dao.GetMachine("T6-unknown", connection);
                // An unknown employee yields a null IP and port 0, which Program relies on.
                Assert.Equal((null, 0), (unknown.MachineIp, unknown.PortNumber));
            }
        }
    }
}
