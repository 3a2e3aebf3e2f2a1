-- The hrms database with the columns that the code reads and writes.
CREATE DATABASE IF NOT EXISTS hrms;
USE hrms;

-- One row a punch: REPLACE on the same employee and time replaces the row.
CREATE TABLE IF NOT EXISTS attendance_log (
  ac_no VARCHAR(50) NOT NULL,
  checktime DATETIME NOT NULL,
  processed TINYINT(1),
  machine_id VARCHAR(50),
  in_out_type_id VARCHAR(50),
  machine_ip VARCHAR(50),
  date DATETIME,
  UNIQUE KEY punch (ac_no, checktime)
);

-- Columns in this order: toAttendanceMachine tests NULLs by position.
CREATE TABLE IF NOT EXISTS attendance_machine (
  machine_id VARCHAR(50) NOT NULL PRIMARY KEY,
  machine_ip VARCHAR(50),
  port_number INT,
  machine_name VARCHAR(100),
  site_id INT,
  status VARCHAR(50),
  last_sync_date DATETIME
);

CREATE TABLE IF NOT EXISTS attendance_machine_user (
  machine_id VARCHAR(50) NOT NULL,
  serial_number VARCHAR(50) NOT NULL,
  is_deleted TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS attendance_machine_face_templates (
  serial_no VARCHAR(50) NOT NULL,
  template LONGTEXT,
  created_date DATETIME,
  is_active TINYINT(1) NOT NULL DEFAULT 1
);
