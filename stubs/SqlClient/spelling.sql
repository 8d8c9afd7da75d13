-- The spelling tables' characters: the readings of every GB2312 Chinese character (codes B0A1 to
-- F7F9), as plain spellings without tones, most common first. mariadb.sh hands it, on standard
-- input, lines "code point<TAB>readings" made from Debian's pinyin data.
-- SHP_SPELL_BASE: the first reading with PY2 empty, each other one with the first as PY2, BASE
-- falling with each; shp_spell: py1 = py2, the first reading first.
CREATE TEMPORARY TABLE pinyin_dict (cp VARCHAR(8) PRIMARY KEY, readings VARCHAR(200));
LOAD DATA LOCAL INFILE '/dev/stdin' INTO TABLE pinyin_dict;
CREATE TEMPORARY TABLE gb2312_char AS
  SELECT hz, TRIM(LEADING '0' FROM HEX(CONVERT(hz USING utf32))) AS cp
  FROM (SELECT CONVERT(CONVERT(UNHEX(CONCAT(HEX(hi.seq), HEX(lo.seq))) USING gb2312) USING utf8mb4) AS hz
        FROM seq_176_to_247 hi, seq_161_to_254 lo WHERE hi.seq <> 215 OR lo.seq < 250) gb; -- D7FA-D7FE: none
CREATE TEMPORARY TABLE pinyin_reading AS
  SELECT hz, py, MIN(n) AS n, MIN(main) AS main FROM (
    SELECT g.hz, SUBSTRING_INDEX(SUBSTRING_INDEX(d.readings, ',', s.seq), ',', -1) AS py, s.seq AS n,
      SUBSTRING_INDEX(d.readings, ',', 1) AS main
    FROM gb2312_char g JOIN pinyin_dict d ON d.cp = g.cp
    JOIN seq_1_to_20 s ON s.seq <= 1 + LENGTH(d.readings) - LENGTH(REPLACE(d.readings, ',', ''))
  ) r GROUP BY hz, py;
INSERT INTO SHP_SPELL_BASE (HZ, PY1, PY2, BASE)
  SELECT hz, py, IF(n = 1, NULL, main), 100 - n FROM pinyin_reading ORDER BY hz, n;
INSERT INTO shp_spell (hz, py1, py2) SELECT hz, py, py FROM pinyin_reading ORDER BY hz, n;
