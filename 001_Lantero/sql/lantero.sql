-- Lantero (001): the tables its SQL names and its two procedures, for MariaDB.
CREATE TABLE Img (
  rowid INT AUTO_INCREMENT PRIMARY KEY,
  imgname VARCHAR(200), imgbigname VARCHAR(200), linkid VARCHAR(50),
  imgtitle VARCHAR(200), imgtype VARCHAR(50)
);
CREATE TABLE User_Info (
  rowid INT AUTO_INCREMENT PRIMARY KEY,
  uid VARCHAR(50), uname VARCHAR(100)
);
CREATE TABLE tb_houseinfo (
  rowid INT AUTO_INCREMENT PRIMARY KEY,
  V_shopid VARCHAR(50), title VARCHAR(200)
);
CREATE TABLE sysmacpass (
  rowid INT AUTO_INCREMENT PRIMARY KEY,
  MAC VARCHAR(100), Name VARCHAR(100), Pass INT NOT NULL DEFAULT 0
);
-- what TreeMenu reads: an id, its parent id, its level and a title
CREATE TABLE sysmenu (
  rowid INT AUTO_INCREMENT PRIMARY KEY,
  preid INT NOT NULL DEFAULT 0, menulevel INT NOT NULL DEFAULT 0, title VARCHAR(100)
);
CREATE TABLE sysviewer (
  rowid INT AUTO_INCREMENT PRIMARY KEY,
  ip VARCHAR(50), url VARCHAR(500), referurl VARCHAR(500), flag INT,
  viewtime DATETIME DEFAULT CURRENT_TIMESTAMP
);

DELIMITER //
-- One page of a table: OrderType 0 ascending, else descending; PageIndex counts from 1.
CREATE PROCEDURE GetRecordFromPage(IN tblName VARCHAR(255), IN fldName VARCHAR(255), IN PageSize INT,
  IN PageIndex INT, IN OrderType INT, IN strWhere VARCHAR(4000), IN rowName VARCHAR(4000))
BEGIN
  SET @page_sql = CONCAT('SELECT ', IF(IFNULL(rowName, '') = '', '*', rowName), ' FROM ', tblName,
    IF(IFNULL(strWhere, '') = '', '', CONCAT(' WHERE ', strWhere)),
    ' ORDER BY ', fldName, IF(OrderType = 0, ' ASC', ' DESC'), ' LIMIT ? OFFSET ?');
  SET @page_size = PageSize, @page_offset = GREATEST(PageIndex - 1, 0) * PageSize;
  PREPARE page_stmt FROM @page_sql;
  EXECUTE page_stmt USING @page_size, @page_offset;
  DEALLOCATE PREPARE page_stmt;
END //
-- One page view: who (ip), what (url), from where (referUrl).
CREATE PROCEDURE ReordViewer(IN ip VARCHAR(50), IN url VARCHAR(500), IN referUrl VARCHAR(500), IN flag INT)
BEGIN
  INSERT INTO sysviewer(ip, url, referurl, flag) VALUES (ip, url, referUrl, flag);
END //
DELIMITER ;
