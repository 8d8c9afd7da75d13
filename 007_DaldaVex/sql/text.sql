-- DaldaVex Common: spellings (TextBase.GetSpell) and the word list TextFind.SetPattern() reads.
-- py1 is a spelling as typed, py2 the spelling compared; hz one Chinese character. Its rows are
-- loaded by stubs/SqlClient/mariadb.sh (spelling.sql).
CREATE TABLE shp_spell (
  hz VARCHAR(4), py1 VARCHAR(20), py2 VARCHAR(20)
);
-- a word and its spelling, space-separated
CREATE TABLE wk_senseword (
  id INT AUTO_INCREMENT PRIMARY KEY, word VARCHAR(100), spell VARCHAR(200)
);
INSERT INTO wk_senseword (word, spell) VALUES ('人民', 'ren min');
