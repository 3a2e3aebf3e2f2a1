/*
 * Reads an employee's machine registrations and face templates into DataTables. Each method binds
 * serial numbers as parameters on the caller's MySqlConnection and fills a new table through
 * MySqlDataAdapter, which opens and closes the connection itself if it is closed. No matching rows
 * give an empty table.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace NorvaLia
{
    public class RegisteredUsers
    {
        /// <summary>
        /// Lists the machine name and IP for every machine this serial number is enrolled on and
        /// not marked deleted, one row per machine.
        /// </summary>
        public DataTable Registered_Users(string empId , MySqlConnection connection)
        {
            DataTable dtregisteredUsers = new DataTable();
            string query = "Select amu.serial_number , am.machine_name , am.machine_ip from attendance_machine_user amu , attendance_machine am where amu.serial_number = @SerialNumber and amu.machine_id = am.machine_id and amu.is_deleted = 0;";

            MySqlCommand cmd = new MySqlCommand(query, connection);
            cmd.Parameters.AddWithValue("@SerialNumber",empId);

            MySqlDataAdapter sda = new MySqlDataAdapter();
            sda.SelectCommand = cmd;
            sda.Fill(dtregisteredUsers);

            return dtregisteredUsers;
        }
        /// <summary>
        /// Returns every column of the employee's templates with is_active = 1, excluding inactive
        /// ones.
        /// </summary>
        public DataTable GetTemplateEmpwise(string empId, MySqlConnection connection)
        {
            DataTable dtTemplates = new DataTable();
            string query = "Select * from attendance_machine_face_templates a where a.serial_no = @SerialNumber and is_active = 1 ";

            MySqlCommand cmd = new MySqlCommand(query, connection);
            cmd.Parameters.AddWithValue("@SerialNumber", empId);

            MySqlDataAdapter sda = new MySqlDataAdapter();
            sda.SelectCommand = cmd;
            sda.Fill(dtTemplates);

            return dtTemplates;
        }
        public DataTable GetFaceTemplates(MySqlConnection connection,string empIds)
        {
            DataTable dtFaceTemplates = new DataTable();

            // Convert employeeIds string into individual serial numbers
            string[] serialNumbers = empIds.Split(','); // Assuming employeeIds are separated by commas

            // Build a list of parameters for the query
            List<string> parameterNames = new List<string>();
            for (int i = 0; i < serialNumbers.Length; i++)
            {
                string parameterName = "@SerialNumber" + i;
                parameterNames.Add(parameterName);
            }

            // Construct the WHERE IN clause with the parameters
            string parameterList = string.Join(",", parameterNames);
            string query = $"SELECT serial_no, template FROM attendance_machine_face_templates WHERE serial_no IN ({parameterList}) AND is_active = 1";

            MySqlCommand cmd = new MySqlCommand(query, connection);

            // Add parameters to the command
            for (int i = 0; i < serialNumbers.Length; i++)
            {
                string parameterName = "@SerialNumber" + i;
                cmd.Parameters.AddWithValue(parameterName, serialNumbers[i]);
            }

            MySqlDataAdapter sda = new MySqlDataAdapter();
            sda.SelectCommand = cmd;
            sda.Fill(dtFaceTemplates);

            return dtFaceTemplates;
        }

    }
}
