/*
 * Models attendance punches and attendance machines and moves them to and from MySQL tables in the
 * hrms schema. Callers first call ConnectionClass.Connection to build a connection from
 * environment variables, then OpenConnection to open it. They then pass that same MySqlConnection
 * into the data-access methods, which run parameterized commands on it without opening or closing
 * it themselves. AttendanceDAO writes one Attendance row per call, while AttendanceMachineDAO
 * updates and reads machine rows and lists a machine's enrolled user serial numbers; Attendance
 * and AttendanceMachine carry the column values between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;

namespace FaceTransfer
{
    /// <summary>
    /// One attendance log row; every property is a plain wrapper over its backing field with no
    /// validation.
    /// </summary>
    public class Attendance
    {
        private string acNo;
        private DateTime checkTime;
        private bool isProcessed;
        private string machineId;
        private string inOutTypeId;
        private string machineIp;
        private DateTime date;

 
        /// <summary>
        /// Leaves strings null and dates at DateTime.MinValue; GetEmployees uses it and then sets
        /// only AcNo.
        /// </summary>
        public Attendance()
        {
        }

        public Attendance(string acNo, DateTime checkTime, bool isProcessed, string machineId,
            string inOutTypeId, string machineIp, DateTime date)
        {
            AcNo = acNo;
            CheckTime = checkTime;
            IsProcessed = isProcessed;
            MachineId = machineId;
            InOutTypeId = inOutTypeId;
            MachineIp = machineIp;
            Date = date;
        }

        public string AcNo { get => acNo; set => acNo = value; }
        public DateTime CheckTime { get => checkTime; set => checkTime = value; }
        public bool IsProcessed { get => isProcessed; set => isProcessed = value; }
        public string MachineId { get => machineId; set => machineId = value; }
        public string InOutTypeId { get => inOutTypeId; set => inOutTypeId = value; }
        public string MachineIp { get => machineIp; set => machineIp = value; }
        public DateTime Date { get => date; set => date = value; }
    }

    public class AttendanceDAO
    {

        public AttendanceDAO()
        {
        }

        /// <summary>
        /// REPLACE INTO inserts the row, or, when it collides with an existing row on the table's
        /// primary or unique key, deletes that row and inserts this one, so repeated calls for the
        /// same key keep only the latest values. The caller's connection must already be open.
        /// </summary>
        public void Add(Attendance attendance, MySqlConnection connection)
        {
            string INSERT_statement = "REPLACE INTO `hrms`.`attendance_log` (`ac_no`, `checktime`, `processed`, `machine_id`, `in_out_type_id`, `machine_ip`, `date`) VALUES (@AcNo, @CHECKTIME, @isProcessed, @MachineId, @InOutTypeId, @MachineIP, @Getdate)";

            //Insert data into database

            MySqlCommand myCommand = new MySqlCommand(INSERT_statement, connection);
            myCommand.Parameters.AddWithValue("@AcNo", attendance.AcNo);
            myCommand.Parameters.AddWithValue("@CHECKTIME", attendance.CheckTime);
            myCommand.Parameters.AddWithValue("@isProcessed", attendance.IsProcessed);
            myCommand.Parameters.AddWithValue("@machineId", attendance.MachineId);
            myCommand.Parameters.AddWithValue("@InOutTypeId", attendance.InOutTypeId);
            myCommand.Parameters.AddWithValue("@MachineIP", attendance.MachineIp);
            myCommand.Parameters.AddWithValue("@Getdate", attendance.Date);

            //insert row into database
            myCommand.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Device address (IP and port) plus its database row fields; the three-argument constructor
    /// leaves name and status null, site 0 and LastSyncDate at DateTime.MinValue.
    /// </summary>
    public class AttendanceMachine
    {
        private string machineId;
        private string machineIp;
        private int portNumber;

        private string machineName;
        private int siteId;
        private string status;
        private DateTime lastSyncDate;

  

        public AttendanceMachine(string machineId, string machineIp, int portNumber)
        {
            MachineId = machineId;
            MachineIp = machineIp;
            PortNumber = portNumber;
        }

        public AttendanceMachine(string machineId, string machineIp, int portNumber, string machineName,
            int siteId, string status, DateTime lastSyncDate)
        {
            MachineId = machineId;
            MachineIp = machineIp;
            PortNumber = portNumber;
            MachineName = machineName;
            SiteId = siteId;
            Status = status;
            LastSyncDate = lastSyncDate;
        }

        public string MachineId { get => machineId; set => machineId = value; }
        public string MachineIp { get => machineIp; set => machineIp = value; }
        public int PortNumber { get => portNumber; set => portNumber = value; }
        public string MachineName { get => machineName; set => machineName = value; }
        public int SiteId { get => siteId; set => siteId = value; }
        public string Status { get => status; set => status = value; }
        public DateTime LastSyncDate { get => lastSyncDate; set => lastSyncDate = value; }

        /// <summary>
        /// Builds the device descriptor text from the IP and port, with dev_id, dev_type and
        /// comm_type fixed and an empty password; for port 8000 the text ends with port_number =
        /// "8000").
        /// </summary>
        public string GetDeviceInfo()
        {
            return "DeviceInfo( dev_id = \"1\" dev_type = \"HW_HDCP\" comm_type = \"ip\" ip_address = \"" + machineIp + "\", password = \"\", port_number = \"" + portNumber + "\")";
        }

    }

    public class AttendanceMachineDAO
    {
        /// <summary>
        /// Overwrites every non-key column of the row whose machine_id matches; the affected-row
        /// count is discarded, so a missing machine_id changes nothing and raises no error.
        /// </summary>
        public void update(AttendanceMachine attendanceMachine, MySqlConnection connection)
        {
            string Update_statement = "UPDATE `hrms`.`attendance_machine` SET `machine_ip` = @machine_ip, `port_number` = @port_number, `machine_name` = @machine_name, `site_id` = @site_id, `status` = @status, `last_sync_date` = @last_sync_date  WHERE `machine_id` = @machine_id";
            MySqlCommand myCommand = new MySqlCommand(Update_statement, connection);

            myCommand.Parameters.AddWithValue("@machine_ip", attendanceMachine.MachineIp);
            myCommand.Parameters.AddWithValue("@port_number", attendanceMachine.PortNumber);
            myCommand.Parameters.AddWithValue("@machine_name", attendanceMachine.MachineName);
            myCommand.Parameters.AddWithValue("@site_id", attendanceMachine.SiteId);
            myCommand.Parameters.AddWithValue("@status", attendanceMachine.Status);
            myCommand.Parameters.AddWithValue("@last_sync_date", attendanceMachine.LastSyncDate);
            myCommand.Parameters.AddWithValue("@machine_id", attendanceMachine.MachineId);

            //update row in database
            myCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// A siteId of "0" searches all sites by IP alone, and any other value also filters on
        /// site_id; siteId must not be null because Equals is called on it. The result holds every
        /// matching row (empty if none), and the reader is closed in finally even if mapping a row
        /// throws.
        /// </summary>
        public List<AttendanceMachine> getAttendanceMachineDetails(MySqlConnection connection,string siteId, string machineIP)
        {
            string query;

            if (!siteId.Equals("0"))
            {
                 query = "select * from hrms.attendance_machine where site_id = @siteId and machine_ip= @machineip";
            }
            else
            {
                query = "select * from hrms.attendance_machine where  machine_ip = @machineip";
            }

            List<AttendanceMachine> list = null;

            MySqlCommand myCommand = new MySqlCommand(query, connection);

            myCommand.Parameters.AddWithValue("@siteId",siteId);
            myCommand.Parameters.AddWithValue("@machineip",machineIP);

            MySqlDataReader myReader = myCommand.ExecuteReader();

            if (myReader != null)
            {
                try
                {
                    list = getAttendanceMachineList(myReader);
                }
                finally
                {
                    myReader.Close();
                }
            }

            return list;
        }
        /// <summary>
        /// Returns one Attendance per non-deleted user enrolled on the machine, with only AcNo
        /// filled from serial_number; employeeCount always equals the list's Count. Casting to
        /// UNSIGNED orders numerically, so serials 10, 2, 9 come back as 2, 9, 10 rather than in
        /// text order.
        /// </summary>
        public (List<Attendance>, int employeeCount) GetEmployees(MySqlConnection connection, string machineid)
        {
            string query = "SELECT serial_number FROM hrms.attendance_machine_user WHERE machine_id = @machine_id AND is_deleted = 0 ORDER BY CAST(serial_number AS UNSIGNED);";

            MySqlCommand myCommand = new MySqlCommand(query, connection);
            myCommand.Parameters.AddWithValue("@machine_id", machineid);

            List<Attendance> employees = new List<Attendance>();
            int employeeCount = 0;

            using (MySqlDataReader reader = myCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    string employeeId = reader["serial_number"].ToString();

                    Attendance employee = new Attendance();
                    employee.AcNo = employeeId;

                    employees.Add(employee);
                    employeeCount++;
                }
            }

            return (employees, employeeCount);
        }

        /// <summary>
        /// Reads until the reader is exhausted; no rows give an empty list.
        /// </summary>
        private List<AttendanceMachine> getAttendanceMachineList(MySqlDataReader reader)
        {
            List<AttendanceMachine> list = new List<AttendanceMachine>();

            while (reader.Read())
            {
                list.Add(toAttendanceMachine(reader));
            }

            return list;
        }

        /// <summary>
        /// Null checks use ordinals 0 to 6 while values are read by name, so this relies on
        /// machine_id, machine_ip, port_number, machine_name, site_id, status and last_sync_date
        /// being the first seven columns of the SELECT * result, in that order. NULL columns become
        /// an empty string, 0 or DateTime.MinValue.
        /// </summary>
        private AttendanceMachine toAttendanceMachine(MySqlDataReader reader)
        {
            string machineId = reader.IsDBNull(0) ? "" : reader.GetString("machine_id");
            string machineIp = reader.IsDBNull(1) ? "" : reader.GetString("machine_ip");
            int portNumber = reader.IsDBNull(2) ? 0 : reader.GetInt32("port_number");
            string machineName = reader.IsDBNull(3) ? "" : reader.GetString("machine_name");
            int siteId = reader.IsDBNull(4) ? 0 : reader.GetInt32("site_id");
            string status = reader.IsDBNull(5) ? "" : reader.GetString("status");
            DateTime lastSyncDate = reader.IsDBNull(6) ? default(DateTime) : reader.GetDateTime("last_sync_date");

            return new AttendanceMachine(machineId, machineIp, portNumber, machineName, siteId, status, lastSyncDate);
        }
    }

    /// <summary>
    /// The connection and its settings are static, so every instance shares one MySqlConnection,
    /// and each Connection call replaces it for all of them.
    /// </summary>
    public class ConnectionClass
    {
        private static MySqlConnection connection;

        private static string server;
        private static string database;
        private static string uid;
        private static string password;
        public MySqlConnection Connection()
        {
            // Without HRMS_DB_SERVER the fallback host is used; an unset user or password is null
            // and concatenates as empty text, e.g. server dbhost gives
            // SERVER=dbhost;DATABASE=hrms;UID=;PASSWORD=;.
            server = Environment.GetEnvironmentVariable("HRMS_DB_SERVER") ?? "db-server.example";
            database = "hrms";
            uid = Environment.GetEnvironmentVariable("HRMS_DB_USER");
            password = Environment.GetEnvironmentVariable("HRMS_DB_PASSWORD");

            string connectionString;
            connectionString = "SERVER=" + server + ";" + "DATABASE=" + database + ";" + "UID=" + uid + ";" + "PASSWORD=" + password + ";";

            connection = new MySqlConnection(connectionString);
            return connection;
        }

        /// <summary>
        /// Must follow Connection(); before that the static field is null and Open throws a
        /// NullReferenceException, which the MySqlException handler does not catch. Any
        /// MySqlException returns false, but only numbers 0 and 1045 print a message.
        /// </summary>
        public bool OpenConnection()
        {
            //open connection to database
            try
            {
                connection.Open();
                Console.WriteLine("Connected !");
                return true;
            }
            catch (MySqlException ex)
            {
                switch (ex.Number)

                {

                    case 0:

                        Console.WriteLine("Cannot connect to server.  Contact administrator");

                        break;

                    case 1045:

                        Console.WriteLine("Invalid username/password, please try again");

                        break;

                }
                return false;
            }
        }

        //Close connection
        public bool CloseConnection()
        {
            // Also requires Connection() first; only MySqlException is caught, and its message is
            // printed before returning false.
            try
            {
                connection.Close();
                return true;
            }
            catch (MySqlException ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        }
}
