/*
 * Stores a face template reply for an employee unless one is already recorded. CheckInDb counts
 * existing template rows for the serial number and calls SaveInDatabase only when the count is
 * zero. Both run on the caller's already open connection and report outcomes on the console.
 */
using System;
using MySql.Data.MySqlClient;

namespace NorvaLia
{
    public class SaveTemplate
    {
        /// <summary>
        /// The count ignores is_active, so any earlier row, active or not, blocks the insert. The
        /// scalar is converted through ToString and TryParse to int, and a null or DBNull result
        /// skips the insert.
        /// </summary>
        public void CheckInDb(MySqlConnection connection, string employeeId , string responseMachine)
        {
            string query = "SELECT COUNT(*) FROM attendance_machine_face_templates WHERE serial_no = @SerialNumber";
            using (MySqlCommand cmd = new MySqlCommand(query, connection))
            {
                cmd.Parameters.AddWithValue("@SerialNumber", employeeId);
                object result = cmd.ExecuteScalar();

                if (result != null && result != DBNull.Value)
                {
                    int count;
                    if (int.TryParse(result.ToString(), out count))
                    {
                        if (count == 0)
                        {
                            // Serial number doesn't exist, insert into the database
                            SaveInDatabase(connection, employeeId,responseMachine);
                          
                        }
                        else
                        {
                            Console.WriteLine("Serial number already exists in the database.");
                        }
                    }
                }
            }
        }

        public void SaveInDatabase(MySqlConnection connection, string employeeId, string responseMachine)
        {
            string query = "INSERT INTO attendance_machine_face_templates (serial_no,template,created_date) VALUES (@SerialNumber,@FaceTemplate,@created_date)";
            using (MySqlCommand cmd = new MySqlCommand(query, connection))
            {
                cmd.Parameters.AddWithValue("@SerialNumber", employeeId);
                cmd.Parameters.AddWithValue("@FaceTemplate", responseMachine);
                // created_date is the local clock time at the moment of insert.
                cmd.Parameters.AddWithValue("@created_date", DateTime.Now);

                int rowsAffected = cmd.ExecuteNonQuery();

                if (rowsAffected > 0)
                {
                    Console.WriteLine("Face template added to the database.");

                }
                else
                {
                    Console.WriteLine("Failed to add face template to the database.");
                }
            }
        }

    }
}
