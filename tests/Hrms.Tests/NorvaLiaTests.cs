/*
 * These tests cover the NorvaLia classes RegisteredUsers, SaveTemplate and MachineConnectivity.
 * The database tests reset the rows for their own employee ids before inserting, so reruns give
 * the same result. The two device-command tests build device info from an AttendanceMachine and
 * call ExecuteCommad without touching the database.
 */
using System;
using System.Data;
using System.Linq;
using FaceTransfer;
using MySql.Data.MySqlClient;
using NorvaLia;
using Xunit;

namespace Hrms.Tests
{
    public class NorvaLiaTests
    {
        /// <summary>
        /// Every template of the employee is deleted first, then each pair is inserted with its
        /// is_active flag. Called with no pairs, it leaves the employee with no templates.
        /// </summary>
        static void AddTemplates(MySqlConnection connection, string employeeId, params (string template, int active)[] templates)
        {
            Db.Exec(connection, "DELETE FROM hrms.attendance_machine_face_templates WHERE serial_no = @p0", employeeId);
            foreach ((string template, int active) in templates)
            {
                Db.Exec(connection, "INSERT INTO hrms.attendance_machine_face_templates (serial_no, template, is_active) VALUES (@p0, @p1, @p2)", employeeId, template, active);
            }
        }

        [Fact]
        public void ListsTheMachinesWhereAnEmployeeIsRegistered()
        {
            using (MySqlConnection connection = Db.Open())
            {
                Db.Exec(connection, "DELETE FROM hrms.attendance_machine WHERE machine_id IN ('M7A', 'M7B', 'M7C')");
                Db.Exec(connection, "INSERT INTO hrms.attendance_machine (machine_id, machine_ip, machine_name) VALUES ('M7A', '127.0.0.7', 'Gate'), ('M7B', '127.0.0.8', 'Hall'), ('M7C', '127.0.0.9', 'Yard')");
                Db.Exec(connection, "DELETE FROM hrms.attendance_machine_user WHERE serial_number = @p0", "T7");
                // M7C is flagged deleted, so only M7A and M7B are expected back.
                Db.Exec(connection, "INSERT INTO hrms.attendance_machine_user (machine_id, serial_number, is_deleted) VALUES ('M7A', @p0, 0), ('M7B', @p0, 0), ('M7C', @p0, 1)", "T7");

                DataTable machines = new RegisteredUsers().Registered_Users("T7", connection);

                // The rows are sorted because the test does not depend on the order the query
                // returns them in.
                Assert.Equal(new[] { "Gate 127.0.0.7", "Hall 127.0.0.8" },
                    machines.Rows.Cast<DataRow>().Select(r => r["machine_name"] + " " + r["machine_ip"]).OrderBy(s => s));
            }
        }

        [Fact]
        public void ReadsActiveFaceTemplates()
        {
            using (MySqlConnection connection = Db.Open())
            {
                // The inactive "old-a" template is expected to be excluded from both queries.
                AddTemplates(connection, "T8A", ("face-a", 1), ("old-a", 0));
                AddTemplates(connection, "T8B", ("face-b", 1));
                RegisteredUsers registeredUsers = new RegisteredUsers();

                Assert.Equal("face-a", Assert.Single(registeredUsers.GetTemplateEmpwise("T8A", connection).Rows.Cast<DataRow>())["template"]);
                // A comma-separated id list returns templates for every listed employee.
                Assert.Equal(new[] { "T8A face-a", "T8B face-b" },
                    registeredUsers.GetFaceTemplates(connection, "T8A,T8B").Rows.Cast<DataRow>().Select(r => r["serial_no"] + " " + r["template"]).OrderBy(s => s));
            }
        }

        [Fact]
        public void SavesATemplateOnlyWhenTheEmployeeHasNone()
        {
            using (MySqlConnection connection = Db.Open())
            {
                AddTemplates(connection, "T9");
                SaveTemplate saveTemplate = new SaveTemplate();

                // The second CheckInDb finds the active "first" template and stores nothing, so
                // GROUP_CONCAT yields just "first".
                saveTemplate.CheckInDb(connection, "T9", "first");
                saveTemplate.CheckInDb(connection, "T9", "second");
                Assert.Equal("first", Db.Exec(connection, "SELECT GROUP_CONCAT(template) FROM hrms.attendance_machine_face_templates WHERE serial_no = @p0 AND is_active = 1", "T9"));

                // SaveInDatabase inserts without that check, so the employee ends with two rows.
                saveTemplate.SaveInDatabase(connection, "T9", "third");
                Assert.Equal(2L, Db.Exec(connection, "SELECT COUNT(*) FROM hrms.attendance_machine_face_templates WHERE serial_no = @p0", "T9"));
            }
        }

        [Fact]
        public void ExecutesADeviceCommand()
        {
            string deviceInfo = new AttendanceMachine("M10", "127.0.0.10", 5005).GetDeviceInfo();
            MachineConnectivity machineConnectivity = new MachineConnectivity();
            string command = "GetDeviceInfo()";
            string reply = null;
            uint replyLength = 0;

            // For this command the call is expected to return 0, with the reply equal to the
            // command text and its length in replyLength.
            Assert.Equal(0, machineConnectivity.ExecuteCommad(deviceInfo, deviceInfo.Length, command, command.Length, ref reply, ref replyLength, machineConnectivity.BeCalled));
            Assert.Equal(command, reply);
            Assert.Equal((uint)command.Length, replyLength);
        }

        [Fact]
        public void ANullCommandIsCancelled()
        {
            string deviceInfo = new AttendanceMachine("M10", "127.0.0.10", 5005).GetDeviceInfo();
            MachineConnectivity machineConnectivity = new MachineConnectivity();
            string reply = null;
            uint replyLength = 0;

            // A null command with length 0 is expected to throw OperationCanceledException instead
            // of returning an error code.
            Assert.Throws<OperationCanceledException>(() =>
                machineConnectivity.ExecuteCommad(deviceInfo, deviceInfo.Length, null, 0, ref reply, ref replyLength, machineConnectivity.BeCalled));
        }
    }
}
