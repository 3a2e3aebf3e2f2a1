/*
 * Takes one employee id and opens the database connection. It finds the machine that holds the
 * employee and asks that machine for the employee's face template. The reply is stored, then the
 * machines and stored templates for the employee are printed. The exit code is 2 for wrong usage,
 * 1 when the connection fails or no machine holds the employee, and 0 otherwise. Connection() has
 * to come before OpenConnection(), and every path after a successful open closes the connection
 * before returning.
 */
using System;
using System.Data;
using FaceTransfer;
using MySql.Data.MySqlClient;
using NorvaLia;

namespace Example
{
    /// <summary>
    /// Fetches an employee's face template from the machine that holds the employee, stores it,
    /// then prints where the employee is registered and the templates stored.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // The argument count is checked before any database work, so a wrong call exits with 2
            // without opening a connection.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: mono Example.exe EMPLOYEE_ID");
                return 2;
            }
            string employeeId = args[0];
            ConnectionClass connectionClass = new ConnectionClass();
            MySqlConnection connection = connectionClass.Connection();
            // The tests show that OpenConnection prints its own failure message and returns false,
            // so this path adds no message of its own.
            if (!connectionClass.OpenConnection())
                return 1;

            TransferFace.MachineInfo machine = new TransferFaceDAO().GetMachine(employeeId, connection);
            // GetMachine returns a null MachineIp and port 0 for an employee no machine holds, so
            // a null IP is the "not found" signal.
            if (machine.MachineIp == null)
            {
                Console.WriteLine("Employee " + employeeId + " is not enrolled on any machine.");
                connectionClass.CloseConnection();
                return 1;
            }

            // Only the IP and port are needed to build the device info, so the machine id is
            // passed as an empty string.
            string deviceInfo = new AttendanceMachine("", machine.MachineIp, machine.PortNumber).GetDeviceInfo();
            string command = "GetFaceTemplate( id = \"" + employeeId + "\" )";
            string reply = null;
            uint replyLength = 0;
            MachineConnectivity machineConnectivity = new MachineConnectivity();
            // The reply and its length come back through the ref arguments, and the return code is
            // not checked here.
            machineConnectivity.ExecuteCommad(deviceInfo, deviceInfo.Length, command, command.Length, ref reply, ref replyLength, machineConnectivity.BeCalled);
            // CheckInDb stores the template only if the employee has no active one, so a repeat
            // run keeps the first template.
            new SaveTemplate().CheckInDb(connection, employeeId, reply);

            RegisteredUsers registeredUsers = new RegisteredUsers();
            Console.WriteLine("Registered on:");
            foreach (DataRow row in registeredUsers.Registered_Users(employeeId, connection).Rows)
                Console.WriteLine("  " + row["machine_name"] + " " + row["machine_ip"]);
            Console.WriteLine("Stored templates:");
            foreach (DataRow row in registeredUsers.GetFaceTemplates(connection, employeeId).Rows)
                Console.WriteLine("  " + row["serial_no"] + ": " + row["template"]);

            connectionClass.CloseConnection();
            return 0;
        }
    }
}
