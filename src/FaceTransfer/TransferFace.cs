/*
 * Holds one machine record, with its identifiers, an approval flag, an IP address and a port, plus
 * a nested MachineInfo that carries only the IP and port.
 */
namespace FaceTransfer
{
    public class TransferFace
    {
		private string machineId;
		private string serialNumber;
		private int Is_approved;
		private string Machine_ip;
		private int Port_number;

		public TransferFace(string machineId, string serialNumber, int is_approved, string machine_ip, int port_number)
		{
			MachineId = machineId;
			SerialNumber = serialNumber;
			Is_approved = is_approved;
			Machine_ip = machine_ip;
			Port_number = port_number;
		}

		public string MachineId { get => machineId; set => machineId = value; }
		public string SerialNumber { get => serialNumber; set => serialNumber = value; }
		/// <summary>
		/// Here the lowercase names are the public properties and the capitalized names are the
		/// backing fields.
		/// </summary>
		public string machine_ip { get => Machine_ip; set => Machine_ip = value; }
		public int port_number { get => Port_number; set => Port_number = value; }

		/// <summary>
		/// Until they are set, MachineIp stays null and PortNumber stays 0.
		/// </summary>
		public class MachineInfo
		{
			public MachineInfo()
			{
			}

			// Property to store the machine IP
			public string MachineIp { get; set; }

			// Property to store the port number
			public int PortNumber { get; set; }
		}

	}
}
