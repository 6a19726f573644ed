#!/bin/sh
# Starts MariaDB (Debian's mariadb-server) for the feed service on 127.0.0.1:3406 with a private
# datadir under the repo's .run/mariadb/ and the user likeableweb/likeableweb; does nothing when it is up.
set -e
root=$(cd "$(dirname "$0")/../.." && pwd)
dir="$root/.run/mariadb"
sock="$dir/mysqld.sock"
ping() { mariadb-admin --no-defaults --protocol=tcp -h 127.0.0.1 -P 3406 -u likeableweb -plikeableweb ping >/dev/null 2>&1; }
ping && exit 0
mkdir -p "$dir"
user=$(id -un)
if [ "$(id -u)" = 0 ]; then
    user=mysql
    # The mysql user must reach the repo path; when it cannot (e.g. under /root), the server runs as root.
    runuser -u mysql -- test -x "$dir" 2>/dev/null && chown mysql: "$dir" || user=root
fi
cat > "$dir/my.cnf" <<CNF
[mysqld]
user=$user
datadir=$dir/data
socket=$sock
pid-file=$dir/mysqld.pid
log-error=$dir/error.log
port=3406
bind-address=127.0.0.1
lower_case_table_names=1
character-set-server=utf8mb4
collation-server=utf8mb4_general_ci
CNF
if [ ! -d "$dir/data/mysql" ]; then
    mariadb-install-db --defaults-file="$dir/my.cnf" --user="$user" >"$dir/install.log" 2>&1 || { cat "$dir/install.log" >&2; exit 1; }
fi
setsid mysqld_safe --defaults-file="$dir/my.cnf" </dev/null >/dev/null 2>&1 &
i=0
until mariadb-admin --no-defaults --socket="$sock" -u "$(id -un)" ping >/dev/null 2>&1; do
    i=$((i + 1))
    [ $i -lt 60 ] || { echo "MariaDB did not start; see $dir/error.log" >&2; exit 1; }
    sleep 1
done
mariadb --no-defaults --socket="$sock" -u "$(id -un)" -e "
CREATE USER IF NOT EXISTS 'likeableweb'@'127.0.0.1' IDENTIFIED BY 'likeableweb';
CREATE USER IF NOT EXISTS 'likeableweb'@'localhost' IDENTIFIED BY 'likeableweb';
GRANT ALL PRIVILEGES ON *.* TO 'likeableweb'@'127.0.0.1';
GRANT ALL PRIVILEGES ON *.* TO 'likeableweb'@'localhost';"
ping
