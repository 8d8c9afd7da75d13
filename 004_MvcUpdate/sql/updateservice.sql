-- MvcUpdate UpdateService: servers, the last update date, system parameters, the log, the table
-- dictionary, news and menu, for MariaDB.
CREATE TABLE sys_server (s_id INT AUTO_INCREMENT PRIMARY KEY, s_name VARCHAR(100) NOT NULL UNIQUE,
  s_registered DATETIME DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE sys_date (d_id INT PRIMARY KEY, d_updatedate DATETIME NOT NULL, d_filename VARCHAR(50) NOT NULL DEFAULT '');
INSERT INTO sys_date VALUES (1, '2026-01-01', '');
-- system parameters by UpdateService.enumSystemParameter
CREATE TABLE sys_parameter (p_id INT PRIMARY KEY, p_value VARCHAR(250));
INSERT INTO sys_parameter VALUES (1, '1.0.0'), (2, '1'), (3, '0'), (4, '1'), (5, '1'), (6, 'svn update'), (7, '/update'), (9, '1'), (10, '0');
CREATE TABLE sys_log (l_id INT AUTO_INCREMENT PRIMARY KEY, l_oprid INT, l_userid INT, l_ip VARCHAR(50), l_port INT,
  l_memo VARCHAR(500), l_ret INT, l_time DATETIME DEFAULT CURRENT_TIMESTAMP);
-- the dictionary of this database's tables and fields
CREATE TABLE sys_table (t_id INT AUTO_INCREMENT PRIMARY KEY, t_name VARCHAR(64) NOT NULL UNIQUE,
  t_name_c VARCHAR(50) NOT NULL DEFAULT '', t_name_e VARCHAR(50) NOT NULL DEFAULT '');
CREATE TABLE sys_field (f_id INT AUTO_INCREMENT PRIMARY KEY, f_tableid INT NOT NULL, f_name VARCHAR(64) NOT NULL,
  f_type VARCHAR(64), f_name_e VARCHAR(50) NOT NULL DEFAULT '', f_rangeid INT NOT NULL DEFAULT 0);
CREATE TABLE dic_fieldrange (r_id INT PRIMARY KEY, r_name VARCHAR(50));
INSERT INTO dic_fieldrange VALUES (0, 'any'), (1, 'number'), (2, 'text'), (3, 'date');
CREATE TABLE uu_news (n_id INT AUTO_INCREMENT PRIMARY KEY, n_title VARCHAR(200), n_date DATETIME);
INSERT INTO uu_news (n_title, n_date) VALUES ('v1.0 released', '2026-01-01'), ('v1.1 released', '2026-03-01'),
  ('Server moved', '2026-05-01'), ('v1.2 released', '2026-07-01'), ('v1.3 released', '2026-09-01'), ('v2.0 released', '2026-11-01');
CREATE TABLE uu_menu (m_id INT PRIMARY KEY, m_parent INT NOT NULL DEFAULT 0, m_title VARCHAR(100), m_url VARCHAR(200));
INSERT INTO uu_menu VALUES (1, 0, 'Tools', '/UUTools'), (2, 1, 'Spell', '/UUTools/Spell'), (3, 0, 'Update', '/UpdateService.asmx');

DELIMITER //
CREATE PROCEDURE SYS_SERVER_ADD(IN `NAME` VARCHAR(100))
BEGIN
  INSERT IGNORE INTO sys_server (s_name) VALUES (`NAME`);
END //
-- servers whose name contains NAME ('' all)
CREATE PROCEDURE SYS_SERVER_GET(IN `NAME` VARCHAR(100))
BEGIN
  SELECT s_id AS ID, s_name AS NAME, s_registered AS REGISTERED FROM sys_server
    WHERE s_name LIKE CONCAT('%', `NAME`, '%') ORDER BY s_id;
END //
CREATE PROCEDURE SYS_DATE_GET2(OUT `UPDATEDATE` DATETIME, OUT `FILENAME` VARCHAR(50))
BEGIN
  SELECT d_updatedate, d_filename INTO `UPDATEDATE`, `FILENAME` FROM sys_date WHERE d_id = 1;
END //
CREATE PROCEDURE SYS_DATE_SET(IN `UPDATEDATE` DATETIME)
BEGIN
  UPDATE sys_date SET d_updatedate = `UPDATEDATE` WHERE d_id = 1;
END //
CREATE PROCEDURE SYS_DATE_SETFILENAME(IN `FILENAME` VARCHAR(50))
BEGIN
  UPDATE sys_date SET d_filename = `FILENAME` WHERE d_id = 1;
END //
-- RET 0 found, -10 no such parameter
CREATE PROCEDURE SYS_PARAMETER_GET(IN `ID` INT, OUT `VALUE` VARCHAR(250), OUT `RET` INT)
BEGIN
  SET `VALUE` = (SELECT p_value FROM sys_parameter WHERE p_id = `ID`);
  SET `RET` = IF(`VALUE` IS NULL, -10, 0), `VALUE` = IFNULL(`VALUE`, '');
END //
CREATE PROCEDURE SYS_LOG_INSERT3(IN `OPRID` INT, IN `USERID` INT, IN `IP` VARCHAR(50), IN `PORT` INT, IN `MEMO` VARCHAR(500), IN `RET` INT)
BEGIN
  INSERT INTO sys_log (l_oprid, l_userid, l_ip, l_port, l_memo, l_ret) VALUES (`OPRID`, `USERID`, `IP`, `PORT`, `MEMO`, `RET`);
END //
-- adds this database's tables and their fields that the dictionary lacks
CREATE PROCEDURE ASS_TABLE_APPEND()
BEGIN
  INSERT INTO sys_table (t_name) SELECT TABLE_NAME FROM information_schema.TABLES
    WHERE TABLE_SCHEMA = DATABASE() AND TABLE_TYPE = 'BASE TABLE' AND TABLE_NAME NOT IN (SELECT t_name FROM sys_table);
  INSERT INTO sys_field (f_tableid, f_name, f_type) SELECT t_id, COLUMN_NAME, COLUMN_TYPE
    FROM information_schema.COLUMNS JOIN sys_table ON TABLE_NAME = t_name
    WHERE TABLE_SCHEMA = DATABASE() AND NOT EXISTS (SELECT 1 FROM sys_field WHERE f_tableid = t_id AND f_name = COLUMN_NAME)
    ORDER BY t_id, ORDINAL_POSITION;
END //
CREATE PROCEDURE SYS_TABLELIST_GET()
BEGIN
  SELECT t_id AS ID, t_name AS NAME, t_name_c AS NAME_C, t_name_e AS NAME_E FROM sys_table ORDER BY t_id;
END //
CREATE PROCEDURE SYS_TABLELIST_GETNAME(IN `ID` INT, OUT `NAME` VARCHAR(64), OUT `NAME_C` VARCHAR(50), OUT `NAME_E` VARCHAR(50))
BEGIN
  SET `NAME` = '', `NAME_C` = '', `NAME_E` = '';
  SELECT t_name, t_name_c, t_name_e INTO `NAME`, `NAME_C`, `NAME_E` FROM sys_table WHERE t_id = `ID`;
END //
-- LIMIT tables from the START-th (counting from 0)
CREATE PROCEDURE SYS_TABLELIST_GETPAGE(IN `START` INT, IN `LIMIT` INT)
BEGIN
  SELECT t_id AS ID, t_name AS NAME, t_name_c AS NAME_C, t_name_e AS NAME_E FROM sys_table ORDER BY t_id LIMIT `START`, `LIMIT`;
END //
-- OPRID in: the operator; out: the operator, or -10 for no such table
CREATE PROCEDURE SYS_TABLE_UPDATEINFO(IN `ID` INT, IN `NAME_C` VARCHAR(50), IN `NAME_E` VARCHAR(50), INOUT `OPRID` INT)
BEGIN
  UPDATE sys_table SET t_name_c = `NAME_C`, t_name_e = `NAME_E` WHERE t_id = `ID`;
  IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM sys_table WHERE t_id = `ID`) THEN SET `OPRID` = -10; END IF;
