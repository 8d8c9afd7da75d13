-- MvcUpdate MTInterface: users, sign keys, coupons and their verify codes, outside goods, test IPs
-- and the spell table, for MariaDB. A procedure's T-SQL RETURN value is the session variable
-- @RETURN_VALUE (read by the SQL Server stand-in). Error codes as MTInterface.enumErrorCode:
-- -10 no such row, -11 order exists, -12 used, -13 not fit; verify code status as
-- enumVerifyCodeStatus: 0 created, 1 used, 2 cancelled, 3 sent.
CREATE TABLE hr_user (
  u_id INT AUTO_INCREMENT PRIMARY KEY, u_name VARCHAR(50) NOT NULL UNIQUE, u_realname VARCHAR(50),
  u_password CHAR(32) NOT NULL, u_signkey VARCHAR(50) NOT NULL DEFAULT '', u_token CHAR(36) NOT NULL DEFAULT '',
  u_ip VARCHAR(50), u_port INT
);
CREATE TABLE mt_coupon (
  c_id INT AUTO_INCREMENT PRIMARY KEY, c_userid INT NOT NULL, c_mobile VARCHAR(20), c_orderid INT NOT NULL,
  c_outgoodsid VARCHAR(50), c_num INT, c_method VARCHAR(50), c_goodstitle VARCHAR(200), c_consumetype INT,
  c_sms VARCHAR(500), c_mms VARCHAR(500), c_token VARCHAR(50), c_timestamp INT, c_startdate VARCHAR(20),
  c_enddate VARCHAR(20), c_appkey VARCHAR(50), c_sign VARCHAR(100), c_created DATETIME DEFAULT CURRENT_TIMESTAMP
);
CREATE TABLE mt_verifycode (
  v_code VARCHAR(20) PRIMARY KEY, v_couponid INT NOT NULL, v_status INT NOT NULL DEFAULT 0,
  v_realname VARCHAR(50), v_mobile VARCHAR(20), v_addr VARCHAR(200), v_incheck VARCHAR(50),
  v_senddate DATETIME NULL, v_usedate DATETIME NULL
);
CREATE TABLE dic_outgoods (
  g_id INT AUTO_INCREMENT PRIMARY KEY, g_userid INT NOT NULL, g_code VARCHAR(50), g_name VARCHAR(200), g_price INT
);
CREATE TABLE sys_testip (t_ip VARCHAR(50) PRIMARY KEY);
INSERT INTO sys_testip VALUES ('127.0.0.2');
-- the pinyin of characters and words (the 'spell' database); PY2 marks a second reading. The
-- characters' rows are loaded by stubs/SqlClient/mariadb.sh (spelling.sql); here the words.
CREATE TABLE SHP_SPELL_BASE (HZ VARCHAR(10), PY1 VARCHAR(50), PY2 VARCHAR(50) NULL, BASE INT NOT NULL DEFAULT 0);
INSERT INTO SHP_SPELL_BASE (HZ, PY1, PY2, BASE) VALUES ('重庆', 'chongqing', NULL, 100);

DELIMITER //
CREATE PROCEDURE SYS_LOGIN(IN `USERNAME` VARCHAR(50), IN `PASSWORD` VARCHAR(32), IN `IP` VARCHAR(50), IN `PORT` INT,
  OUT `TOKENID` VARCHAR(36), OUT `RET` INT)
BEGIN
  IF EXISTS (SELECT 1 FROM hr_user WHERE u_name = `USERNAME` AND u_password = `PASSWORD`) THEN
    SET `TOKENID` = UUID(), `RET` = 0;
    UPDATE hr_user SET u_token = `TOKENID`, u_ip = `IP`, u_port = `PORT` WHERE u_name = `USERNAME`;
  ELSE
    SET `TOKENID` = '', `RET` = -10;
  END IF;
END //
CREATE PROCEDURE HR_USER_REGISTER(IN `USERNAME` VARCHAR(50), IN `REALNAME` VARCHAR(50), IN `PASSWORD` VARCHAR(32),
  IN `SIGN_KEY` VARCHAR(50), OUT `TOKENID` VARCHAR(36), OUT `RET` INT)
BEGIN
  IF EXISTS (SELECT 1 FROM hr_user WHERE u_name = `USERNAME`) THEN
    SET `TOKENID` = '', `RET` = -11;
  ELSE
    SET `TOKENID` = UUID(), `RET` = 0;
    INSERT INTO hr_user (u_name, u_realname, u_password, u_signkey, u_token)
      VALUES (`USERNAME`, `REALNAME`, `PASSWORD`, `SIGN_KEY`, `TOKENID`);
  END IF;
END //
CREATE PROCEDURE HR_USERID_GET(IN `TOKENID` VARCHAR(36), OUT `USERID` INT)
BEGIN
  SET `USERID` = IFNULL((SELECT u_id FROM hr_user WHERE u_token = `TOKENID` AND `TOKENID` <> ''), -1);
