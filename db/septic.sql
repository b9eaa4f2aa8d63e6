-- Schema and seed of the septic tank site's database; safe to load again, it keeps what is stored.
CREATE DATABASE IF NOT EXISTS septic CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'septic'@'localhost' IDENTIFIED BY 'septic';
CREATE USER IF NOT EXISTS 'septic'@'127.0.0.1' IDENTIFIED BY 'septic';
GRANT ALL ON septic.* TO 'septic'@'localhost';
GRANT ALL ON septic.* TO 'septic'@'127.0.0.1';
USE septic;

CREATE TABLE IF NOT EXISTS postal_codes (postal_codes_id INT PRIMARY KEY, postal_codes_name VARCHAR(50));
CREATE TABLE IF NOT EXISTS site (site_seq_no INT PRIMARY KEY, site_name VARCHAR(100), site_address VARCHAR(100), postal_codes_id INT);
CREATE TABLE IF NOT EXISTS mapsheet (mapsheet_id INT PRIMARY KEY, type_of_projection VARCHAR(20));
CREATE TABLE IF NOT EXISTS x_site_mapsheet (site_seq_no INT, mapsheet_id INT, coor_no INT, x_coor DOUBLE, y_coor DOUBLE,
    PRIMARY KEY (site_seq_no, mapsheet_id, coor_no));
CREATE TABLE IF NOT EXISTS opc_status (site_seq_no INT PRIMARY KEY, ref_phone VARCHAR(50), ref_email VARCHAR(100),
    ref_email_receipt CHAR(1), changed DATE, changed_by VARCHAR(20));
CREATE TABLE IF NOT EXISTS web_settings (module_code VARCHAR(20), settings_code CHAR(2), settings_value TEXT,
    PRIMARY KEY (module_code, settings_code));
CREATE TABLE IF NOT EXISTS opc_tank_picture (pic_seq_no INT PRIMARY KEY, tank_seq_no INT, file_name VARCHAR(255), picture LONGBLOB,
    width INT, height INT, pic_date DATETIME, comments VARCHAR(1000), created DATETIME, created_by VARCHAR(20));
-- The last number handed out for each table, by GetMultipleSeq_no
CREATE TABLE IF NOT EXISTS seq_no (table_name VARCHAR(64) PRIMARY KEY, last_seq_no INT);

-- Two sites, each with one tank: site 1 has tank 1, site 2 has tank 2
INSERT IGNORE INTO postal_codes VALUES (8000, 'Aarhus C'), (8240, 'Risskov');
INSERT IGNORE INTO site VALUES (1, 'Jens Hansen', 'Skovvej 12', 8000), (2, 'Mette Sørensen', 'Åbrinken 3', 8240);
INSERT IGNORE INTO mapsheet VALUES (1, 'UTM32');
INSERT IGNORE INTO x_site_mapsheet VALUES (1, 1, 0, 575120, 6224310), (2, 1, 0, 578940, 6229870);
INSERT IGNORE INTO opc_status VALUES (1, '', '', '0', NULL, NULL), (2, '', '', '0', NULL, NULL);
INSERT IGNORE INTO web_settings VALUES
    ('SEPTIK', '01', 'septiktank@kommune.example.org'),
    ('SEPTIK', '02', 'tankansvarlig1@kommune.example.org, tankansvarlig2@kommune.example.org'),
    ('SEPTIK', '05', 'Besked om tømning af bundfældningstank'),
    ('SEPTIK', '06', '<p>Navn: #name;<br />Adresse: #address;<br />Postnr. og by: #zipTown;<br />Telefon: #phone;<br />E-mail: #email;<br />Kvitteringsmail: #emailReceipt;</p><p>Besked:<br />#message;</p>'),
    ('SEPTIK', '14', 'b');