END //
CREATE PROCEDURE SYS_TABLE_DELETE(IN `ID` INT)
BEGIN
  DELETE FROM sys_field WHERE f_tableid = `ID`;
  DELETE FROM sys_table WHERE t_id = `ID`;
END //
CREATE PROCEDURE DIC_FIELDRANGE_GETDIC()
BEGIN
  SELECT r_id AS ID, r_name AS NAME FROM dic_fieldrange ORDER BY r_id;
END //
CREATE PROCEDURE SYS_FIELDLIST_GET(IN `ID` INT)
BEGIN
  SELECT f_id AS ID, f_name AS NAME, f_type AS TYPE, f_name_e AS NAME_E, f_rangeid AS RANGEID FROM sys_field
    WHERE f_tableid = `ID` ORDER BY f_id;
END //
-- each field written through FORMAT, its {0} the field's name and {1} its English name
CREATE PROCEDURE SYS_FIELDLIST_GETEDIT(IN `ID` INT, IN `FORMAT` VARCHAR(500))
BEGIN
  SELECT f_id AS ID, f_name AS NAME, REPLACE(REPLACE(`FORMAT`, '{0}', f_name), '{1}', f_name_e) AS CODE FROM sys_field
    WHERE f_tableid = `ID` ORDER BY f_id;
END //
CREATE PROCEDURE SYS_FIELD_UPDATENAME_E(IN `ID` INT, IN `NAME_E` VARCHAR(50), IN `RANGEID` INT)
BEGIN
  UPDATE sys_field SET f_name_e = `NAME_E`, f_rangeid = `RANGEID` WHERE f_id = `ID`;
END //
-- the table's CREATE statement, one row
CREATE PROCEDURE SYS_TABLECODE_GET(IN `ID` INT)
BEGIN
  SELECT t_name AS NAME, CONCAT('CREATE TABLE ', t_name, ' (', GROUP_CONCAT(CONCAT(f_name, ' ', f_type) ORDER BY f_id SEPARATOR ', '), ')') AS CODE
    FROM sys_table JOIN sys_field ON f_tableid = t_id WHERE t_id = `ID` GROUP BY t_id, t_name;
END //
CREATE PROCEDURE UU_NEWS_GETTOP5()
BEGIN
  SELECT n_id AS ID, n_title AS TITLE, n_date AS NEWSDATE FROM uu_news ORDER BY n_date DESC LIMIT 5;
END //
CREATE PROCEDURE UU_MENU_GETALL()
BEGIN
  SELECT m_id AS ID, m_parent AS PARENTID, m_title AS TITLE, m_url AS URL FROM uu_menu ORDER BY m_id;
END //
DELIMITER ;