END //
CREATE PROCEDURE HR_LOGINNAME_GET(IN `TOKENID` VARCHAR(36), OUT `USERNAME` VARCHAR(50), OUT `RET` INT)
BEGIN
  SET `USERNAME` = IFNULL((SELECT u_name FROM hr_user WHERE u_token = `TOKENID` AND `TOKENID` <> ''), '');
  SET `RET` = IF(`USERNAME` = '', -10, 0);
END //
CREATE PROCEDURE HR_PASSWORD_UPDATE(IN `TOKENID` VARCHAR(36), IN `PASSWORD` VARCHAR(32), IN `NEWPASSWORD` VARCHAR(32), OUT `RET` INT)
BEGIN
  UPDATE hr_user SET u_password = `NEWPASSWORD` WHERE u_token = `TOKENID` AND `TOKENID` <> '' AND u_password = `PASSWORD`;
  SET `RET` = IF(ROW_COUNT() > 0, 0, -10);
END //
CREATE PROCEDURE HR_SIGNKEY_GET(IN `TOKENID` VARCHAR(36), OUT `SIGN_KEY` VARCHAR(50))
BEGIN
  SET `SIGN_KEY` = IFNULL((SELECT u_signkey FROM hr_user WHERE u_token = `TOKENID` AND `TOKENID` <> ''), '');
END //
CREATE PROCEDURE HR_SIGNKEY_UPDATE(IN `TOKENID` VARCHAR(36), IN `SIGN_KEY` VARCHAR(50))
BEGIN
  UPDATE hr_user SET u_signkey = `SIGN_KEY` WHERE u_token = `TOKENID` AND `TOKENID` <> '';
END //
CREATE PROCEDURE HR_USER_GETSIGN_KEY(IN `USERID` INT, OUT `SIGN_KEY` VARCHAR(50))
BEGIN
  SET `SIGN_KEY` = IFNULL((SELECT u_signkey FROM hr_user WHERE u_id = `USERID`), '');
END //
-- the sign key of the user the verify code's coupon belongs to
CREATE PROCEDURE MT_SIGN_KEY_GET(IN `VERIFYCODE` VARCHAR(20), OUT `SIGN_KEY` VARCHAR(50))
BEGIN
  SET `SIGN_KEY` = IFNULL((SELECT u_signkey FROM mt_verifycode JOIN mt_coupon ON v_couponid = c_id
    JOIN hr_user ON c_userid = u_id WHERE v_code = `VERIFYCODE`), '');
END //
-- a coupon of NUM verify codes for an order; returns the coupon id, -10 for no such user,
-- -11 for an order the user already has
CREATE PROCEDURE MT_COUPON_ADD(IN `USERID` INT, IN `MOBILE` VARCHAR(20), IN `ORDERID` INT, IN `OUTGOODSID` VARCHAR(50),
  IN `NUM` INT, IN `METHOD` VARCHAR(50), IN `GOODSTITLE` VARCHAR(200), IN `CONSUMETYPE` INT, IN `SMS` VARCHAR(500),
  IN `MMS` VARCHAR(500), IN `TOKEN` VARCHAR(50), IN `TIMESTAMP` INT, IN `STARTDATE` VARCHAR(20), IN `ENDDATE` VARCHAR(20),
  IN `APPKEY` VARCHAR(50), IN `SIGN` VARCHAR(100))
BEGIN
  DECLARE n INT DEFAULT 0;
  DECLARE coupon INT;
  IF NOT EXISTS (SELECT 1 FROM hr_user WHERE u_id = `USERID`) THEN
    SET @RETURN_VALUE = -10;
  ELSEIF EXISTS (SELECT 1 FROM mt_coupon WHERE c_userid = `USERID` AND c_orderid = `ORDERID`) THEN
    SET @RETURN_VALUE = -11;
  ELSE
    INSERT INTO mt_coupon (c_userid, c_mobile, c_orderid, c_outgoodsid, c_num, c_method, c_goodstitle, c_consumetype,
      c_sms, c_mms, c_token, c_timestamp, c_startdate, c_enddate, c_appkey, c_sign)
      VALUES (`USERID`, `MOBILE`, `ORDERID`, `OUTGOODSID`, `NUM`, `METHOD`, `GOODSTITLE`, `CONSUMETYPE`,
      `SMS`, `MMS`, `TOKEN`, `TIMESTAMP`, `STARTDATE`, `ENDDATE`, `APPKEY`, `SIGN`);
    SET coupon = LAST_INSERT_ID();
    WHILE n < `NUM` DO
      SET n = n + 1;
      INSERT INTO mt_verifycode (v_code, v_couponid)
        VALUES (CONCAT(LPAD(coupon, 6, '0'), LPAD(n, 3, '0'), LPAD(FLOOR(RAND() * 1000), 3, '0')), coupon);
    END WHILE;
    SET @RETURN_VALUE = coupon;
  END IF;
