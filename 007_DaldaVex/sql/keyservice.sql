-- DaldaVex Services: the key values KeyService reads and writes through four procedures.
CREATE TABLE kv_store (
  keyid VARCHAR(100) PRIMARY KEY, keyvalue DOUBLE NOT NULL, keytext VARCHAR(250), keycount INT NOT NULL DEFAULT 0
);
DELIMITER //
-- RET 0: found, VALUE its value; RET 1: no such key, VALUE 0
CREATE PROCEDURE KV_GET(IN `KEY` VARCHAR(100), OUT `VALUE` DOUBLE, OUT RET INT)
BEGIN
  SET `VALUE` = NULL;
  SELECT keyvalue INTO `VALUE` FROM kv_store WHERE keyid = `KEY`;
  IF `VALUE` IS NULL THEN
    SET `VALUE` = 0, RET = 1;
  ELSE
    SET RET = 0;
  END IF;
END //
-- a new key, or a new value and text for a key already there
CREATE PROCEDURE KV_INSERT(IN `KEY` VARCHAR(100), IN `VALUE` DOUBLE, IN `TEXT` VARCHAR(250))
BEGIN
  INSERT INTO kv_store (keyid, keyvalue, keytext) VALUES (`KEY`, `VALUE`, `TEXT`)
    ON DUPLICATE KEY UPDATE keyvalue = `VALUE`, keytext = `TEXT`;
END //
CREATE PROCEDURE KV_INCOUNT(IN `KEY` VARCHAR(100))
BEGIN
  UPDATE kv_store SET keycount = keycount + 1 WHERE keyid = `KEY`;
END //
CREATE PROCEDURE KV_CLEAR()
BEGIN
  DELETE FROM kv_store;
END //
DELIMITER ;
