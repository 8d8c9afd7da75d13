#!/usr/bin/env bash
# Starts Lantero's example site on http://127.0.0.1:8095/ (webhost/start.sh) with MariaDB, the
# SQL Server stand-in its pages read through. Build it first.
set -e
cd "$(dirname "$0")/../.."
bash stubs/SqlClient/mariadb.sh
bash webhost/start.sh lantero 001_Lantero/example 8095 9001