END //
-- cancels the order's verify codes (comma list): -10 if one is not the order's, -12 if one is used
CREATE PROCEDURE MT_COUPON_CANCEL(IN `VERIFYCODE` VARCHAR(2000), IN `ORDERID` INT, IN `APPKEY` VARCHAR(50))
BEGIN
  DECLARE found INT;
  SELECT COUNT(*) INTO found FROM mt_verifycode JOIN mt_coupon ON v_couponid = c_id
    WHERE c_orderid = `ORDERID` AND FIND_IN_SET(v_code, `VERIFYCODE`);
  IF found = 0 OR found < 1 + LENGTH(`VERIFYCODE`) - LENGTH(REPLACE(`VERIFYCODE`, ',', '')) THEN
    SET @RETURN_VALUE = -10;
  ELSEIF EXISTS (SELECT 1 FROM mt_verifycode WHERE FIND_IN_SET(v_code, `VERIFYCODE`) AND v_status = 1) THEN
    SET @RETURN_VALUE = -12;
  ELSE
    UPDATE mt_verifycode SET v_status = 2 WHERE FIND_IN_SET(v_code, `VERIFYCODE`);
    SET @RETURN_VALUE = 0;
  END IF;
END //
CREATE PROCEDURE MT_COUPON_SEARCH(IN `VERIFYCODE` VARCHAR(2000), IN `ORDERID` INT, IN `APPKEY` VARCHAR(50))
BEGIN
  SELECT v_code AS VERIFYCODE, v_status AS STATUS, c_orderid AS ORDERID, c_goodstitle AS GOODSTITLE
    FROM mt_verifycode JOIN mt_coupon ON v_couponid = c_id
    WHERE c_orderid = `ORDERID` AND (`VERIFYCODE` = '' OR FIND_IN_SET(v_code, `VERIFYCODE`)) ORDER BY v_code;
END //
-- uses a verify code: -10 no such code, -12 used already, -13 cancelled
CREATE PROCEDURE MT_COUPON_USE(IN `VERIFYCODE` VARCHAR(20), IN `REALNAME` VARCHAR(50), IN `MOBILE` VARCHAR(20), IN `ADDR` VARCHAR(200))
BEGIN
  DECLARE st INT DEFAULT NULL;
  SELECT v_status INTO st FROM mt_verifycode WHERE v_code = `VERIFYCODE`;
  IF st IS NULL THEN SET @RETURN_VALUE = -10;
  ELSEIF st = 1 THEN SET @RETURN_VALUE = -12;
  ELSEIF st = 2 THEN SET @RETURN_VALUE = -13;
  ELSE
    UPDATE mt_verifycode SET v_status = 1, v_realname = `REALNAME`, v_mobile = `MOBILE`, v_addr = `ADDR`, v_usedate = NOW()
      WHERE v_code = `VERIFYCODE`;
    SET @RETURN_VALUE = 0;
  END IF;
END //
-- marks a code of the token's user as sent: -10 not the user's code, -12 used, -13 cancelled
CREATE PROCEDURE MT_COUPON_SENDDATE(IN `TOKENID` VARCHAR(36), IN `VERIFYCODE` VARCHAR(20))
BEGIN
  DECLARE st INT DEFAULT NULL;
  SELECT v_status INTO st FROM mt_verifycode JOIN mt_coupon ON v_couponid = c_id JOIN hr_user ON c_userid = u_id
    WHERE v_code = `VERIFYCODE` AND u_token = `TOKENID` AND `TOKENID` <> '';
  IF st IS NULL THEN SET @RETURN_VALUE = -10;
  ELSEIF st = 1 THEN SET @RETURN_VALUE = -12;
  ELSEIF st = 2 THEN SET @RETURN_VALUE = -13;
  ELSE
    UPDATE mt_verifycode SET v_status = 3, v_senddate = NOW() WHERE v_code = `VERIFYCODE`;
    SET @RETURN_VALUE = 0;
  END IF;
END //
CREATE PROCEDURE MT_COUPON_UPDATEINCHECK(IN `VERIFYCODE` VARCHAR(20), IN `INCHECK` VARCHAR(50))
BEGIN
  UPDATE mt_verifycode SET v_incheck = `INCHECK` WHERE v_code = `VERIFYCODE`;
END //
CREATE PROCEDURE MT_COUPON_GETCODELIST(IN `ORDERID` INT, IN `COUPONID` INT)
BEGIN
  SELECT v_code AS VERIFYCODE, v_status AS STATUS FROM mt_verifycode JOIN mt_coupon ON v_couponid = c_id
    WHERE c_orderid = `ORDERID` AND c_id = `COUPONID` ORDER BY v_code;
