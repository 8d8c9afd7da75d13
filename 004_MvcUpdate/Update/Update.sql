-- the update SQL that DownloadSQLFile hands to remote servers
UPDATE sys_parameter SET p_value = '2' WHERE p_id = 2;
