-- DaldaVex Common: spellings (TextBase.GetSpell) and the word list TextFind.SetPattern() reads.
-- py1 is a spelling as typed, py2 the spelling compared; hz one Chinese character.
CREATE TABLE shp_spell (
  hz VARCHAR(4), py1 VARCHAR(20), py2 VARCHAR(20)
);
INSERT INTO shp_spell (hz, py1, py2) VALUES
  ('中', 'zhong', 'zhong'), ('钟', 'zhong', 'zhong'), ('忠', 'zhong', 'zhong'),
  ('国', 'guo', 'guo'), ('果', 'guo', 'guo'), ('人', 'ren', 'ren'), ('民', 'min', 'min'),
  ('你', 'ni', 'ni'), ('好', 'hao', 'hao'), ('号', 'hao', 'hao');
-- a word and its spelling, space-separated
CREATE TABLE wk_senseword (
  id INT AUTO_INCREMENT PRIMARY KEY, word VARCHAR(100), spell VARCHAR(200)
);
INSERT INTO wk_senseword (word, spell) VALUES ('人民', 'ren min');