END //
CREATE PROCEDURE MT_COUPONVERIFYCODE_GETDETAIL(IN `VERIFYCODE` VARCHAR(20))
BEGIN
  SELECT v_code AS VERIFYCODE, v_status AS STATUS, v_realname AS REALNAME, v_mobile AS MOBILE, v_addr AS ADDR,
    v_incheck AS INCHECK, c_orderid AS ORDERID, c_goodstitle AS GOODSTITLE, c_outgoodsid AS OUTGOODSID
    FROM mt_verifycode JOIN mt_coupon ON v_couponid = c_id WHERE v_code = `VERIFYCODE`;
END //
-- the token's user's codes made between the dates; GOODSID 0 any goods, STATUS below 0 any status
CREATE PROCEDURE MT_VERIFYCODE_GETBYTOKENID(IN `TOKENID` VARCHAR(36), IN `GOODSID` INT, IN `STARTDATE` DATETIME,
  IN `STOPDATE` DATETIME, IN `STATUS` INT)
BEGIN
  SELECT v_code AS VERIFYCODE, v_status AS STATUS, c_orderid AS ORDERID, c_goodstitle AS GOODSTITLE
    FROM mt_verifycode JOIN mt_coupon ON v_couponid = c_id JOIN hr_user ON c_userid = u_id
    LEFT JOIN dic_outgoods ON g_userid = u_id AND g_code = c_outgoodsid
    WHERE u_token = `TOKENID` AND `TOKENID` <> '' AND c_created BETWEEN `STARTDATE` AND `STOPDATE`
      AND (`GOODSID` = 0 OR g_id = `GOODSID`) AND (`STATUS` < 0 OR v_status = `STATUS`)
    ORDER BY v_code;
END //
-- the token's user's outside goods; ID 0 all of them
CREATE PROCEDURE DIC_OUTGOODS_GET(IN `TOKENID` VARCHAR(36), IN `ID` INT)
BEGIN
  SELECT g_id AS ID, g_code AS CODE, g_name AS NAME, g_price AS PRICE FROM dic_outgoods JOIN hr_user ON g_userid = u_id
    WHERE u_token = `TOKENID` AND `TOKENID` <> '' AND (`ID` = 0 OR g_id = `ID`) ORDER BY g_id;
END //
CREATE PROCEDURE DIC_OUTGOODS_INSERT(IN `TOKENID` VARCHAR(36), IN `CODE` VARCHAR(50), IN `NAME` VARCHAR(200), IN `PRICE` INT)
BEGIN
  INSERT INTO dic_outgoods (g_userid, g_code, g_name, g_price)
    SELECT u_id, `CODE`, `NAME`, `PRICE` FROM hr_user WHERE u_token = `TOKENID` AND `TOKENID` <> '';
END //
CREATE PROCEDURE DIC_OUTGOODS_UPDATE(IN `TOKENID` VARCHAR(36), IN `ID` INT, IN `CODE` VARCHAR(50), IN `NAME` VARCHAR(200), IN `PRICE` INT)
BEGIN
  UPDATE dic_outgoods JOIN hr_user ON g_userid = u_id SET g_code = `CODE`, g_name = `NAME`, g_price = `PRICE`
    WHERE g_id = `ID` AND u_token = `TOKENID` AND `TOKENID` <> '';
END //
CREATE PROCEDURE DIC_OUTGOODS_DELETE(IN `TOKENID` VARCHAR(36), IN `ID` INT)
BEGIN
  DELETE dic_outgoods FROM dic_outgoods JOIN hr_user ON g_userid = u_id
    WHERE g_id = `ID` AND u_token = `TOKENID` AND `TOKENID` <> '';
END //
-- returns -1 for a test IP, 0 for any other
CREATE PROCEDURE SYS_IP_TEST(IN `IP` VARCHAR(50))
BEGIN
  SET @RETURN_VALUE = IF(EXISTS (SELECT 1 FROM sys_testip WHERE t_ip = `IP`), -1, 0);
END //
CREATE PROCEDURE SYS_TESTIP_GET()
BEGIN
  SELECT t_ip AS IP FROM sys_testip ORDER BY t_ip;
END //
-- the readings of a character; ENHANCED 1 only the first readings (PY2 empty)
CREATE PROCEDURE SHP_SPELL_BASE_GET(IN `SPELL` VARCHAR(10), IN `ENHANCED` INT)
BEGIN
  SELECT HZ, PY1, PY2, BASE FROM SHP_SPELL_BASE WHERE HZ = `SPELL` AND (`ENHANCED` = 0 OR PY2 IS NULL) ORDER BY BASE DESC;
END //
DELIMITER ;
