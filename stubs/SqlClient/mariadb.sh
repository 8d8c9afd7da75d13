#!/usr/bin/env bash
# SQL Server stand-in, database side: installs and starts MariaDB on 127.0.0.1 only, creates the
# database `proofs` and its user, and loads every part's sql/*.sql (tables, views, procedures).
# Table names are case-insensitive there, as on SQL Server (lower_case_table_names=1).
set -e
cd "$(dirname "$0")/../.."
if ! command -v mysqld >/dev/null; then
  apt-get update -q >/dev/null
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server >/dev/null
fi
if [ "$(mysql -uroot -N -e 'select @@lower_case_table_names' 2>/dev/null)" != 1 ]; then
  mysqladmin -uroot shutdown 2>/dev/null || true
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  (setsid mysqld_safe --bind-address=127.0.0.1 --lower-case-table-names=1 >/dev/null 2>&1 &)
  for i in $(seq 60); do mysqladmin -uroot ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -uroot <<'SQL'
DROP DATABASE IF EXISTS proofs;
CREATE DATABASE proofs CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS 'proofs'@'127.0.0.1' IDENTIFIED BY 'proofs';
CREATE USER IF NOT EXISTS 'proofs'@'localhost' IDENTIFIED BY 'proofs';
GRANT ALL ON proofs.* TO 'proofs'@'127.0.0.1';
GRANT ALL ON proofs.* TO 'proofs'@'localhost';
SQL
for f in */sql/*.sql; do
  mysql -uroot --default-character-set=utf8mb4 proofs < "$f"
done
# Both spelling tables' characters, from the readings (tone marks taken off) that Debian's pinyin
# data gives: stubs/SqlClient/spelling.sql.
dict=/usr/share/gocode/src/github.com/mozillazg/go-pinyin/pinyin_dict.go
if [ ! -f $dict ]; then
  apt-get update -q >/dev/null
  DEBIAN_FRONTEND=noninteractive apt-get install -y -q golang-github-mozillazg-go-pinyin-dev >/dev/null
fi
LC_ALL=C.UTF-8 sed -n 's/^\s*0x\([0-9A-F]*\): "\(.*\)",$/\1\t\2/p' $dict |
  LC_ALL=C.UTF-8 sed 's/[āáǎà]/a/g; s/[ēéěèêếề]/e/g; s/[īíǐì]/i/g; s/[ōóǒò]/o/g; s/[ūúǔù]/u/g; s/[ǖǘǚǜü]/v/g; s/[ńňǹ]/n/g; s/ḿ/m/g; s/[^0-9A-Za-z,\t]//g' |
  mysql -uroot --default-character-set=utf8mb4 --local-infile=1 proofs -e "$(cat stubs/SqlClient/spelling.sql)"
echo "MariaDB ready on 127.0.0.1:3306, database proofs (user proofs, password proofs)"
