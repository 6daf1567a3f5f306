#!/usr/bin/env bash
# Installs MariaDB where it is missing, starts it, creates the game's database and user, and loads the schema.
set -e
cd "$(dirname "$0")"
DB_NAME=${DB_NAME:-game} DB_USER=${DB_USER:-game} DB_PASSWORD=${DB_PASSWORD:-game}
if ! command -v mariadb >/dev/null; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi
service mariadb start
mariadb -e "CREATE DATABASE IF NOT EXISTS \`$DB_NAME\`;
CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASSWORD';
CREATE USER IF NOT EXISTS '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASSWORD';
GRANT ALL ON \`$DB_NAME\`.* TO '$DB_USER'@'localhost', '$DB_USER'@'127.0.0.1';"
mariadb "$DB_NAME" < schema.sql
