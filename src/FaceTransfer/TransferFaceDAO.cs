using MySql.Data.MySqlClient;
using System.Windows.Forms;

namespace FaceTransfer
{
    public class TransferFaceDAO
    {
		public TransferFace.MachineInfo GetMachine(string emp, MySqlConnection connection)
		{
			// Create an instance of MachineInfo
			TransferFace.MachineInfo machineInfo = new TransferFace.MachineInfo();

			// Define your query
			string query = "SELECT a.*, b.machine_ip, b.port_number FROM attendance_machine_user a, attendance_machine b WHERE a.serial_number = @emp AND a.is_deleted = 0 AND a.machine_id = b.machine_id LIMIT 1;";

			// Create the command
			MySqlCommand cmd = new MySqlCommand(query, connection);
			// Matches on the enrolment serial number, skipping rows marked deleted; LIMIT 1 keeps
			// only the first enrolment if several are active.
			cmd.Parameters.AddWithValue("@emp", emp);

			// Execute the query
			MySqlDataReader rdr = cmd.ExecuteReader();

			try
			{
				// Process the result set
				if (rdr.Read())
				{
					// Fetch the machine IP and port number from the result set
					machineInfo.MachineIp = rdr.GetString("machine_ip");
					// A NULL port_number or machine_ip in the matched row throws here.
					machineInfo.PortNumber = rdr.GetInt32("port_number");
				}
			}
			finally
			{
				// Close the reader
				rdr.Close();
			}

			// Returns an empty MachineInfo, not null, when nothing matched.
			return machineInfo;
		}
	}
}
