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
echo "MariaDB ready on 127.0.0.1:3306, database proofs (user proofs, password proofs)"
